/*
 * Runs a pooled pickup that PoolController hands out and takes back. Setup must run on each reuse:
 * it resets the timer, fade, collider, power-up type and sprite. Update counts the lifetime down
 * and fades the sprite out over its second half, then returns the object to the pool. A trigger
 * from an object tagged Player passes the stored type to that object's UnitController. It also
 * spawns a floating text under the InfoText object and returns the pickup to the pool at once.
 */
using DG.Tweening;
using UnityEngine;

[DisallowMultipleComponent]
public class PowerUp : MonoBehaviour
{
    [SerializeField] private float _lifetime;
    [SerializeField] private float _lifeTimer;
    private SpriteRenderer _spriteRenderer;
    private BoxCollider2D _boxCollider2D;
    private bool startedFading;
    private bool boxDisabled;
    private UnitController.PowerUps _typeOfPowerUp;
    private RectTransform _powerUpTextParent;
    [SerializeField] private GameObject _floatingTextPrefab;

    private void Awake()
    {
        _spriteRenderer = GetComponent<SpriteRenderer>();
        _boxCollider2D = GetComponent<BoxCollider2D>();
    }
    private void Start()
    {
        // This is looked up once; every floating text this pickup spawns is parented to this
        // RectTransform.
        _powerUpTextParent = FindObjectOfType<InfoText>().GetComponent<RectTransform>();
    }

    private void Update()
    {
        _lifeTimer -= Time.deltaTime;

        // The fade starts at half the lifetime and lasts the other half. For example, a lifetime
        // of 10 fades from 5 seconds left down to 0. startedFading keeps the fade from restarting
        // every frame.
        if (_lifeTimer <= _lifetime / 2 && !startedFading)
        {
            _spriteRenderer.DOKill();
            _spriteRenderer.DOFade(0, _lifetime / 2);
            startedFading = true;
        }

        if (_lifeTimer <= 0)
        {
            PoolController.Instance.ReturnPooledObject(PoolController.PoolType.PowerUp, gameObject);
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Player"))
        {
            other.GetComponent<UnitController>().ApplyPowerUp(_typeOfPowerUp);
            var FT = Instantiate(_floatingTextPrefab);
            var destinationSpot = FT.GetComponent<RectTransform>();
            destinationSpot.SetParent(_powerUpTextParent);
            var floatingText = FT.GetComponent<FloatingText>();

            // Only SpeedBoost gets its own text; every other power-up type shows the magnetic
            // message.
            if (_typeOfPowerUp == UnitController.PowerUps.SpeedBoost)
            {
                floatingText.UpdateText("Speed Up!", FloatingText.ColorType.Neutral);
            }
            else
            {
                floatingText.UpdateText("Magnetic!", FloatingText.ColorType.Neutral);
            }
            
            PoolController.Instance.ReturnPooledObject(PoolController.PoolType.PowerUp, gameObject);
        }
    }

    public void Setup(float life, UnitController.PowerUps pType)
    {
        _lifetime = life;
        _lifeTimer = _lifetime;
        startedFading = false;
        boxDisabled = false;
        // This kills any fade left from the previous use, snaps alpha to 0, then fades in over
        // half a second.
        _spriteRenderer.DOKill();
        _spriteRenderer.DOFade(0f, 0f);
        _spriteRenderer.DOFade(1f, 0.5f);
        _boxCollider2D.enabled = true;
        _typeOfPowerUp = pType;
        SetSprite();
    }

    private void SetSprite()
    {
        // The sprite is chosen by the enum's integer value, so PowerUpSprites must be ordered to
        // match UnitController.PowerUps.
        _spriteRenderer.sprite = AssetController.Instance.SpriteAsset.PowerUpSprites[(int) _typeOfPowerUp];
    }
}
