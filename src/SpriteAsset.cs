using UnityEngine;

/// <summary>
/// Shared sprite lists, indexed by the callers.
/// </summary>
public class SpriteAsset : ScriptableObject
{
    // Five stages, from whole to nearly destroyed.
    public Sprite[] ChestSprites;
    // One per UnitController.PowerUps, in enum order.
    public Sprite[] PowerUpSprites;
    // One per shop item, in shop order.
    public Sprite[] CrownSprites;
}
