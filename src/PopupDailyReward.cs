/*
 * Shows a money reward, credits it to the player and records the reward time. The amount comes
 * from the shop pack reply: the entry with categoryId 5 whose id matches. 520 selects the
 * first-time title, and any other id the daily one. m_bEnabled blocks a second showing until the
 * popup hides. OpenStore sets a flag, so the power-up store opens from OnHide.
 */
using System.Collections;
using UnityEngine;

/// <summary> Show a Daily Reward. </summary>
public class PopupDailyReward : BingoPopupBase
{
    public SpriteText TitleLabel;
    public SpriteText MoneyLabel;

    bool m_bOpenStoreAfterHide;
    bool m_bEnabled;    

	#region Show Methods
	public void ShowFirstTimeReward()
    {
		// The string overload is passed as the reply callback.
		LordaRioFacade.RequestShopPacks(ShowFirstTimeReward);
    }
	public void ShowDailyReward()
	{
		LordaRioFacade.RequestShopPacks(ShowDailyReward);
	}
    public void ShowReward(int iAmount)
    {
		// 510 is the id that ShowDailyReward also looks up.
		ShowReward(iAmount, 510);	
    }
	public void ShowReward(int iAmount, int iRewardType)
	{
        if (m_bEnabled) return;
        
		OpenPanel();
		
        MoneyLabel.Text = UtilityScript.CurrencyFormat(iAmount);

		// The money is credited when the popup opens, not when it closes.
		Player.m_data.EarnMoney(iAmount);
		Player.m_data.SetLastReward(ServerInfoHandleCallback.m_lLastTime);
		
		if (iRewardType == 520) {
			TitleLabel.Text = Lokaki.GetText("payout_title_firstReward_text");
		}
		else {
			TitleLabel.Text = Lokaki.GetText("payout_title_dailyReward_text");
		}
        m_bEnabled = true;
	}
	#endregion
	
    public void OpenStore()
    {
        BingoUIBase.guiController.CloseCurrentPopup();
        m_bOpenStoreAfterHide = true;
        m_bEnabled = false;
    }

    protected override void OnHide(EZAnimation animation)
    {
        base.OnHide(animation);
        
		if (m_bOpenStoreAfterHide)
        {
            Store.m_Instance.OpenPowerupPanel();
            m_bOpenStoreAfterHide = false;
        }

        m_bEnabled = false;
    }
	
	public void ShowFirstTimeReward(string jsonString) {
		
		int price = GetPrice(jsonString, 520);
		// When no amount is found, GetPrice gives -1 and nothing is shown.
		if (price > 0) ShowReward(price, 520);
	}
	
	public void ShowDailyReward(string jsonString) {
		
		int price = GetPrice(jsonString, 510);
		if (price > 0) ShowReward(price);
	}
	
	/// <summary>
	/// Returns the first match, or -1 for an empty reply, an unreadable reply or no match.
	/// </summary>
	public int GetPrice(string jsonString, int iID) {
		if (jsonString != string.Empty) {
			JsonObjectHelper json = new JsonObjectHelper(jsonString);
		
			if (json.IsInitialized()) {
				ArrayList data = json.ToArray("data");
				for (int i=0; i<data.Count; i++) {
					JsonObjectHelper item = new JsonObjectHelper(data[i]);
				
					int category = item.GetInt("categoryId");
				
					if (category == 5 && iID == item.GetInt("id")) {
						int price = item.GetInt("priceValue");
						return price;
					}
				}
			}
		}
		return -1;
	}
}
