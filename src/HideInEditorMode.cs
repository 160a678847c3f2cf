using UnityEngine;

/// <summary>
/// No behaviour in this component.
/// </summary>
public class HideInEditorMode : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
