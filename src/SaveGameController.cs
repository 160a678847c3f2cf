using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// Persistent singleton that loads and saves the SaveGameData. The file holds the data's JSON on
/// its first line and a SHA-256 hash of that JSON on its second, so a file edited by hand is found.
/// </summary>
[DisallowMultipleComponent]
public class SaveGameController : MonoBehaviour
{
    public static SaveGameController Instance;

    public SaveGameData SaveGameData;

    private bool _hacked;
    private UIInfo _uiInfo;

    private string SavePath
    {
        get { return Application.persistentDataPath + "/SaveGameData.json"; }
    }

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(this);
        }
        else if (Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        // Looked up while every screen is still active; the screens hide themselves in Start.
        _uiInfo = FindObjectOfType<UIInfo>();
        LoadGame();
    }

    private void Start()
    {
        // Invoked rather than called so it runs after every Start, once the main menu is showing.
        if (_hacked)
        {
            Invoke(nameof(DisplayHacked), 0f);
        }
    }

    public void SaveGame()
    {
        string json = JsonUtility.ToJson(SaveGameData);
        File.WriteAllText(SavePath, json + "\n" + Hash(json));
    }

    private void LoadGame()
    {
        if (!File.Exists(SavePath))
        {
            SaveGameData = new SaveGameData();
            return;
        }

        string[] lines = File.ReadAllLines(SavePath);
        SaveGameData = JsonUtility.FromJson<SaveGameData>(lines[0]);
        // The edited data is kept; the Hacked screen asks the player to put it back.
        _hacked = lines.Length < 2 || lines[1] != Hash(lines[0]);
    }

    private string Hash(string json)
    {
        using (SHA256 sha256 = SHA256.Create())
        {
            byte[] hash = sha256.ComputeHash(Encoding.UTF8.GetBytes(json));
            return BitConverter.ToString(hash).Replace("-", "");
        }
    }

    private void DisplayHacked()
    {
        _uiInfo.Hacked();
    }
}
