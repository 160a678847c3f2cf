/*
 * Pushes a fixed action recommendation onto any unit that touches this object. An entering trigger
 * sends it once, while a solid collision sends it again on every physics step the contact lasts.
 */
using UnityEngine;

public class AIBounds : MonoBehaviour
{
    private GridController _gridController;
    /// <summary>
    /// Set in the Inspector and passed unchanged to every unit that touches this object.
    /// </summary>
    [SerializeField] private UnitController.UnitAction _forcedAction;

    private void Start()
    {
        _gridController = FindObjectOfType<GridController>();
    }

    private void Update()
    {
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        UnitController unitController = other.GetComponent<UnitController>();

        if (unitController)
        {
            unitController.MakeAIRecommendation(_forcedAction);
        }
    }

    private void OnCollisionStay2D(Collision2D other)
    {
        UnitController unitController = other.gameObject.GetComponent<UnitController>();

        if (unitController)
        {
            unitController.MakeAIRecommendation(_forcedAction);
        }
    }
}
