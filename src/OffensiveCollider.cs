/*
 * Exposes a damage value and lets other code switch its circle trigger on and off and read whether
 * it is currently on.
 */
using UnityEngine;

[DisallowMultipleComponent]
public class OffensiveCollider : MonoBehaviour
{
    [SerializeField] private float _damage;

    /// <summary>
    /// The setter is private, so outside code only reads the value set in the serialized field.
    /// </summary>
    public float Damage { get => _damage; private set => _damage = value; }

    private CircleCollider2D _circleCollider2D;

    private void Awake()
    {
        // Expects a CircleCollider2D on the same GameObject; the toggle methods below use this
        // cached reference.
        _circleCollider2D = GetComponent<CircleCollider2D>();
    }

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.CompareTag("Hurtbox"))
        {
        }
    }

    public void EnableCollider()
    {
        _circleCollider2D.enabled = true;
    }

    public void DisableCollider()
    {
        _circleCollider2D.enabled = false;
    }

    public bool ColliderState()
    {
        return _circleCollider2D.enabled;
    }
}
