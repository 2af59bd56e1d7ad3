/*
 * Drives the money labels and coin animations of the bingo screen. Init shows the player's money
 * animated and the pot set directly; earnings start AnimateMoney coroutines that fly a short burst
 * of coins along one path, and the first coin to arrive plays the win sound and, for number
 * bonuses, credits the player. Every coin is kept in m_lBonusItem so CancelAnimations can tear
 * them down, and once it deactivates the object both earn methods return without doing anything.
 * Server-side money updates are batched through AddMoneyOnLordaRio.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BingoMoneyController : BingoGameComponentBase
{
	public PackedSprite			m_WinMoneySpriteAnim;

	public GameObject			m_MyMoneyIcon;
	public GameObject			m_HouseMoneyIcon;

	public FormatedSpriteText	m_LabelMyMoney;
	public FormatedSpriteText	m_LabelHousePot;

	protected List<BonusItem>	m_lBonusItem;

	public int m_fMoneyToUpload = 0;
	protected void Start()
	{		
		m_LabelMyMoney.StringFormat = UtilityScript.GetCurrencyFormat();
		m_LabelHousePot.StringFormat = UtilityScript.GetCurrencyFormat();
		
		m_lBonusItem = new List<BonusItem>();
	}

	public override IEnumerator Init()
	{
		base.Init();
		SetPlayerMoneyInfo(Player.m_data.iMoney);
		SetHousePotInfo(gamePlayMenu.GetRoomData().GetCurrentPot(),false);
		return null;
	}

	public override IEnumerator Deinit()
	{
		CancelAnimations();
		return base.Deinit();
	}

	/// <summary>
	/// Deinits every tracked coin, starts a fresh list and stops the coroutines still spawning
	/// coins before deactivating the object.
	/// </summary>
	public void CancelAnimations()
	{
		foreach (BonusItem item in m_lBonusItem)
		{
			if (item != null)
			{
				item.Deinit();
			}
		}
		m_lBonusItem = new List<BonusItem>();
	
		StopAllCoroutines();
		gameObject.active = false;
	}	

	//Player's current money
	public void SetPlayerMoneyInfo(int iMoney)
	{
		BingoGameUtility.DoAnimateText(m_LabelMyMoney, iMoney);
	}

	//Set House money's amount as requirement
	public void SetHousePotInfo(int iMoney,bool bAnimate)
	{
		if (bAnimate == true)
			BingoGameUtility.DoAnimateText(m_LabelHousePot, iMoney);
		else m_LabelHousePot.Value = iMoney;  
		}
	public void SetHousePotInfo(int iMoney)
    {
		SetHousePotInfo(iMoney, true);

	}

	/// <summary>
	/// Coins fly from the marked number to the player's money icon; the player's money grows only
	/// when OnReachBonus fires.
	/// </summary>
	public void EarnBonusFromNumber(GameObject number, int iMoneyAmount)
	{
		if (gameObject.active == false)
		{
			//Player shouldn't earn if he was spectator
			return;
		}

		StartCoroutine(
			AnimateMoney(
				m_MyMoneyIcon, 
				number,
				m_MyMoneyIcon,
				OnReachBonus,
				iMoneyAmount,
				3));
	}
	
	protected void OnReachBonus(BonusItem bonusItem)
	{
		ClbSound.Play(BingoAudioList.m_Instance.m_WinMoney, SOUND_GROUP.SPECIAL_NUMBER);
		// Only the first coin of a burst carries this callback and the amount, so the credit
		// happens once per earning.
		Player.m_data.iMoney += ((GoldBonus)bonusItem).GetGoldAmount();
		m_lBonusItem.Remove(bonusItem);
	}
	public void UpdateMoneyOnLordaRio()
    {
        Defs.Log("[Player]UpdateMoneyOnLordaRio: " + m_fMoneyToUpload);
		LordaRioFacade.AddItemToPlayerInventoryById(1, m_fMoneyToUpload);
		m_fMoneyToUpload = 0 ;
    }
	/// <summary>
	/// Debounced: each call adds to the pending total and restarts a 3 second timer, so calls at 0s
	/// with 10 and at 1s with 20 produce one upload of 30 at 4s.
	/// </summary>
	public void AddMoneyOnLordaRio(int value)
    {
		m_fMoneyToUpload += value;
        Defs.Log("[Player]AddMoneyOnLordaRio: " + m_fMoneyToUpload + " value: " + value);
        CancelInvoke("UpdateMoneyOnLordaRio");
        Invoke("UpdateMoneyOnLordaRio", 3);
    }
	/// <summary>
	/// Coins fly from the house pot icon to the winner's image while the pot label animates to
	/// iMoneyAmount.
	/// </summary>
	public void EarnBonusFirstRow(GameObject opponent, int iMoneyAmount)
	{
		if (gameObject.active == false)
		{
			//Player shouldn't earn if he was spectator
			return;
		}
		
		StartCoroutine(
			AnimateMoney(
				m_HouseMoneyIcon,
				m_HouseMoneyIcon,
				opponent,
				OnReachFirstRow,
				iMoneyAmount,
				3));

		SetHousePotInfo(iMoneyAmount);
		
	}
	
	protected void OnReachFirstRow(BonusItem bonusItem)
	{
		ClbSound.Play(BingoAudioList.m_Instance.m_WinMoney, SOUND_GROUP.SPECIAL_NUMBER);		
		m_lBonusItem.Remove(bonusItem);
	}

	/// <summary>
	/// The first coin computes the path and carries the callback and amount; the other
	/// iAmountToAnim - 1 coins reuse the path with no callback and 0 gold, spaced 0.2s apart, so a
	/// burst of 3 starts at 0, 0.2 and 0.4s.
	/// </summary>
	protected IEnumerator AnimateMoney(GameObject objRef,
		GameObject startObj,
		GameObject destObj,
		BonusItemDelegate callback,
		int iMoneyAmount,
		int iAmountToAnim)
	{
		BonusItem bonus = new GoldBonus(objRef, callback, m_WinMoneySpriteAnim, iMoneyAmount);

		Vector3 vInitPos = new Vector3();
		Vector3 vFinalPos = new Vector3();
		bonus.CalcAnimPath(startObj, destObj, ref vInitPos, ref vFinalPos);

		bonus.SetAnimPath(vInitPos, vFinalPos);
		bonus.Animate();

		m_lBonusItem.Add(bonus);

		for (int i = 1; i < iAmountToAnim; ++i)
		{
			yield return new WaitForSeconds(0.2f);

			BonusItem anim = new GoldBonus(objRef, null, m_WinMoneySpriteAnim, 0);
			anim.SetAnimPath(vInitPos, vFinalPos);
			anim.Animate();

			m_lBonusItem.Add(anim);
		}
	}
}
