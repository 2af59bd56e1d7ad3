using System;
using UnityEngine;

/// <summary> Popup shows info about confirming buyin. </summary>
public class PopupConfirmBuyIn : BingoPopupBase
{
    /// <summary>
    /// The current popup instance.
    /// </summary>
    protected static PopupConfirmBuyIn m_Instance = null;
		
	public GameRoom gameRoom;
	
    /// <summary>
    /// Write-only properties that format straight into their labels. The parameters of
    /// OpenConfirmBuyIn shadow these names, so the assignments there need "this.".
    /// </summary>
    public int iCurrentPot
    {
        set
        {
            CurrentPotValueLabel.Text = UtilityScript.CurrencyFormat(value);
        }
    }

    public int iCurrentMoney
    {
        set
        {
            CurrentMoneyValueLabel.Text = UtilityScript.CurrencyFormat(value);
        }
    }

    public int iCost
    {
        set
        {
            // m_sCostText comes from InitLabels, which must run before this setter. "<money>" is
            // replaced with the formatted cost.
            CostValueLabel.Text = m_sCostText.Replace("<money>", UtilityScript.CurrencyFormat(value));
        }
    }

    [SerializeField]
    private SpriteText CurrentPotValueLabel;

    [SerializeField]
    private SpriteText CurrentMoneyValueLabel;

    [SerializeField]
    private SpriteText CostValueLabel;

    string m_sCostText;
	
	bool m_bOpenWaitingRoom;

    #region MonoBehaviour
    protected override void Start()
    {
        base.Start();
        InitSingleton();
    }
	
    /// <summary>
	/// Called when panel is enabled.
	/// </summary>
	protected void OnEnable()
	{
		// Reset on every enable so an earlier confirm does not enter the room again.
		m_bOpenWaitingRoom = false;
	}
    #endregion

    /// <summary>
    /// Init the panel labels. <see cref="Lokaki"/>
    /// </summary>
    public override void InitLabels()
    {
        base.InitLabels();

        m_sCostText = Lokaki.GetText("buyin_request_message");
    }

    protected override void OnHide(EZAnimation anim)
    {
        base.OnHide(anim);
		
        // The room is entered only after the hide finishes, and only if the popup closed through
        // OnConfirmClick.
        if (m_bOpenWaitingRoom)
            gameRoom.EnterClickedRoom();
			
    }

    /// <summary> Close the popup and start the game. </summary>
    public void OnConfirmClick()
    {
        m_bOpenWaitingRoom = true;//Open the room after the popup has hide.
        BingoUIBase.guiController.CloseCurrentPopup();
    }

    /// <summary> Open the popup. </summary>
    public void OpenConfirmBuyIn(int iCurrentPot, int iCurrentMoney, int iCost)
    {
        this.iCurrentPot = iCurrentPot;
        this.iCurrentMoney = iCurrentMoney;
        this.iCost = iCost;

        OpenPanel();
    }

    /// <summary>
    /// Init the panel instance.
    /// </summary>
    public void InitSingleton()
    {
        // The first instance to start is kept and later ones never replace it. GetInsance returns
        // null until one Start has run.
        if (m_Instance == null)
        {
            m_Instance = this;
        }
    }
    /// <summary>
    /// Get singleton instance for Unity.
    /// </summary>
    public static PopupConfirmBuyIn GetInsance()
    {
        return m_Instance;
    }

}
