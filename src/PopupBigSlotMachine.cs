/*
 * Charges the player a price to spin a small slot machine, and drives the lights, spin sound and
 * input lock around each spin. Start asks the shop for its packs; the SetSlotPrice callback picks
 * the price, and UpdateSlotPrice writes it into the label. OnShow and OnHide add and remove the
 * money listener as a pair. StartPlay locks input and spends the price. SmallSlotMachine then
 * calls back OnFinish, and after a win also OnFinishWonAnimation, which unlock input again.
 */
using System.Collections;
using UnityEngine;

public class PopupBigSlotMachine : BingoPopupBase
{
	public SlotMachine_LightAnim pAnimatedLight;
	public SmallSlotMachine SmallSlotMachine;
	public int iSlotPriceValue = 1;
	public SpriteText pSlotPrice;
	
    public FormatedSpriteText pPlayerMoney;
    public UIContainer m_MoneyContainer;
	public AudioSource m_SpinningSound;
    bool bEnabled = false;
	
	protected override void Start() {
		base.Start();
		
		// The reply arrives later through SetSlotPrice, which does not refresh the label, so the
		// fetched price appears on the next OnShow.
		LordaRioFacade.RequestShopPacks(SetSlotPrice);
		
		UpdateSlotPrice();
        pPlayerMoney.StringFormat = UtilityScript.GetCurrencyFormat();
	}
	
	public void SetSlotPrice(string jsonString) {
		// An empty reply keeps the previous price, which is the inspector default 1 at first.
		if (jsonString == string.Empty) return;
		
		JsonObjectHelper json = new JsonObjectHelper(jsonString);
		
		if (json.IsInitialized()) {
			ArrayList data = json.ToArray("data");

			for (int i=0; i<data.Count; i++) {
				JsonObjectHelper item = new JsonObjectHelper(data[i]);
			
				int category = item.GetInt("categoryId");
			
				// If several entries have category 4, the last one in the array sets the price.
				if (category == 4) {
					iSlotPriceValue = item.GetInt("priceValue");
				}
			}
		}
	}
	
	protected void OnEnable()
	{
        SmallSlotMachine.Initialize();
		pAnimatedLight.SetAnimationType(AnimationType_e.ANIM_SWITCH);
		SmallSlotMachine.SetOnFinishDelegate(OnFinish);
        SmallSlotMachine.SetOnFinishWonAnimationDelegate(OnFinishWonAnimation);
	}
	
	protected override void OnShow(EZAnimation anim) {
		base.OnShow(anim);
        // Paired with RemoveMoneyDelegate in OnHide, so each show adds one listener.
        Player.m_data.AddMoneyDelegate(OnMoneyUpdate);
		UpdatePlayerInfo();
		UpdateSlotPrice();
		m_MoneyContainer.UpdatePosition();
	}

    protected override void OnHide(EZAnimation anim) {
		base.OnHide(anim);
        Player.m_data.RemoveMoneyDelegate(OnMoneyUpdate);
		RoomHandleCallback roomHandle = GameObject.Find("Connector").GetComponentInChildren<RoomHandleCallback>();
		if (roomHandle != null) {
			roomHandle.CancelRoomUpdate();
		}
	}

    public void OnMoneyUpdate(int iCurrentMoney, int iOldMoney)
    {
        // The listener stays only while the text animates, and OnAnimEnd removes it, so the
        // container moves with every shown number.
        pPlayerMoney.AddValueChangedDelegate(OnMoneyTextChanged);
        AnimateText.Do(pPlayerMoney, EZAnimation.ANIM_MODE.To, iCurrentMoney, EZAnimation.cubicOut, 0.5F, 0.0F,
                       null, OnAnimEnd);
        // When UpdatePlayerInfo passes the same value twice, the difference is 0.
        int iMoneyDiff = iCurrentMoney - iOldMoney;
        BingoGameUtility.AnimateMoneyChange(pPlayerMoney, iMoneyDiff);
    }

    private void UpdatePlayerInfo()
    {
        OnMoneyUpdate(Player.m_data.iMoney, Player.m_data.iMoney);
    }
	
	private void UpdateSlotPrice() {
		pSlotPrice.Text = Lokaki.GetText("payout_ask_slot_text").Replace("<price>", UtilityScript.CurrencyFormat(iSlotPriceValue));
	}
	
	public void OnMoneyTextChanged(SpriteText obj)
	{
		m_MoneyContainer.UpdatePosition();
	}

    public void OnAnimEnd(EZAnimation anim)
    {
        pPlayerMoney.RemoveValueChangedDelegate(OnMoneyTextChanged);
    }
	
	private bool HasEnoughMoney() {
		// Equal is enough, so money 1 against price 1 may still spin.
		return Player.m_data.iMoney >= iSlotPriceValue;
	}
	
    public void StartPlay()
    {
		// Blocks a second spin until OnFinish clears the flag.
		if (bEnabled) return;
        if (!HasEnoughMoney())
        {
			// The dialog has no callback, and input is left enabled.
			PopupInputDialog.ShowConfirm(Lokaki.GetText("save_your_money_text"), Lokaki.GetText("buy_more_text"), Lokaki.GetText("buyin_accept_btn"));
            return;
        }
        BingoUIBase.guiController.DisableInput();
        bEnabled = true;
        SmallSlotMachine.StartPlay();

		pAnimatedLight.StartLights();
		pAnimatedLight.SetAnimationType(AnimationType_e.ANIM_SEQUENCIAL);
		
        Player.m_data.SpendMoney(iSlotPriceValue);
        if (ClbSound.MayPlaySoundGroup(SOUND_GROUP.eFx)) {
            ClbSound.Play(m_SpinningSound);
            // Starts silent and then fades to the effects group volume over 0.25 seconds.
            m_SpinningSound.volume = 0;
            FadeAudio.Do(m_SpinningSound, EZAnimation.ANIM_MODE.To, ClbSound.GetSoundGroup(SOUND_GROUP.eFx).m_fVolume, EZAnimation.linear, 0.25f, 0f, null, null);
        }
    }

    public void OnFinish()
    {
		bEnabled = false;
        // After a win, input stays locked until OnFinishWonAnimation.
        if (SmallSlotMachine.WonSomething())
        {
			pAnimatedLight.SetAnimationType(AnimationType_e.ANIM_SWITCH_CROSS);
        }
        else
        {
			pAnimatedLight.SetAnimationType(AnimationType_e.ANIM_SWITCH);
            BingoUIBase.guiController.EnableInput();
        }
    }

    public void OnFinishWonAnimation()
    {
        BingoUIBase.guiController.EnableInput();
		pAnimatedLight.SetAnimationType(AnimationType_e.ANIM_SWITCH);
    }
}
