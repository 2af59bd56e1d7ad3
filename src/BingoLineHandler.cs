/*
 * Handles the first completed line of a round: it puts a pooled crown on the winner's opponent
 * card, pays the line share of the pot, moves the room to full-card mode and disables bingo calls.
 * Init resets and Deinit clears the crown pool, which is looked up by name once and cached.
 */
using UnityEngine;

public class BingoLineHandler : IBingoHandler
{
	protected SpawnPool m_pCrownsPool;
	
	protected Vector3 m_vCrownPos = new Vector3(-0.16f, -0.23f, 0.0f);
	protected Vector3 m_vCrownScale = new Vector3(0.25f, 0.25f);

	public Transform m_pCrown;
	
	protected GamePlayMenu gamePlayMenu;

	public BingoLineHandler()
	{
	}

	public BingoLineHandler(GamePlayMenu gamePlayMenu)
		: this()
	{
		this.gamePlayMenu = gamePlayMenu;
	}

	protected SpawnPool GetCrownsPool()
	{
		if (m_pCrownsPool == null)
		{
			m_pCrownsPool = UtilityScript.SafeGetComponent<SpawnPool>("CrownsPool");
		}

		return m_pCrownsPool;
	}

	public void Init()
	{
		GetCrownsPool().Reset();
	}

	public void Deinit()
	{
		GetCrownsPool().Clear();
	}

	/// <summary>
	/// The pot label animates down to what remains after the line share; if the share returned is
	/// 200 of a pot of 1000, coins fly to the winner and the label goes to 800. Only a winner whose
	/// id is the local player's gets the share credited.
	/// </summary>
	public void OnFirstBingo(int iPlayerID)
	{
		int iIndex = BingoGameUtility.GetPlayerViewIndexByPlayerId(iPlayerID);
		MinimizedCardController card = gamePlayMenu.opponentsController.m_vOpponents[iIndex];
			
		PlaceCrown(card.transform);

		int iPotAmount = gamePlayMenu.GetRoomData().GetCurrentPotPercentage(Defs.FIRST_ROW_AMOUNT);
		gamePlayMenu.moneyController.EarnBonusFirstRow(
			card.m_PlayerImage.gameObject,
			gamePlayMenu.GetRoomData().GetCurrentPot() - iPotAmount);		

		gamePlayMenu.SetBingoMode(BingoChecker.BINGO_MODE.FullCard);
		gamePlayMenu.SetBingoEnabled(false);
		
		ClbSound.Play(BingoAudioList.m_Instance.m_BingoLineWinner, SOUND_GROUP.COUNTDOWN);
		
		ApplicationCallback.DoVibration();

		if (iPlayerID == Player.m_data.iPlayerId)
		{
			Player.m_data.EarnMoney(iPotAmount);			
		}
	}

	/// <summary>
	/// Local scale and position are set after parenting so they are measured in the card's space.
	/// </summary>
	protected void PlaceCrown(Transform reference)
	{
		Transform crown = GetCrownsPool().Spawn().transform;
		crown.parent = reference;
		crown.localScale = m_vCrownScale;
		crown.localPosition = m_vCrownPos;		
	}
}
