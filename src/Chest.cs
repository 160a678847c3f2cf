/*
 * Destructible chest with ten health: each hit removes one point, refreshes its damage-stage
 * sprite and flashes it. The tenth hit disables its collider, fades it out, shows a floating
 * message and plays a sound. SetupChest restores it, and BasicAttack reads IsWorthMovingTowards to
 * stop targeting a chest once it is destroyed.
 */
using UnityEngine;
using DG.Tweening;
using Sirenix.OdinInspector;

[DisallowMultipleComponent]
public class Chest : MonoBehaviour
{
    private int _health;

    private SpriteRenderer _spriteRenderer;
    private BoxCollider2D _boxCollider2D;
    [SerializeField] private GameObject _floatingTextPrefab;
    private RectTransform _powerUpTextParent;

    private void Awake()
    {
        _spriteRenderer = GetComponent<SpriteRenderer>();
        _boxCollider2D = GetComponent<BoxCollider2D>();
    }

    private void Start()
    {
        // Runs after Awake has cached the sprite renderer and collider that SetupChest uses.
        SetupChest();
        _powerUpTextParent = FindObjectOfType<InfoText>().GetComponent<RectTransform>();
    }

    public void SetupChest()
    {
        // Stops a fade still running from an earlier destruction before snapping the sprite back
        // to full opacity.
        _spriteRenderer.DOKill();
        _spriteRenderer.DOFade(1, 0f);

        _health = 10;
        _boxCollider2D.enabled = true;

        SetSprite();
    }

    [Button("Take Damage")]
    public void TakeDamage()
    {
        // A destroyed chest takes no more hits until SetupChest turns its collider back on.
        if (!_boxCollider2D.enabled)
        {
            return;
        }

        _health--;

        if (_health <= 0)
        {
            _health = 0;
            _boxCollider2D.enabled = false;

            _spriteRenderer.DOFade(0, 1f);

            GameObject floatingText = Instantiate(_floatingTextPrefab);
            RectTransform floatingTextRectTransform = floatingText.GetComponent<RectTransform>();
            floatingTextRectTransform.SetParent(_powerUpTextParent);
            FloatingText floatingTextComponent = floatingText.GetComponent<FloatingText>();
            floatingTextComponent.UpdateText("Chest Destroyed!", FloatingText.ColorType.Red);

            AudioController.Instance.PlaySoundEffect(AudioController.SoundEffectType.ChestDestroyed);
        }

        SetSprite();

        // A 0.1 s tween to red followed by 0.1 s back to white flashes the chest on every counted
        // hit, including the destroying one.
        Sequence sequence = DOTween.Sequence();
        sequence.Append(_spriteRenderer.DOColor(ColorExtension.Red, 0.1f));
        sequence.Append(_spriteRenderer.DOColor(ColorExtension.White, 0.1f));
    }

    public bool IsWorthMovingTowards()
    {
        if (_health > 0)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    private void SetSprite()
    {
        // Health maps to sprite index in bands of two: 9–10 uses index 4, 7–8 uses 3, 5–6 uses 2,
        // 3–4 uses 1 and 0–2 uses 0. A fresh chest therefore shows index 4, and the sprite changes
        // on every second hit.
        if (_health <= 2)
        {
            _spriteRenderer.sprite = AssetController.Instance.SpriteAsset.ChestSprites[0];
        }
        else if (_health <= 4)
        {
            _spriteRenderer.sprite = AssetController.Instance.SpriteAsset.ChestSprites[1];
        }
        else if (_health <= 6)
        {
            _spriteRenderer.sprite = AssetController.Instance.SpriteAsset.ChestSprites[2];
        }
        else if (_health <= 8)
        {
            _spriteRenderer.sprite = AssetController.Instance.SpriteAsset.ChestSprites[3];
        }
        else
        {
            _spriteRenderer.sprite = AssetController.Instance.SpriteAsset.ChestSprites[4];
        }
    }
}
