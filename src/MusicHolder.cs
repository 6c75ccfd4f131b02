/*
 * Keeps the soundtrack clips and the confirm sound behind a static instance set in Awake, and
 * plays them through MusicHandler.currentHandler, which must already be set when a play method is
 * called.
 */
using UnityEngine;

/// <summary>
/// The game's music and interface sounds, played through the scene's MusicHandler.
/// </summary>
public class MusicHolder : MonoBehaviour
{
    public static MusicHolder instance = null;

    public AudioClip[] soundtracks;
    public AudioClip buttonConfirm;

    void Awake()
    {
        instance = this;
    }

    public void PlayRandomSoundtrack(float fadeSeconds)
    {
        MusicHandler handler = MusicHandler.currentHandler;
        handler.musicSource.clip = soundtracks[Random.Range(0, soundtracks.Length)];
        handler.musicSource.Play();
        Debug.Log("Soundtrack: " + handler.musicSource.clip.name);
        // The fade runs as a coroutine on the handler's object and sets the volume to zero on its
        // first step.
        handler.StartCoroutine(MusicHandler.FadeIn(handler.musicSource, fadeSeconds));
    }

    public void PlayButtonConfirm()
    {
        MusicHandler.currentHandler.PlayAudio(buttonConfirm, 1f);
    }
}
