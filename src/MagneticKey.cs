/*
 * Pulls a key transform toward the player once a player whose MagneticLevel meets this key's
 * threshold enters the trigger, and stops when that collider leaves or the object is disabled.
 */
using DG.Tweening;
using UnityEngine;

[DisallowMultipleComponent]
public class MagneticKey : MonoBehaviour
{
    [SerializeField]private int _magnetism;

    [SerializeField] private Transform _key;
    [SerializeField] private Transform _target;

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
        if (_target != null)
        {
            // The direction is normalised, so the key moves at a fixed 3 units per second whatever
            // the distance.
            Vector3 diff = _target.position - _key.position;
            diff.Normalize();
            _key.position += diff * 3f * Time.deltaTime;
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Player") && other.gameObject.GetComponent<UnitController>().MagneticLevel >= _magnetism)
        {
            _target = other.transform;
        }
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if (other.transform == _target)
        {
            _target = null;
        }
    }

    /// <summary>
    /// Clearing the target here keeps a pooled instance from resuming an old chase when it is
    /// reused.
    /// </summary>
    private void OnDisable()
    {
        _target = null;
    }

    public void ExampleMethod()
    {

    }
}
