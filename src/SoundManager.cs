/*
 * Keeps the player's music and sound mutes on two audio sources and plays named clips. MuteOnAds
 * layers an ad's silence over the player's choices without changing them.
 */
using UnityEngine;

/// <summary>
/// Plays the game's sounds and keeps the player's music and sound mutes; an ad silences both for
/// its length.
/// </summary>
public class SoundManager : MonoBehaviour
{
    private static SoundManager _instance;

    [SerializeField] private AudioSource _musicSource;
    [SerializeField] private AudioSource _soundSource;
    [SerializeField] private AudioClip[] _clips;

    public static SoundManager Instance
    {
        get { return _instance; }
    }

    public bool MusicMute { get; private set; }
    public bool SoundMute { get; private set; }

    private void Awake()
    {
        _instance = this;
    }

    public void MuteMusic(bool mute)
    {
        MusicMute = mute;
        _musicSource.mute = mute;
    }

    public void MuteSound(bool mute)
    {
        SoundMute = mute;
        _soundSource.mute = mute;
    }

    public void PlaySound(string soundName)
    {
        // While sound is muted, nothing plays, not even silently.
        if (SoundMute) return;
        foreach (AudioClip clip in _clips)
        {
            // Every clip with a matching name plays; an unknown name plays nothing.
            if (clip.name == soundName) _soundSource.PlayOneShot(clip);
        }
    }

    public void MuteOnAds(bool mute)
    {
        // The player's mute is combined with the ad's, so MuteOnAds(false) returns each source to
        // the player's setting rather than unmuting it.
        _musicSource.mute = mute || MusicMute;
        _soundSource.mute = mute || SoundMute;
    }
}
