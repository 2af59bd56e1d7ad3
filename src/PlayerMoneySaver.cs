/*
 * Stores the player's gold locally together with a double MD5 of the amount, and restores it
 * later. On recovery, if the saved state flag is false and the stored hash matches the saved
 * amount, the player's gold is brought to the saved value; the saved record is then cleared either
 * way.
 */
using UnityEngine;

public	class	PlayerMoneySaver
{
	public	PlayerMoneySaver()
	{
	}
	
	public	static	void	SaveCurrentMoney()
	{		
		if( Player.m_data == null )
			return;
		
		//Test for money cheater...
		int iPlayerMoney = Player.m_data.iMoney;
		BingoSaveList.SaveMoneyInfo(iPlayerMoney,false,ToMD5(iPlayerMoney));
	}
	
	public	static	void	TryRecoverMoney()
	{
		if( Player.m_data == null )
			return;
		
		//Check if lastGame was save...
		bool bBingoState = BingoSaveList.GetSavedBingoState();
		//If not just continue
		if( bBingoState == false )
		{
			int iLastPlayerMoney = BingoSaveList.GetSavedMoney();
			string sMD5 = BingoSaveList.GetSavedCheck();
			
			//Test for money cheater!!!
			if( sMD5.Equals( ToMD5(iLastPlayerMoney ) ) ) //TEST MD5 Key
			{
				// Passes saved minus current: for example, saved 900 and current 1000 give -100.
				int iDiffMoney = iLastPlayerMoney-Player.m_data.iMoney;
				Player.m_data.EarnMoney(iDiffMoney);
			}
			
			// Runs whether or not the hash matched, so a failed check still discards the saved
			// amount.
			ReleaseSavedMoney();
		}
	}
	
	public	static	void	ReleaseSavedMoney()
	{
		if( Player.m_data == null )
			return;
		
		// Writes amount 0 with the flag true; TryRecoverMoney acts only when GetSavedBingoState
		// returns false.
		BingoSaveList.SaveMoneyInfo(0,true,"null");
	}	
	
	protected	static	string	ToMD5(int iMoney)
	{
		// The hash of the amount's string is salted with a fixed suffix and hashed again. Save and
		// check both go through this method, so changing it invalidates any amount saved before
		// the change.
		return UtilityScript.ToMD5( UtilityScript.ToMD5(iMoney.ToString()) + "monie" );
	}
}
