/*
 * Builds the folder for spoken number audio from the current language at initialisation.
 */
using System;
using System.Collections;
using UnityEngine;

public class BingoSoundController : BingoGameComponentBase
{
	protected string m_SoundPathFormat 		= "Audio/speech/<language>/";
	protected string m_SoundFormat			= "f<number>";

	protected string m_SoundPath;

	public AudioSource m_AudioSource;

	public override IEnumerator Init()
	{		
		base.Init();

		// Fills the <language> placeholder with the lowercased language name, so a value printing
		// as English gives "Audio/speech/english/".
		m_SoundPath = m_SoundPathFormat.Replace("<language>", Lokaki.m_CurrentLanguage.ToString().ToLower());	

		return null;
	}

	public void PlayNumberSound(int iNumber)
	{
	}
}
