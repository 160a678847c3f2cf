/*
 * Damage receiver for a unit: a collider tagged Hitbox that carries an OffensiveCollider deals
 * that component's Damage to the Inspector-assigned unit. EnableCollider and DisableCollider
 * switch this on and off.
 */
using UnityEngine;

[DisallowMultipleComponent]
public class DefensiveCollider : MonoBehaviour
{
    [SerializeField] private UnitController _unitController;
    private CircleCollider2D _circleCollider2D;

    private void Awake()
    {
        _circleCollider2D = GetComponent<CircleCollider2D>();
    }

    private void Start()
    {
    }

    private void Update()
    {
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.CompareTag("Hitbox"))
        {
            OffensiveCollider offensiveCollider = other.GetComponent<OffensiveCollider>();

            if (offensiveCollider)
            {
                _unitController.TakeDamage(offensiveCollider.Damage, true);
            }
        }
    }

    public void EnableCollider()
    {
        _circleCollider2D.enabled = true;
    }

    public void DisableCollider()
    {
        // While disabled, the circle collider raises no trigger events, so no Hitbox damage
        // reaches the unit.
        _circleCollider2D.enabled = false;
    }
}
