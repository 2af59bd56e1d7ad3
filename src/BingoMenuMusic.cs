/*
 * Holds one menu's wake and sleep sounds and hands them to MusicPlayer with fade-out, fade-in and
 * start-time settings; a null source is skipped.
 */
using UnityEngine;

[System.Serializable]
public class BingoMenuMusic
{
    public BingoMenuBase m_pMenu;

    public AudioSource m_AudioToPlayOnWake;
    public AudioSource m_AudioToPlayOnSleep;

    public float m_fadeInTime = 0;
    public float m_fadeOutTime = 1;
    public float m_audioStartTime = 1.5f;

    public void OnWake()
    {
        PlayNewSound(m_AudioToPlayOnWake);
    }


    public void OnSleep()
    {
        PlayNewSound(m_AudioToPlayOnSleep);
    }


    private void PlayNewSound(AudioSource audio)
    {
        if (audio != null)
        {
            MusicPlayer.TogglePlaySoundWithFade(audio, m_fadeOutTime, m_fadeInTime, m_audioStartTime);
        }
    }
}
