using UnityEngine;

public class AnimationWorkaround : MonoBehaviour
{

    [SerializeField] SpriteRenderer _parentSpriteRenderer;

    SpriteRenderer _spriteRenderer;

    // Use this for initialization
    void Awake()
    {
        _spriteRenderer = GetComponent<SpriteRenderer>();
    }

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Copied every frame, so this renderer always shows the parent's current animation frame.
        _spriteRenderer.sprite = _parentSpriteRenderer.sprite;
    }
}
