/*
 * Static helpers for a bingo table: bounds checks and random picks on the square card grid,
 * lookups that turn a player id into a room slot or an on-screen seat, seat positions laid out in
 * two columns, the column a called number belongs to, and floating text for money changes. The id
 * lookups share IsPlayerId, which compares one of two id fields chosen by PLAYER_ID_TYPE. The
 * view-index variants read the room and opponent cards from GamePlayMenu's singleton, so they need
 * the gameplay menu to exist.
 */
using UnityEngine;

public class BingoGameUtility
{
	/// <summary>
	/// Chooses which field IsPlayerId compares: FsId uses iPlayerFsId and LordarioId uses
	/// iPlayerId.
	/// </summary>
	public enum PLAYER_ID_TYPE
	{
		FsId,
		LordarioId,
	}	

	/// <summary>
	/// Both row and col must lie in [0, Defs.CARD_DIMENSION); a negative value, or one equal to the
	/// dimension, is rejected.
	/// </summary>
	static public bool IsValidCoord(int row, int col)
	{
		if (row < 0 || row >= Defs.CARD_DIMENSION)
			return false;

		if (col < 0 || col >= Defs.CARD_DIMENSION)
			return false;

		return true;
	}

	static public bool IsValidCoord(Point point)
	{		
		return IsValidCoord(point.row, point.col);
	}

	/// <summary>
	/// Random.Range with int arguments excludes the upper bound, so each coordinate falls in
	/// 0..CARD_DIMENSION-1 and the point always passes IsValidCoord.
	/// </summary>
	static public Point GetRandomValidPoint()
	{
		return new Point(UnityEngine.Random.Range(0, Defs.CARD_DIMENSION), UnityEngine.Random.Range(0, Defs.CARD_DIMENSION));
	}

    /// <summary>
    /// Maps three power-up values to fixed integer ids; any other value gives 0.
    /// </summary>
    public static int PwpEnumToVShop(Defs.POWER_UP powerupId)
    {
        switch (powerupId)
        {
            case Defs.POWER_UP.ChanceAdd: return 4;
            case Defs.POWER_UP.Shift: return 2;
            case Defs.POWER_UP.SingleDaub: return 3;
            default: return 0;
        }
    }

	/// <summary>
	/// Returns the matching player's iSlot field rather than its position in vPlayers; -1 when no
	/// player matches or the list is empty.
	/// </summary>
	static public int GetPlayerIndexById(int iPlayerID, GameRoomItemData roomItemData, PLAYER_ID_TYPE idType)
	{
		foreach (GameRoomPlayerData player in roomItemData.vPlayers)
		{
			if (IsPlayerId(iPlayerID, player, idType))
			{
				return player.iSlot;
			}
		}		

		return -1;
	}

	/// <summary>
	/// The local player (Player.m_data) is seat 0 and opponents follow in vPlayers order from 1.
	/// Example: with vPlayers [A, B, C] and an id matching B, index becomes 1 at A and 2 at B, so 2
	/// is returned. The local player's id returns 0 on the first pass, but only when vPlayers holds
	/// at least one entry; otherwise the result is -1.
	/// </summary>
	static public int GetPlayerViewIndexById(int iPlayerID, GameRoomItemData roomItemData, PLAYER_ID_TYPE idType)
	{				
		int index = 0;//our index is always 0
		foreach (GameRoomPlayerData player in roomItemData.vPlayers)
		{
			if (IsPlayerId(iPlayerID, Player.m_data, idType))
			{				
				return 0;
			}
			
			index++;

			if (IsPlayerId(iPlayerID, player, idType))
			{
				return index;
			}
		}

		return -1;
	}

	static public int GetPlayerViewIndexById(int iPlayerID)
    {
		return GetPlayerViewIndexById(iPlayerID, GamePlayMenu.GetInstance().GetRoomData(), PLAYER_ID_TYPE.LordarioId);
	}

	/// <summary>
	/// A null player never matches, and an unknown id type also yields false.
	/// </summary>
	static protected bool IsPlayerId(int id, GameRoomPlayerData player, PLAYER_ID_TYPE idType)
	{
		if (player == null)
		{
			return false;
		}

		switch (idType)
		{
			case PLAYER_ID_TYPE.FsId:
				return (player.iPlayerFsId == id);
			case PLAYER_ID_TYPE.LordarioId:
				return (player.iPlayerId == id);
			default:
				return false;
		}
	}

	/// <summary>
	/// Scans the opponent card controllers on screen and returns the array position of the first
	/// whose player data has this iPlayerId; empty slots and cards without data are skipped, and -1
	/// means none matched.
	/// </summary>
	static public int GetPlayerViewIndexByPlayerId(int iPlayerID)
	{
		MinimizedCardController cardCtrl = null;
		for (var i = 0; i < Defs.MAX_PLAYER; ++i)
		{
			cardCtrl = GamePlayMenu.GetInstance().opponentsController.m_vOpponents[i];
			if (cardCtrl != null && cardCtrl.m_PlayerData != null && iPlayerID == cardCtrl.m_PlayerData.iPlayerId)
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Slots below half of iTotal go in a left column at -vDistance.x and the rest in a right
	/// column at +vDistance.x, each column stepping down by vDistance.y per row, then vOffset is
	/// added. Example: iTotal 5 gives iMed 2; slot 1 lands at (-dx, -dy), slot 3 at (dx, -dy) since
	/// 3 - 2 = 1, slot 4 at (dx, -2dy). z comes only from vOffset.
	/// </summary>
	static public Vector3 GetPlayerPosition(int iSlot, Vector3 vDistance, Vector3 vOffset, int iTotal)
	{
		Vector3 vVecOut = new Vector3();
		int iConstYcor = 0;

		// Truncation puts the extra seat of an odd total in the right column.
		int iMed = (int)(iTotal * 0.5f);

		//A: sets X cord.
		if (iSlot < iMed)
		{
			vVecOut.x = -vDistance.x;
			iConstYcor = iSlot;
		}
		else
		{
			vVecOut.x = vDistance.x;
			iConstYcor = iSlot - iMed;
		}

		//B: sets Y cord
		vVecOut.y = iConstYcor * -vDistance.y;		

		vVecOut += vOffset;
		return vVecOut;
	}

	static public Vector3 GetPlayerPosition(int iSlot, Vector3 vDistance, int iTotal)
	{
		return GetPlayerPosition(iSlot, vDistance, Vector3.zero, iTotal);
	}

	static public Vector3 GetPlayerPosition(int iSlot, Vector3 vDistance)
	{
		return GetPlayerPosition(iSlot, vDistance, Vector3.zero, Defs.MAX_PLAYER);
	}

	static public void DoAnimateText(FormatedSpriteText text, float fValue, float fDuration, EZAnimation.CompletionDelegate endCallback)
	{
		AnimateText.Do(text, EZAnimation.ANIM_MODE.To, fValue, EZAnimation.linear, fDuration, 0f, null, endCallback);
	}

	static public void DoAnimateText(FormatedSpriteText text, float fValue)
	{
		DoAnimateText(text, fValue, Defs.DEFAULT_ANIM_DUR, null);
	}

	/// <summary>
	/// Integer division groups numbers in blocks of 15: 1 to 15 give column 0, 16 to 30 column 1,
	/// 75 column 4.
	/// </summary>
	static public int GetNumberCol(int iNumber)
	{
		return (iNumber -1) / 15;
	}

	/// <summary>
	/// Shows the change as a floating label styled like textReference: losses drift down one label
	/// height from yellow to red, gains drift up from yellow to green with a leading "+". A zero
	/// change shows nothing.
	/// </summary>
	public static void AnimateMoneyChange(SpriteText textReference, int iMoneyDifValue)
	{
		if (iMoneyDifValue == 0)
		{
			return;
		}

		string text = UtilityScript.CurrencyFormat(iMoneyDifValue);		
		
		Vector3 prefPos = textReference.transform.localPosition;
		// Places the animated text 0.4 toward negative z from the label it copies.
		prefPos.z = prefPos.z - 0.4f;

		Vector3 targetPos = prefPos;

		SpriteText animator = InfoAnimation.GetAnimator();
		animator.anchor = textReference.anchor;
		animator.alignment = textReference.alignment;
		// Sharing the label's parent lets prefPos and the copied localScale apply in the label's
		// own space.
		animator.transform.parent = textReference.transform.parent;
		animator.transform.localScale = textReference.transform.localScale;

		if (iMoneyDifValue < 0)
		{
			targetPos.y = targetPos.y - textReference.GetSize().y;

            InfoAnimation.Show(
                animator, 
                new InfoAnimationConfig(1f, 0f, textReference.characterSize, text, Color.yellow, Color.red, prefPos, targetPos));            
		}
		else
		{
			targetPos.y = targetPos.y + textReference.GetSize().y;

			InfoAnimation.Show(
                animator, 
                new InfoAnimationConfig(1f, 0f, textReference.characterSize, "+" + text, Color.yellow, Color.green, prefPos,targetPos));
		}
	}
}
