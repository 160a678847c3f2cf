/*
 * Pins the object to the local position it had in Awake by writing it back every frame, undoing
 * any other movement.
 */
using UnityEngine;

public class ResetPosition : MonoBehaviour
{
    private Vector3 StartPos;
    private Transform _transform;
    void Awake()
    {
        _transform = transform;
        StartPos = _transform.localPosition;
    }

    private void Start()
    {
    }
    void Update()
    {
        _transform.localPosition = StartPos;
    }
}
