/*
 * Timed pickup that fades in when set up, starts fading out at half its lifetime and returns
 * itself to the pool when its timer runs out.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

[DisallowMultipleComponent]
public class KeyScript : MonoBehaviour
{
    [SerializeField] private float _lifetime;
    [SerializeField] private float _lifeTimer;

    private SpriteRenderer _spriteRenderer;
    private BoxCollider2D _boxCollider2D;
    private bool startedFading;
    private bool boxDisabled;

    [SerializeField] private List<GameObject> _subGameObjects;

    private void Awake()
    {
        _spriteRenderer = GetComponent<SpriteRenderer>();
        _boxCollider2D = GetComponent<BoxCollider2D>();
    }

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        _lifeTimer -= Time.deltaTime;

        // At half the lifetime, the remaining half is spent fading to transparent; DOKill first
        // stops the fade-in started by Setup. With a lifetime of 10, fading begins with 5 seconds
        // left and ends at 0.
        if (_lifeTimer <= _lifetime / 2.0f && startedFading == false)
        {
            _spriteRenderer.DOKill();
            _spriteRenderer.DOFade(0, _lifetime / 2.0f);
            startedFading = true;
        }

        if (_lifeTimer <= 0)
        {
            PoolController.Instance.ReturnPooledObject(PoolController.PoolType.Coin, this.gameObject);
        }
    }

    /// <summary>
    /// Must run each time the object comes out of the pool: it resets the timer and flags, snaps
    /// alpha to 0, fades in over half a second, and re-enables the collider and child objects.
    /// </summary>
    public void Setup(float life)
    {
        _lifetime = life;
        _lifeTimer = _lifetime;
        startedFading = false;
        boxDisabled = false;
        _spriteRenderer.DOFade(0,0);
        _spriteRenderer.DOFade(1,0.5f);
        _boxCollider2D.enabled = true;

        for (int i = 0; i < _subGameObjects.Count; i++)
        {
            _subGameObjects[i].SetActive(true);
        }
    }
}
