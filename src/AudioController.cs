using UnityEngine;

/// <summary>
/// Persistent singleton that plays the sound effects and sets the music and effects volumes.
/// </summary>
[DisallowMultipleComponent]
public class AudioController : MonoBehaviour
{
    public static AudioController Instance;

    [SerializeField] private AudioSource _backgroundMusicAudioSource;
    [SerializeField] private AudioSource _soundEffectsAudioSource;
    // Indexed by SoundEffectType, so the clips must follow the enum order.
    [SerializeField] private AudioClip[] _soundEffectAudioClips;

    public enum SoundEffectType
    {
        ButtonClick,
        ButtonDisabled,
        ChestDestroyed,
        Possession,
        HitEnemy,
        PowerUpCollect,
        FireGem,
        AttackSound,
        CoinCollect,
        GameOver,
        SpawnSound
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
    }

    public void PlaySoundEffect(SoundEffectType soundEffectType)
    {
        _soundEffectsAudioSource.PlayOneShot(_soundEffectAudioClips[(int) soundEffectType]);
    }

    /// <summary>
    /// UIOptions passes the music volume halved, so it is doubled back here.
    /// </summary>
    public void SetBackgroundMusicVolume(float volume)
    {
        _backgroundMusicAudioSource.volume = volume * 2;
    }

    public void SetSoundEffectsVolume(float volume)
    {
        _soundEffectsAudioSource.volume = volume;
    }
}
