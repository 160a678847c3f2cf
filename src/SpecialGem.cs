/*
 * Moves a projectile each frame along a set direction. When it touches a collider on layer 9, it
 * damages that object's UnitController and moves to (200, 200, 0).
 */
using UnityEngine;

public class SpecialGem : MonoBehaviour
{
    #region Inspector Fields

    [SerializeField]
    private float _damage;

    [SerializeField]
    private float _movementSpeed;

    #endregion

    #region Private Fields

    private Transform _transform;

    #endregion
    /// <summary>
    /// Zero until Setup is called, so the gem stays still until then; the vector is not normalized,
    /// so its length scales the speed.
    /// </summary>
    private Vector3 DirectionModifier;

    #region Unity API

    private void Start()
    {
        _transform = transform;
    }

    private void Update()
    {
        _transform.position += DirectionModifier * Time.deltaTime * _movementSpeed;
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if(other.gameObject.layer == 9) // Ie: If its an enemy object
        {
            other.GetComponent<UnitController>().TakeDamage(_damage, true);
            // The gem is moved away instead of destroyed, and it keeps travelling from there.
            transform.position = new Vector3(200, 200, 0);
        }
    }

    #endregion

    #region Public Functions

    public void Setup(Vector3 direction)
    {
        DirectionModifier = direction;
    }

    #endregion
}
