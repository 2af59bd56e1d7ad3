using UnityEngine;

/// <summary> Options popup for the sound, vibration and language settings. </summary>
public class PopupOptions : BingoPopupBase
{
    /// <summary>
    /// Toggle state index: 0 is on and 1 is off. LoadValue and IsChecked both depend on this
    /// mapping.
    /// </summary>
    private enum SOUND_OPTION
    {
        On = 0,
        Off = 1,
    }
    
    #region Members
    /// <summary>
    /// The master sound option checkbox
    /// </summary>
    public UIStateToggleBtn m_OptionMasterSound;
    
    /// <summary>
    /// The sound fx option checkbox .
    /// </summary>
    public UIStateToggleBtn m_OptionSoundFx;

    /// <summary>
    /// The music option checkbox
    /// </summary>
    public UIStateToggleBtn m_OptionMusic;
    
    /// <summary>
    /// The vibrate option checkbox
    /// </summary>
    public UIStateToggleBtn m_OptionVibration;
	
	
	/// <summary> The buttons option </summary>
	[SerializeField]
	private UIStateToggleBtn[] GeneralOptions;
	
    /// <summary>
    /// The languages UIRadio buttons.
    /// </summary>
    [SerializeField]
    private UIRadioBtn[] LanguageOptions;
    #endregion

    #region MonoBehaviour

    protected override void Start()
    {
        base.Start();
		{
			// Used as a y step. The options stack downward 1.1 apart.
			float fPosX = -1.1F;
			
			int i = 0;
			foreach (UIStateToggleBtn option in GeneralOptions)
			{
				if (option != null)
				{
					// i advances only for non-null options, so null entries leave no gap. The
					// second present option lands at y = -1.1.
					Vector3 vPos = new Vector3(0, (i++)* fPosX);
					option.transform.localPosition = vPos;
				}
			}
		}
		
		// The saved language is reset to English every time the popup starts.
		BingoSaveList.SetLanguage(Lokaki.LANGUAGES.English);
				
		float fPositionX = -0.65F;
		for (int i = 0; i < LanguageOptions.Length; i++)
		{
			UIRadioBtn button = LanguageOptions[i];
			if (button == null) continue;

			button.scriptWithMethodToInvoke = this;
			// Unlike the general options, a null language slot still takes up its row, because the
			// position uses the array index.
			Vector3 vPos = new Vector3(0, i * fPositionX);
			button.transform.localPosition = vPos;

			// The button index must follow the order of the LANGUAGES enum for the current
			// language to be preselected.
			if ((int)Lokaki.m_CurrentLanguage == i)
			{
				button.Value = true;
			}
		}

		InitOptions();
		
		// After setup, every language button except index 0 is destroyed, leaving only the first.
		for (int i = 1; i < LanguageOptions.Length; i++)
		{
			UIRadioBtn button = LanguageOptions[i];
			if (button == null) continue;
			
			// remove unused languages
			Destroy(button.gameObject);
		}
    }
    #endregion
    
	protected void InitOptions()
	{
        LoadValue(Defs.SAVE_LIST.MasterSound, m_OptionMasterSound);
        LoadValue(Defs.SAVE_LIST.SoundSFX, m_OptionSoundFx);
        LoadValue(Defs.SAVE_LIST.Music, m_OptionMusic);
        LoadValue(Defs.SAVE_LIST.Vibration, m_OptionVibration);
        
        ClbSound.SetMasterSoundEnabled( IsChecked(m_OptionMasterSound) );
        ClbSound.GetSoundGroup(SOUND_GROUP.eFx).m_bEnabled = IsChecked(m_OptionSoundFx);
        ClbSound.GetSoundGroup(SOUND_GROUP.eMusic).m_bEnabled = IsChecked(m_OptionMusic);
        
        ApplicationCallback.m_bMayVibrate = IsChecked(m_OptionVibration);
	}
    
    public void OpenOptions()
    {
        OpenPanel();
    }
	
	protected void LoadValue(Defs.SAVE_LIST key, UIStateToggleBtn checkbox)
	{
		// A missing checkbox loads nothing. IsChecked then reports it as on.
		if (checkbox == null) return;

		bool bOption = BingoSaveList.IsOptionEnabled(key);
			
		if (bOption)
		{ 
		  checkbox.SetToggleState(0);
		}
		else
		{ 
		  checkbox.SetToggleState(1);
		}
	}
	
	public void OnMasterSoundChanged()
	{
        bool bToggle = IsChecked(m_OptionMasterSound);
        ClbSound.SetMasterSoundEnabled(bToggle);

        // Runs after the master flag is set so the music player sees the new value.
        MusicPlayer.UpdateSound();

        BingoSaveList.SetOptionEnabled(Defs.SAVE_LIST.MasterSound, bToggle);
        
        ClbSound.Play(BingoAudioList.m_Instance.m_CheckboxClick, SOUND_GROUP.eFx);
    }
    
    public void OnSoundFxChanged()
    {
        bool bToggle = IsChecked(m_OptionSoundFx);
        ClbSound.GetSoundGroup(SOUND_GROUP.eFx).m_bEnabled = bToggle;

        BingoSaveList.SetOptionEnabled(Defs.SAVE_LIST.SoundSFX, bToggle);
        
        ClbSound.Play(BingoAudioList.m_Instance.m_CheckboxClick, SOUND_GROUP.eFx);
    }
    
    public void OnMusicChanged()
    {
        bool bToggle = IsChecked(m_OptionMusic);
		ClbSound.GetSoundGroup(SOUND_GROUP.eMusic).m_bEnabled = bToggle;

        MusicPlayer.UpdateSound();

        BingoSaveList.SetOptionEnabled(Defs.SAVE_LIST.Music, bToggle);
    }
    
    public void OnVibrationChanged()
    {
        bool bToggle = IsChecked(m_OptionVibration);
        ApplicationCallback.m_bMayVibrate = bToggle;

        BingoSaveList.SetOptionEnabled(Defs.SAVE_LIST.Vibration, bToggle);
    }
    
    protected bool IsChecked(UIStateToggleBtn option)
    {
		// A missing toggle counts as enabled, so its feature stays on.
		if (option == null) return true;
		return (option.StateNum == (int)(SOUND_OPTION.On));
	}

	#region On Selected Parameter
	/// <summary> Change game language to english. </summary>
	public void OnSelectedEnglish()
	{
        SetLanguage(Lokaki.LANGUAGES.English);
	}

	/// <summary> Change game language to french. </summary>
	public void OnSelectedFrench()
	{
        SetLanguage(Lokaki.LANGUAGES.French);
	}

	/// <summary> Change game language to italian. </summary>
	public void OnSelectedItalian()
	{
        SetLanguage(Lokaki.LANGUAGES.Italian);
	}

	/// <summary> Change game language to german. </summary>
	public void OnSelectedGerman()
	{
        SetLanguage(Lokaki.LANGUAGES.German);
	}

	/// <summary> Change game language to spanish. </summary>
	public void OnSelectedSpanish()
	{
        SetLanguage(Lokaki.LANGUAGES.Spanish);        
	}
    
    /// <summary> Change game language to portuguese. </summary>
	public void OnSelectedPortuguese()
	{
        SetLanguage(Lokaki.LANGUAGES.Portuguese);        
	}
    #endregion

    /// <summary>
    /// Set and save the new language.
    /// </summary>
    /// <param name="newLanguage"></param>
    protected void SetLanguage(Lokaki.LANGUAGES newLanguage)
    {
        // Applies the language now and saves it for the next start.
        Lokaki.SetCurrentLanguage(newLanguage);
        BingoSaveList.SetLanguage(newLanguage);
    }


}
