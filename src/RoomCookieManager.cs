/*
 * Keeps the current game room's four cookie values in a static string array indexed 1 to 4, with
 * slot 0 unused. The values are reset when the room ID reported by LordaRioFacade changes. Upload
 * encodes them as one JSON object keyed by slot number and sends it as the master room cookie, but
 * only on Android and iOS. Load parses such JSON back into a new array, and GetString formats the
 * slots for logging.
 */
using UnityEngine;
using System.Collections;

public	static class RoomCookieManager
{
	/// <summary>
	/// Sized one larger than the cookie count so the indexes match the slot constants 1 to 4.
	/// </summary>
	public	static	string[]	Cookies = new string[Defs.GAME_ROOM_NUMBER_OF_COOKIES + 1];
	/// <summary>
	/// Stays -1 until SetCookie sees a positive room ID.
	/// </summary>
	public	static	int			CurrentRoomId = -1;

	public	static	void		Reset()
	{
		for (int i = 1; i <= Defs.GAME_ROOM_NUMBER_OF_COOKIES; ++i )
		{
			Cookies[i] = "0";
		}
	}	
	
	public	static	void		SetCookie(int iCookie, string value, bool upload)
	{
		int iRoomId = LordaRioFacade.GetCurrentRoomId();
		//Room changed! reset cookie...
		if( ( iRoomId > 0 ) && ( iRoomId != CurrentRoomId ))
		{
			CurrentRoomId = iRoomId;
			Reset();
		}		
		
		
		// iCookie must be between 0 and 4, or the array access throws.
		Cookies[iCookie] = value;
		
		if( upload )
		{
			Upload();
		}
	}
	
	public	static	string	ToJson()
	{
		string	sJson = string.Empty;			
		Hashtable	jsonObject = new	Hashtable();
		
		for (int i = 1; i <= Defs.GAME_ROOM_NUMBER_OF_COOKIES; ++i )
		{
			// Keys are the slot numbers 1 to 4, which Load reads back as the strings "1" to "4".
			jsonObject[i] = Cookies[i];
		}		
		
		sJson = MiniJSON.JsonEncode(jsonObject);
		
		return sJson;
	}
	
	public	static	void	Upload()
	{
		// On other platforms the local values are kept but nothing is sent.
		if( ( Application.platform != RuntimePlatform.Android ) &&
			( Application.platform != RuntimePlatform.IPhonePlayer ) )
		{
			return;	
		}
		
		string	sJson = ToJson();
		
		LordaRioFacade.SetCurrentGameRoomCookie(Defs.GAME_ROOM_MASTER_COOKIE, sJson);
	}
	
	public	static	string[]	Load(string json)
	{
		//Make sure we have a valid string!
		JsonObjectHelper jsonHelper = new JsonObjectHelper(json);
		
		// Uninitialized JSON logs a message and returns null instead of an array.
		if( jsonHelper.IsInitialized() )
		{
			string[]	vCookies = new string[Defs.GAME_ROOM_NUMBER_OF_COOKIES + 1];
			
			for (int i = 1; i <= Defs.GAME_ROOM_NUMBER_OF_COOKIES; ++i )
			{
				vCookies[i] = jsonHelper.GetString(i.ToString());
			}
			
			return vCookies;
		}
		else
		{
			Defs.Log("cookie not loaded");
		}
		
		return null;
	}
	
	public	static	string	GetString()
	{			
		string	str = string.Empty;
		
		for (int i = 1; i <= Defs.GAME_ROOM_NUMBER_OF_COOKIES; ++i )
		{
			//Time
			if( i == Defs.GAME_ROOM_TIME )
				str += "Time["+ Cookies[i] +"] ";
			//Pot
			if( i == Defs.GAME_ROOM_HOUSE_POT )
				str += "pot["+ Cookies[i] +"] ";
			//State
			if( i == Defs.GAME_ROOM_GAME_STATUS )
				str += "Status["+ (GameRoomItemData.ROOM_STATE)(int.Parse(Cookies[i]))+"] ";
			//Ball Index
			if( i == Defs.GAME_ROOM_GAME_BALL_INDEX )
				str += "BallIndex["+ Cookies[i] +"] ";
		}
		
		return str;
	}
}
