/*
 * Keeps one analytics component alive across scene loads: the first instance becomes Instance and
 * persists, and later ones destroy their GameObject. TriggerEvent sets the event name on the
 * sibling AnalyticsTracker and then fires it.
 */
using UnityEngine;
using UnityEngine.Analytics;

[DisallowMultipleComponent]
public class UnityAnalyticsController : MonoBehaviour
{
    public static UnityAnalyticsController Instance;
    private AnalyticsTracker _analyticsTracker;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(this);
        }

        else if (this != Instance)
        {
            Destroy(gameObject);
            return;
        }

        _analyticsTracker = GetComponent<AnalyticsTracker>();
    }

    private void Start() 
    {

    }

    public void TriggerEvent(string eventName)
    {
        _analyticsTracker.eventName = eventName;
        _analyticsTracker.TriggerEvent();
    }
}
