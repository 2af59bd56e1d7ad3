/*
 * Runs the pre-game screen where the player buys up to five cards while a countdown runs. Init
 * reads the card price from the room data, fills the price labels and calls PrepareCountDown,
 * which sets the waiting layout with the buy buttons hidden. StartCountdown starts a
 * once-per-second coroutine that ends in gamePlayMenu.OnCountDownComplete, shows the buy buttons,
 * and buys one card when none is enabled. A buy request is capped by GetNeededCardAmount,
 * confirmed in a popup and carried out by BuyCard, which enables the cards, updates the pot and
 * money, and refreshes the panel.
 */
using System;
using System.Collections;
using UnityEngine;

public class PrepareGame : BingoGameComponentBase
{
    #region exposed fields
    public UIContainer m_ContainerBuySingle;  
    public UIContainer m_ContainerBuyAll;
    public GameObject m_CountDownContent;
    #endregion

    [SerializeField] protected GameObject[] m_vBuyCardsObjects;
    public Vector3 m_vCountDownInitialPosition;
    public Vector3 m_vDescriptionInitialPos;
    [SerializeField] protected DynamicSizeSpriteText m_LabelDescription;
    [SerializeField] protected SpriteText m_LabelCounterObject;
    [SerializeField] protected SpriteText m_LabelCostSingleCard;
    [SerializeField] protected SpriteText m_LabelCostAllCard;

    protected int m_iCardPrice;
    protected int m_iAmountToBuy;
    private int m_iRemainingTime;

    public void Log(string str)
    {
        Defs.Log("[PrepareGame]" + str);
    }

    public int GetRemainingTime()
    {
        return m_iRemainingTime;
    }

    public void SetRemainingTime(int iVal)
    {
        m_iRemainingTime = iVal;
    }

    #region Unity Messages

    protected void Awake()
    {
        // Initial positions are captured here, before PrepareCountDown or the animations move
        // these objects, and are used later to put them back.
        m_vCountDownInitialPosition = m_CountDownContent.transform.localPosition;
        m_vDescriptionInitialPos = m_LabelDescription.transform.localPosition;
    }    

    #endregion

    #region Public Methods

    public override IEnumerator Init()
    {
        base.Init();

        m_iCardPrice = gamePlayMenu.GetRoomData().iBuyinAmount;
        m_LabelCostSingleCard.Text = UtilityScript.CurrencyFormat(m_iCardPrice);

        // The all-cards label starts at the price of five cards; UpdatePanel later replaces it
        // with the price of the cards still missing.
        m_LabelCostAllCard.Text = UtilityScript.CurrencyFormat(GetCardsPrice(5));

        UpdateContainers();

        PrepareCountDown();

        return null;
    }

    public override IEnumerator Deinit()
    {
        m_iCardPrice = 0;
        return base.Deinit();
    }

    protected void UpdateContainers()
    {
        m_ContainerBuySingle.UpdatePosition();
        m_ContainerBuyAll.UpdatePosition();
    }

    public void Show()
    {
        gameObject.SetActiveRecursively(true);
        SetBuyButtonsVisible(false, false);

        // Hide(true) leaves the object scaled almost to zero, so the scale is reset before it is
        // shown again.
        transform.localScale = Vector3.one;

        m_LabelCounterObject.Text = string.Empty;
    }

    public void Hide(bool bAnimate)
    {
        if (bAnimate)
        {
            // The object shrinks over 0.5 seconds and OnHide then deactivates it through the
            // non-animated branch.
            AnimateScale.Do(gameObject, EZAnimation.ANIM_MODE.To, Defs.Vector3AlmostZero, new EZAnimation.Interpolator(EZAnimation.backIn), 0.5f, 0f, null, OnHide);
        }
        else
        {
            gameObject.SetActiveRecursively(false);
        }
    }

    public void Hide()
    {
        Hide(false);
    }

    protected void OnHide(EZAnimation anim)
    {
        Hide(false);
    }

    public void PrepareCountDown()
    {
        m_LabelDescription.SetShrinkEnabled(false, false);
        m_LabelDescription.Text = Lokaki.GetText(163);
        m_LabelCounterObject.Text = string.Empty;

        SetBuyButtonsVisible(false, false);

        // The description is lowered to y = -1.25 while waiting; SetBuyButtonsVisible(true, ...)
        // moves it back to the position saved in Awake.
        Vector3 vTemp = m_vDescriptionInitialPos;
        vTemp.y = -1.25f;

        m_LabelDescription.transform.localPosition = vTemp;

        m_CountDownContent.transform.localPosition = m_vCountDownInitialPosition;
    }

    public void StartCountdown(int iRemainingTime)
    {
        m_LabelDescription.SetShrinkEnabled(true, false);
        m_LabelDescription.Text = Lokaki.GetText(54);

        // Stopping every coroutine first keeps a second call from running two countdowns at once.
        StopAllCoroutines();
        StartCoroutine(CountdownUpdater(iRemainingTime));

        SetBuyButtonsVisible(true, true);
        UpdatePanel(gamePlayMenu.playerCardController.GetEnabledCardAmount());

        gamePlayMenu.m_pGameFlow.OnCountDownStart();

        // if did not start with at least one card adds one at random
        if (gamePlayMenu.playerCardController.GetEnabledCardAmount() <= 0)
        {
            // BuyCard(1) is called directly, without the popup or the five-card cap; if the player
            // cannot pay, it returns false and no card is enabled.
            gamePlayMenu.MultiplayerScript.ResetUserCard(Player.m_data.iPlayerId);
            BuyCard(1);
        }

        Player.m_data.ResetPendingMoney();
    }

    protected IEnumerator CountdownUpdater(int iRemainingTime)
    {
        m_iRemainingTime = iRemainingTime;

        // With iRemainingTime 10 the label shows 10 down to 00, eleven values one second apart, so
        // OnCountDownComplete runs about eleven seconds later; a negative start skips the loop and
        // completes at once. The "{0:00}" format pads single digits, so 7 shows as 07.
        while (m_iRemainingTime >= 0)
        {
            m_LabelCounterObject.Text = string.Format("{0:00}", m_iRemainingTime);

            // Only when the player's Token is set, and only on seconds that are multiples of
            // Defs.TIME_TO_UPDATE_COWNTDOWN, is the remaining time sent to the other players.
            if (Player.m_data.Token && (m_iRemainingTime % Defs.TIME_TO_UPDATE_COWNTDOWN) == 0)
                gamePlayMenu.MultiplayerScript.SendTimeRemainingMessage(GameMultiplayerScript.COUNTDOWN_CHECK_EVERYBODY);

            --m_iRemainingTime;
            yield return new WaitForSeconds(1.0f);
        }

        gamePlayMenu.OnCountDownComplete();
    }

    public void OnClickBuySingleCard()
    {        
        RequestBuyCard(1);
    }

    public void OnClickBuyAllCard()
    {
        RequestBuyCard(5);
    }

    protected void RequestBuyCard(int iAmount)
    {
        // Example: with three cards enabled, a request for five becomes 5 - 3 = 2; with five
        // enabled it becomes 0 and the request ends here.
        iAmount = GetNeededCardAmount(iAmount);
        if (iAmount <= 0)
            return;

        int iPrice = GetCardsPrice(iAmount);

        if (Player.HasMoney(iPrice))
        {
            // The amount is kept in a field because the popup's confirm callback,
            // OnConfirmBuyCard, takes no arguments.
            m_iAmountToBuy = iAmount;

            string str_cardAmount = iAmount.ToString();
            string str_price = UtilityScript.CurrencyFormat(iPrice);
            // The localized text's <Price> and <CardAmount> placeholders are filled in, and the
            // formatted price is then highlighted in the popup.
            string str_message = Lokaki.GetText(157).Replace("<Price>", str_price).Replace("<CardAmount>", str_cardAmount);

            PopupInputDialog.HighlightOccurrences(PopupInputDialog.ShowYesCancel(Lokaki.GetText(178), str_message, OnConfirmBuyCard), Defs.POPUP_HIGHLIGHT_COLOR, str_price);
        }
        else
        {
            PopupInputDialog.ShowConfirm(Lokaki.GetText(174), Lokaki.GetText(44));
        }
    }

    protected int GetNeededCardAmount(int iAmount)
    {
        int iCurrentAmount = gamePlayMenu.playerCardController.GetEnabledCardAmount();

        if (iCurrentAmount + iAmount > 5)
            iAmount = 5 - iCurrentAmount;

        return iAmount;
    }

    public void ReturnCashToPot(int iAmout)
    {
        gamePlayMenu.MultiplayerScript.OnHousePotChange(iAmout);
    }

    public bool BuyCard(int iAmount)
    {
        PlayerCardController playerCardController = gamePlayMenu.playerCardController;
        // New cards take the indexes right after those already enabled: with two enabled, buying
        // three enables indexes 2, 3 and 4, on the player card controller and on the first
        // opponent view.
        int iInitialCardAmount = playerCardController.GetEnabledCardAmount();

        int iPrice = GetCardsPrice(iAmount);
        // On insufficient money nothing changes and false is returned.
        if (!Player.HasMoney(iPrice))
        {
            return false;
        }

        for (int i = 0; i < iAmount; i++)
        {
            int index = iInitialCardAmount + i;
            Log("buying card index: " + index);
            playerCardController.SetCardEnabled(index, true);

            gamePlayMenu.opponentsController.m_vOpponents[0].SetCardEnabled(index, true);
        }

        int iCurrentPot = iPrice + gamePlayMenu.GetRoomData().GetCurrentPot();

        // The room's pot and the house-pot display are set locally only when the player holds the
        // Token, while OnHousePotChange below is called with the price either way.
        if (Player.m_data.Token)
        {
            gamePlayMenu.GetRoomData().SetCurrentPot(iCurrentPot);
            gamePlayMenu.moneyController.SetHousePotInfo(iCurrentPot);
        }

        Player.m_data.SpendMoney(iPrice);

        UpdatePanel(iInitialCardAmount + iAmount);

        gamePlayMenu.MultiplayerScript.OnHousePotChange(iPrice);

        return true;
    }

    protected void OnConfirmBuyCard()
    {
        BuyCard(m_iAmountToBuy);
        // -1 marks that no confirmed purchase is pending.
        m_iAmountToBuy = -1;
    }

    protected int GetCardsPrice(int iCardAmount)
    {
        // Example: with a buy-in of 100, three cards cost 300.
        return iCardAmount * m_iCardPrice;
    }

    public void UpdatePanel(int iCardAmount)
    {
        // At five or more cards the buy buttons are hidden with animation; below that the
        // all-cards label shows the cost of the missing cards, e.g. with 2 cards at 100 each it
        // shows 300.
        if (iCardAmount >= 5)
        {
            SetBuyButtonsVisible(false);
        }
        else
        {
            m_LabelCostAllCard.Text = UtilityScript.CurrencyFormat(GetCardsPrice(5 - iCardAmount));
            UpdateContainers();
        }
    }

    #endregion

    #region Low Level Methods
    protected void SetBuyButtonsVisible(bool bVisible, bool bAnimate)
    {
        if (bVisible)
        {            
            if (bAnimate)
            {
                // Animated show: the description slides back to its saved position and the counter
                // fades in after a 0.25-second delay.
                AnimatePosition.Do(m_LabelDescription.gameObject, EZAnimation.ANIM_MODE.To, m_vDescriptionInitialPos, 
                    new EZAnimation.Interpolator(EZAnimation.quarticOut), 0.5f, 0.0f);
                m_CountDownContent.transform.localPosition = m_vCountDownInitialPosition;

                m_LabelCounterObject.SetColor(new Color(1f, 1f, 1f, 0f));
                UtilityScript.FadeTextTo(m_LabelCounterObject, 0, 1, 0.5f, 0.25f);

                for (int i = 0; i < m_vBuyCardsObjects.Length; ++i)
                {
                    GameObject currentObject = m_vBuyCardsObjects[i];

                    // Inactive buttons are activated and then set almost to zero scale so they
                    // grow from nothing.
                    if (!currentObject.active)
                    {
                        currentObject.transform.localScale = Vector3.one * 0.1f;
                        currentObject.SetActiveRecursively(true);
                        currentObject.transform.localScale = Defs.Vector3AlmostZero;
                    }

                    // Each button starts 0.25 seconds after the previous one, giving delays of
                    // 0.25, 0.5, 0.75 and so on.
                    AnimateScale.Do(currentObject, EZAnimation.ANIM_MODE.To, Vector3.one, new EZAnimation.Interpolator(EZAnimation.backOut), 
                        0.5f, 0.25f + (i * 0.25f));
                }
            }
            else
            {
                foreach (GameObject gameobject in m_vBuyCardsObjects)
                {
                    gameobject.SetActiveRecursively(true);
                    gameobject.transform.localScale = Vector3.one;
                }

                m_CountDownContent.transform.localPosition = m_vCountDownInitialPosition;
                m_LabelDescription.transform.localPosition = m_vDescriptionInitialPos;
            }
        }
        else
        {
            if (bAnimate)
            {
                for (int i = 0; i < m_vBuyCardsObjects.Length; ++i)
                {
                    // A running scale animation, such as a show still in progress, is stopped so
                    // it cannot fight the shrink.
                    EZAnimator.instance.Stop(m_vBuyCardsObjects[i], EZAnimation.ANIM_TYPE.Scale, false);
                    AnimateScale.Do(m_vBuyCardsObjects[i], EZAnimation.ANIM_MODE.To, Defs.Vector3AlmostZero, new EZAnimation.Interpolator(EZAnimation.backIn), 0.5f, i * 0.25f);
                    // Each button is deactivated after one second, once its shrink has had time to
                    // play.
                    Scheduler.ActiveObjectRecursively(m_vBuyCardsObjects[i], false, 1f);
                }

                // The countdown moves to the local origin after 0.125 seconds per button, e.g. 0.5
                // seconds for four buttons.
                AnimatePosition.Do(m_CountDownContent, EZAnimation.ANIM_MODE.To, Vector3.zero, 
                    new EZAnimation.Interpolator(EZAnimation.cubicInOut), 1f, m_vBuyCardsObjects.Length * 0.5f * 0.25f);
            }
            else
            {
                for (int i = 0; i < m_vBuyCardsObjects.Length; ++i)
                    m_vBuyCardsObjects[i].SetActiveRecursively(false);
            }
        }
    }

    /// <summary>
    /// The single-argument overload always animates.
    /// </summary>
    protected void SetBuyButtonsVisible(bool bVisible)
    {
        SetBuyButtonsVisible(bVisible, true);
    }
    #endregion
}
