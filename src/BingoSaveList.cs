/*
 * Stores settings and per-player money state in Unity's PlayerPrefs, with PlayerPrefsX used for
 * booleans, and uses Defs.SAVE_LIST names as keys. Option flags and the language are global.
 * Money, bingo state and the check string are keyed by a prefix built from the current
 * Player.m_data id, so they follow whichever player is loaded when each call runs.
 */
using UnityEngine;
using System;

public class BingoSaveList
{
	public static bool IsOptionEnabled( Defs.SAVE_LIST key )
	{
        // An option that was never saved reads as enabled.
        return PlayerPrefsX.GetBool(key.ToString(), true);
	}
	
	public static void SetOptionEnabled( Defs.SAVE_LIST key, bool bEnable )
	{
        PlayerPrefsX.SetBool(key.ToString(), bEnable);
	}
	
	public static Lokaki.LANGUAGES GetLanguage()
	{
		const Lokaki.LANGUAGES g_Fallback = Lokaki.LANGUAGES.English;
		// The literal "null" marks a language that has never been saved.
		string languageString = PlayerPrefs.GetString(Defs.SAVE_LIST.Language.ToString(), "null");
		
		if( languageString.Equals("null") )
		{
            string systemLanguage = Application.systemLanguage.ToString();
            if (systemLanguage.Equals("Unknown"))
            {
                languageString = g_Fallback.ToString();
            }
            else
            {
                languageString = systemLanguage;
            }

			
			// Temporally block the automatic language settings 
			languageString = g_Fallback.ToString() ;
		}

		// Enum.Parse throws if the stored text is not a LANGUAGES member name; SetLanguage, which
		// stores the enum name, is the matching writer.
		Lokaki.LANGUAGES langEnum = (Lokaki.LANGUAGES)Enum.Parse( 
                                            typeof( Lokaki.LANGUAGES ), 
                                            languageString );
		return langEnum;
	}
	
	public static void SetLanguage( Lokaki.LANGUAGES newLanguage )
	{
        PlayerPrefs.SetString(Defs.SAVE_LIST.Language.ToString(), newLanguage.ToString());
	}
	
	////////////////////////////////////////////////////////////////
	//**************************************************************
	//--------------------------------------------------------------
	protected static string GetPlayerId()
	{
		// For a player id of 42, the money key becomes "pid42PlayerMoneyAmount".
		return "pid" + Player.m_data.iPlayerId ;
	}

    /// <summary>
    /// Saves the money and bingo info's to current logged in Player.CheckMoney will be Done here also
    /// </summary>
    /// <param name="iMoney"></param>
    /// <param name="bBingoStarted"></param>
    /// <param name="sCheck"></param>
	public static void SaveMoneyInfo( int iMoney, bool bBingoStarted, string sCheck )
	{
		GameRoomPlayerData data = Player.m_data ;
        int orgMoney = data.iMoney;
		
		string playerId = GetPlayerId();
        PlayerPrefs.SetInt(playerId + Defs.SAVE_LIST.PlayerMoneyAmount.ToString(), iMoney);
		PlayerPrefsX.SetBool( playerId + Defs.SAVE_LIST.PlayerBingoStarted.ToString(), bBingoStarted );
		PlayerPrefs.SetString( playerId + Defs.SAVE_LIST.CheckMoney.ToString(), sCheck );
	}
	public static int GetSavedMoney()
	{
		return PlayerPrefs.GetInt( GetPlayerId() + Defs.SAVE_LIST.PlayerMoneyAmount.ToString() );
	}
	public static bool GetSavedBingoState()
	{
		// A missing entry reads as true.
		return PlayerPrefsX.GetBool( GetPlayerId() + Defs.SAVE_LIST.PlayerBingoStarted.ToString(), true );
	}
	public static string GetSavedCheck()
	{
		return PlayerPrefs.GetString( GetPlayerId() + Defs.SAVE_LIST.CheckMoney.ToString() );
	}
}
