using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One square of the grid. Its trigger collider keeps the units and chests standing in it (hitboxes
/// and sensors don't count), tells each unit whose centre crosses into it which square it is in,
/// and reports the player's square to the grid controller.
/// </summary>
[DisallowMultipleComponent]
public class GridSquare : MonoBehaviour
{
    [SerializeField] private bool _legalSpawningSquare;
    private List<GameObject> _containedObjects = new List<GameObject>();
    private GridController _gridController;
    private BoxCollider2D _boxCollider2D;

    public int GridIndex { get; set; }
    public bool LegalSpawningSquare => _legalSpawningSquare;
    public bool ContainsPlayer => _containedObjects.Exists(o => o.CompareTag("Player"));

    private void Awake()
    {
        _gridController = GetComponentInParent<GridController>();
        _boxCollider2D = GetComponent<BoxCollider2D>();
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        UnitController unitController = other.GetComponent<UnitController>();
        if (!unitController && !other.GetComponent<Chest>())
        {
            return;
        }

        if (!_containedObjects.Contains(other.gameObject))
        {
            _containedObjects.Add(other.gameObject);
        }

        OnTriggerStay2D(other);
    }

    /// <summary>
    /// A unit is in the square its centre stands in. Its centre crossing in here ends its step: an
    /// AI unit goes idle, which asks the grid for its next step.
    /// </summary>
    private void OnTriggerStay2D(Collider2D other)
    {
        UnitController unitController = other.GetComponent<UnitController>();
        if (!unitController || unitController.GridIndex == GridIndex || !_boxCollider2D.OverlapPoint(other.transform.position))
        {
            return;
        }

        unitController.SetGridIndex(GridIndex);
        if (unitController.IsAiControlled)
        {
            unitController.MakeAIRecommendation(UnitController.UnitAction.Idle);
        }

        if (other.CompareTag("Player"))
        {
            _gridController.UpdatePlayerLocation(other.transform.position, GridIndex);
        }
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        _containedObjects.Remove(other.gameObject);
    }

    public bool IsEmpty()
    {
        return _containedObjects.Count == 0;
    }

    public bool OnlyContainsTheObjectInQuestion(GameObject objectInQuestion)
    {
        return _containedObjects.Count == 1 && _containedObjects[0] == objectInQuestion;
    }

    public bool ContainsChestWorthMovingTowards()
    {
        return _containedObjects.Exists(o => o.GetComponent<Chest>() && o.GetComponent<Chest>().IsWorthMovingTowards());
    }

    public Vector3 ChestPositionVector3()
    {
        return _containedObjects.Find(o => o.GetComponent<Chest>()).transform.position;
    }

    public void RemoveObject(GameObject objectToRemove)
    {
        _containedObjects.Remove(objectToRemove);
    }
}
