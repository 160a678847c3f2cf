/*
 * Hit detector for a unit's basic attack. It finds its owning unit and picks the layer to hit from
 * whether that unit is AI-controlled, then on overlap either damages a unit or chips a chest.
 */
using UnityEngine;

public class BasicAttack : MonoBehaviour
{
    private UnitController _unitController;
    private int _targetLayer;

    private void Start()
    {
        _unitController = GetComponentInParent<UnitController>();

        // AI-controlled units hit layer 8 and all others hit layer 9; colliders on any other layer
        // are ignored.
        if (_unitController.IsAiControlled)
        {
            _targetLayer = 8;
        }
        else
        {
            _targetLayer = 9;
        }
    }

    private void Update()
    {
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.layer == _targetLayer)
        {
            if (other.CompareTag("Chest"))
            {
                Chest chest = other.gameObject.GetComponent<Chest>();
                chest.TakeDamage();

                // Once this hit leaves the chest at zero health, the owner picks a new action
                // instead of staying on it.
                if (!chest.IsWorthMovingTowards())
                {
                    _unitController.FindNewAction();
                }
            }
            else
            {
                UnitController unitController = other.gameObject.GetComponent<UnitController>();
                unitController.TakeDamage(_unitController.BasicAttackDamage, true);
            }
        }
    }
}
