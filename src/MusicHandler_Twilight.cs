/*
 * Plays the game's sounds: m_SoundEffects is indexed by SoundEffects and m_TurnTrackAudio by turn
 * (turn 1 at index 0), as the scene wires the audio sources.
 */
using UnityEngine;

public class MusicHandler_Twilight : MonoBehaviour
{
    public AudioSource[] m_SoundEffects;
    public AudioSource[] m_TurnTrackAudio;

    public void PlaySoundEffect(SoundEffects effect)
    {
        Play(m_SoundEffects, (int)effect);
    }

    public void PlayTurnTrackAudio(int turn)
    {
        Play(m_TurnTrackAudio, turn - 1);
    }

    private static void Play(AudioSource[] sources, int index)
    {
        if (sources != null && index >= 0 && index < sources.Length && sources[index] != null)
        {
            sources[index].Play();
        }
    }
}
