using System.Collections;
using UnityEngine;

/// <summary>
/// The scene's two audio sources, one for music and one for sounds, kept to the settings.
/// </summary>
public class MusicHandler : MonoBehaviour
{
    public static MusicHandler currentHandler = null;

    public AudioSource musicSource;
    public AudioSource soundSource;

    void Awake()
    {
        currentHandler = this;
        RefreshMusicSounds();
    }

    /// <summary>
    /// volume is a share of the sound volume setting.
    /// </summary>
    public void PlayAudio(AudioClip clip, float volume)
    {
        soundSource.clip = clip;
        soundSource.volume = volume * Session.getInstance().settings.soundVolume;
        soundSource.Play();
    }

    /// <summary>
    /// In real time, so that a game frozen on defeat still ends the fade.
    /// </summary>
    public static IEnumerator FadeOut(AudioSource source, float seconds)
    {
        float startVolume = source.volume;
        for (float t = 0f; t < seconds; t += Time.unscaledDeltaTime)
        {
            source.volume = startVolume * (1f - t / seconds);
            yield return null;
        }
        source.volume = 0f;
    }

    /// <summary>
    /// Rises to the music volume setting.
    /// </summary>
    public static IEnumerator FadeIn(AudioSource source, float seconds)
    {
        float endVolume = Session.getInstance().settings.musicVolume;
        for (float t = 0f; t < seconds; t += Time.deltaTime)
        {
            source.volume = endVolume * t / seconds;
            yield return null;
        }
        source.volume = endVolume;
    }

    public static void RefreshMusicSounds()
    {
        Settings settings = Session.getInstance().settings;
        currentHandler.musicSource.mute = !settings.musicOn;
        currentHandler.musicSource.volume = settings.musicVolume;
        currentHandler.soundSource.mute = !settings.soundOn;
        currentHandler.soundSource.volume = settings.soundVolume;
    }
}
