/*
 * While a layer-8 collider stays inside this trigger, the parent unit turns using this trigger's
 * Inspector-set orientation and then attacks, repeating on every physics step of the overlap.
 */
using UnityEngine;

public class BasicAttackThePlayer : MonoBehaviour
{
    [SerializeField] private Orientation _orientation;
    private UnitController _unitController;

    public enum Orientation
    {
        Up,
        Down,
        Left,
        Right
    }

    private void Start()
    {
        _unitController = GetComponentInParent<UnitController>();
    }

    private void Update()
    {
    }

    private void OnTriggerStay2D(Collider2D other)
    {
        if (other.gameObject.layer == 8)
        {
            _unitController.TurnToFacePlayer(_orientation);

            _unitController.PerformAction(UnitController.UnitAction.Attack);
        }
    }
}
