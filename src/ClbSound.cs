// Sound manager: plays an AudioSource when the master switch and its group are on, at the group's volume.
using System.Collections.Generic;
using UnityEngine;

public static class ClbSound
{
	private static bool m_bMasterEnabled = true;
	/// <summary>
	/// A group is created on its first lookup with the SoundGroup defaults (on, volume 1), so every
	/// group asked for exists afterwards.
	/// </summary>
	private static Dictionary<SOUND_GROUP, SoundGroup> m_vGroups = new Dictionary<SOUND_GROUP, SoundGroup>();

	public static void SetMasterSoundEnabled(bool bEnabled)
	{
		m_bMasterEnabled = bEnabled;
	}

	public static SoundGroup GetSoundGroup(SOUND_GROUP group)
	{
		SoundGroup soundGroup;
		if (!m_vGroups.TryGetValue(group, out soundGroup))
		{
			soundGroup = new SoundGroup();
			m_vGroups[group] = soundGroup;
		}
		return soundGroup;
	}

	public static bool MayPlaySoundGroup(SOUND_GROUP group)
	{
		return m_bMasterEnabled && GetSoundGroup(group).m_bEnabled;
	}

	/// <summary>
	/// This overload checks only the master switch: group switches and volumes are not applied.
	/// </summary>
	public static void Play(AudioSource source)
	{
		if (source != null && m_bMasterEnabled)
		{
			source.Play();
		}
	}

	public static void Play(AudioSource source, SOUND_GROUP group)
	{
		if (source != null && MayPlaySoundGroup(group))
		{
			// The group volume replaces whatever volume the source had, on every play.
			source.volume = GetSoundGroup(group).m_fVolume;
			source.Play();
		}
	}
}
