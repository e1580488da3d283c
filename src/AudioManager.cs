using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Stand-in for the game's sound output, which is not here: there is no sound device. It keeps
/// the music, mute and volume settings and which effects play; an effect counts as playing until
/// the end of the frame it started in.
/// </summary>
public class AudioManager : Singleton<AudioManager>
{
    private Dictionary<string, int> m_FXStartFrames = new Dictionary<string, int>();

    public bool MuteMusic { get; set; }
    public bool MuteFX { get; set; }
    public bool MuteAmbient { get; set; }
    public float VolumeMusic { get; set; }
    public float VolumeFX { get; set; }
    public float VolumeAmbient { get; set; }

    // The music asked for last and its track number.
    public string Music { get; private set; }
    public int MusicTrack { get; private set; }

    // Starts with the player's saved settings.
    public override void Awake()
    {
        base.Awake();
        SaveManager settings = Singleton<SaveManager>.Instance;
        MuteMusic = settings.IsMuteMusic;
        MuteFX = settings.IsMuteFX;
        MuteAmbient = settings.IsMuteAmbient;
        VolumeMusic = settings.MusicVolume;
        VolumeFX = settings.FXVolume;
        VolumeAmbient = settings.AmbientVolume;
    }

    public void SetMusic(string music, int track)
    {
        Music = music;
        MusicTrack = track;
    }

    public void PlayFX(string fx)
    {
        // A muted or silent effect does not play.
        if (MuteFX || VolumeFX <= 0f)
            return;
        m_FXStartFrames[fx] = Time.frameCount;
    }

    // The position only places the sound, so it plays the same here.
    public void PlayFX(string fx, Transform source)
    {
        PlayFX(fx);
    }

    public void PlayFX(string fx, Vector3 position)
    {
        PlayFX(fx);
    }

    public bool IsPlayingFX(string fx)
    {
        int frame;
        return m_FXStartFrames.TryGetValue(fx, out frame) && frame == Time.frameCount;
    }
}
