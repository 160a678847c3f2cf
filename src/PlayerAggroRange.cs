/*
 * Trigger zone that, on every physics step, pushes one fixed direction to units on layer 9 that
 * are standing inside it.
 */
using UnityEngine;

[DisallowMultipleComponent]
public class PlayerAggroRange : MonoBehaviour
{
    /// <summary>
    /// Set per zone in the inspector; it is the action recommended to every qualifying unit.
    /// </summary>
    [SerializeField] private UnitController.UnitAction _directionToPlayer;

    private void Awake()
    {

    }

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnTriggerStay2D(Collider2D other)
    {
        if (other.gameObject.layer == 9)
        {
            UnitController unit = other.GetComponent<UnitController>();
            // Units already locked into an action, or not using an aggressive pattern, are left
            // alone.
            if (unit.ActionLocked() == false && unit.AggressiveAIPattern())
            {
                unit.MakeAIRecommendation(_directionToPlayer);
            }
        }
    }

    void OnTriggerExit2D(Collider2D other)
    {
    }
}
