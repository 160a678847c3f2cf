using UnityEngine;

/// <summary>
/// Gives scripts access to the shared sprites.
/// </summary>
[DisallowMultipleComponent]
public class AssetController : MonoBehaviour
{
    public static AssetController Instance;

    [SerializeField] private SpriteAsset _spriteAsset;

    public SpriteAsset SpriteAsset => _spriteAsset;

    private void Awake()
    {
        Instance = this;
    }
}
