/*
 * Copies the current sprite from a child SpriteRenderer onto this object's UI Image at every
 * physics step, so an Animator driving the renderer also animates the Image.
 */
using UnityEngine;
using UnityEngine.UI;

[DisallowMultipleComponent]
public class ConvertSpriteAnimationToImageAnimation : MonoBehaviour
{
    private Image _image;
    private SpriteRenderer _spriteRenderer;
    
    private Animator _animator;

    private void Awake()
    {
       
    }

    private void Start()
    {
        _animator = GetComponentInChildren<Animator>();
        _image = GetComponent<Image>();
        _spriteRenderer = GetComponentInChildren<SpriteRenderer>();
    }

    private void Update()
    {
        
    }

    private void FixedUpdate()
    {
        // References are cached in Start, not Awake, so this copy relies on Start having run
        // first.
        _image.sprite = _spriteRenderer.sprite;
    }
}
