// Background music of the menus: one track at a time, cross-faded, following the music option.
using System.Collections;
using UnityEngine;

public static class MusicPlayer
{
	private static AudioSource m_CurrentMusic;

	public static void TogglePlaySoundWithFade(AudioSource audio, float fFadeOutTime, float fFadeInTime, float fStartTime)
	{
		// Asking for the track that is already current does nothing, so it neither restarts nor
		// fades.
		if (audio == m_CurrentMusic)
		{
			return;
		}
		if (m_CurrentMusic != null)
		{
			FadeAudio.Do(m_CurrentMusic, EZAnimation.ANIM_MODE.To, 0f, EZAnimation.linear, fFadeOutTime, 0f, null, OnFadedOut);
		}
		// The new track becomes current before the old one ends its fade-out. This lets OnFadedOut
		// tell the two apart.
		m_CurrentMusic = audio;
		Scheduler.Execute(StartMusic(audio, fFadeInTime, fStartTime));
	}

	private static void OnFadedOut(EZAnimation anim)
	{
		AudioSource audio = (AudioSource)anim.GetSubject();
		// A faded track that was chosen again during its fade-out is left playing.
		if (audio != m_CurrentMusic)
		{
			audio.Stop();
		}
	}

	private static IEnumerator StartMusic(AudioSource audio, float fFadeInTime, float fStartTime)
	{
		yield return new WaitForSeconds(fStartTime);
		// Checked after the wait: a track replaced in the meantime, or music switched off, is not
		// started.
		if (audio == m_CurrentMusic && ClbSound.MayPlaySoundGroup(SOUND_GROUP.eMusic))
		{
			audio.volume = 0f;
			audio.Play();
			FadeAudio.Do(audio, EZAnimation.ANIM_MODE.To, ClbSound.GetSoundGroup(SOUND_GROUP.eMusic).m_fVolume, EZAnimation.linear, fFadeInTime, 0f, null, null);
		}
	}

	// the music option or the master switch changed
	public static void UpdateSound()
	{
		if (m_CurrentMusic == null)
		{
			return;
		}
		if (ClbSound.MayPlaySoundGroup(SOUND_GROUP.eMusic))
		{
			// A track that is already playing keeps its current volume. Only a stopped track is
			// restarted, at the group volume.
			if (m_CurrentMusic.isPlaying)
			{
				return;
			}
			m_CurrentMusic.volume = ClbSound.GetSoundGroup(SOUND_GROUP.eMusic).m_fVolume;
			m_CurrentMusic.Play();
		}
		else
		{
			m_CurrentMusic.Stop();
		}
	}
}
