using System;
using UnityEngine;

/// <summary>
/// Everything the game keeps between sessions; saved as JSON by SaveGameController.
/// </summary>
[Serializable]
public class SaveGameData
{
    public int Score;
    public int HighScore;
    public int Coin;
    public int KeysCollectedThisGame;
    public float AlphaModifier;

    public bool VibrateEnabled = true;
    public bool TutorialEnabled = true;
    public float BackgroundMusicVolume = 1f;
    public float SoundEffectsVolume = 1f;

    // One entry per shop item; the first item is owned and equipped from the start.
    public int CurrentEquippedShopItem;
    public bool[] OwnShopItemArray = { true, false, false, false };

    public bool UIRateGameEnabled = true;
    public long UIRateGameNextShowTime; // DateTime ticks
    public int AdDelayCounter;

    public string Version = Application.version;

    /// <summary>
    /// Clears what belongs to a single game.
    /// </summary>
    public void NewGameReset()
    {
        Score = 0;
        KeysCollectedThisGame = 0;
    }
}
