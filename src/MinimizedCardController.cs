/*
 * Keeps one player's seat: up to Defs.MAX_CARDS ball groups, an enabled flag for each card, the
 * player data, and a single minimized card that shows whichever card index is current. Init fills
 * or clears the seat, SetCurrentCardIndex switches which ball group is drawn, and MarkCardNumber
 * updates both the stored data and the drawing. Clicking the seat opens the maximized card with
 * this controller as its source.
 */
using UnityEngine;

public class MinimizedCardController : MonoBehaviour, IBingoCardController
{
	public MaximizedCard maximizedCard;
	public MinimizedCardBase m_MinimizedCard;
	protected UIButton m_Button;	

	/// <summary>
	/// Replaced by a new array in Start and again in every Init, so all flags start as false.
	/// </summary>
	public bool[] m_vEnabledCards;

	protected int m_iCurrentIndex;
	public int iCurrentIndex { get { return m_iCurrentIndex; }}
	
	/// <summary>
	/// Filled by reference from outside; a slot may be null when the card data isn't known.
	/// </summary>
	public BallGroupData[] m_vBallGroupData = new BallGroupData[Defs.MAX_CARDS];
	protected BallGroupData m_CurrentBallGroup;

	public GameRoomPlayerData m_PlayerData;
	

	public GameObject m_PlayerImage;	
	public SpriteText m_PlayerName;
	
	public MinimizedCardBase m_CurrentCard { get { return m_MinimizedCard;}}
	protected MinimizedCardBase CurrentCard;


	protected void Awake()
	{
		m_Button = m_MinimizedCard.gameObject.GetComponent<UIButton>();
	}

	protected void Start()
	{
		m_MinimizedCard.CreateViews();
		m_vEnabledCards = new bool[Defs.MAX_CARDS];
	}

	public void OnClick()
	{
		maximizedCard.OpenPanel(this);
	}

	public void Init(GameRoomPlayerData player)
	{
		if (player != null)
		{
			// Init both activates an empty seat that gets a player and deactivates a seat that
			// loses one.
			if (!gameObject.active)
			{
				gameObject.SetActiveRecursively(true);
			}

			CurrentCard = m_MinimizedCard;

			m_PlayerData = player;
			m_iCurrentIndex = 0;
			m_vEnabledCards = new bool[Defs.MAX_CARDS];
			for (int i = 0; i < Defs.MAX_CARDS; i++)
			{
				SetCardEnabled(i, false);
			}
			
			UtilityWWW.LoadImage(m_PlayerImage, player.m_sImage);
			if (player.sName != null)
			{
				// Only the first word of the name fits on the small card; a null name shows the
				// literal text "null".
				m_PlayerName.Text = UtilityScript.GetFirstWord(player.sName);		
			}
			else
			{
				m_PlayerName.Text = "null";
			}
		}
		else
		{
			if (gameObject.active)
			{
				gameObject.SetActiveRecursively(false);
			}
			
			m_PlayerData = null;
		}


		//clear states for an empty slot or another player
		if ((player == null) || (player.iPlayerId != Player.m_data.iPlayerId))
		{
			m_MinimizedCard.ClearStates();
		}
	}

	public bool SetCurrentCardIndex(int iIndex, bool bAnimate, bool bForce)
	{
		// Choosing the index already shown does nothing and returns false unless bForce is set;
		// UpdateAllCards uses bForce to redraw index 0.
		if (!bForce && (iIndex == m_iCurrentIndex))
			return false;

		CurrentCard = m_MinimizedCard;
		m_iCurrentIndex = iIndex;
		m_CurrentBallGroup = m_vBallGroupData[iIndex];

		// The index is stored even when its data is missing, so the card is drawn later only after
		// another index change.
		if (m_CurrentBallGroup != null  && m_CurrentBallGroup.m_vBallData != null)
		{			
			UpdateCurrentView();
		}

		return true;
	}

	public bool SetCurrentCardIndex(int iIndex, bool bAnimate)
	{
		return SetCurrentCardIndex(iIndex, bAnimate, false);
	}

	public bool SetCurrentCardIndex(int iIndex)
	{
		return SetCurrentCardIndex(iIndex, true, false);
	}

	protected void AnimateFadeAll(bool bToShow, float fDuration)
	{
		// The 5 by 5 loops here and in UpdateCurrentView are fixed and don't use
		// Defs.CARD_DIMENSION.
		for (int i = 0; i < 5; ++i)
		{
			for (int j = 0; j < 5; ++j)
			{				
				FadeSprite.Do(m_MinimizedCard.GetNumberView(i, j).m_StatesObject.spriteMesh.sprite, 
							EZAnimation.ANIM_MODE.To,
							new Color(1, 1, 1, bToShow ? 1 : 0),
							EZAnimation.linear,
							fDuration,
							0,
							null,
							null);	
			}
		}		
	}

	protected void UpdateCurrentView()
	{
		if (m_CurrentBallGroup == null || m_PlayerData == null || m_CurrentBallGroup.m_vBallData == null)
			return;

		for (int i = 0; i < 5; i++)
	    {	        
	        for (int j = 0; j < 5; j++)
	        {
	        	m_MinimizedCard.SetBallState(i, j, m_CurrentBallGroup.m_vBallData[i][j].m_State);
	        }
	    }
	}

	/// <summary>
	/// Draws onto the single minimized card whatever iCardNumber is, so callers switch to that
	/// index first, as OpponentsController does.
	/// </summary>
	public void MarkCardNumber(int iCardNumber, int row, int col, BallData.STATES state)
	{
		// Marks that arrive for a card or cell with no data are dropped.
		if (m_vBallGroupData[iCardNumber] != null && m_vBallGroupData[iCardNumber].m_vBallData[row][col] != null)
		{
			m_vBallGroupData[iCardNumber].m_vBallData[row][col].m_State = state;

    		CurrentCard.SetBallState(row, col, state, true);
		}
	}


	#region IBingoCard implementation
    public void OnNumberMarked(PlayerCardBase card, int row, int col, BallData.STATES state, bool bAnimate)
    {
    }

	
	#endregion

	public void SetCardEnabled(int iIndex, bool bEnable)
	{
		m_vEnabledCards[iIndex] = bEnable;
	}


	public bool IsCardEnabled(int iIndex)
	{
		return m_vEnabledCards[iIndex];
	}


	#region IBingoCardController implementation
    public BallGroupData GetBallGroupData(int iIndex)
    {
    	if (iIndex < 0 || iIndex >= Defs.MAX_CARDS)
    		return null;

    	return m_vBallGroupData[iIndex];
  	}
    #endregion

	public void UpdateButtonState()
	{
		GameRoomItemData.ROOM_STATE roomState = GamePlayMenu.GetInstance().GetRoomData().roomState;
		// While a game is playing the overlay is fully transparent and the button works; otherwise
		// a 40% black tint covers it and it is disabled.
		if (roomState == GameRoomItemData.ROOM_STATE.Playing)
		{
			m_Button.SetColor(new Color(0f, 0f, 0f, 0f));
			m_Button.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		}
		else
		{
			m_Button.SetColor(new Color(0f, 0f, 0f, 0.4f));
			m_Button.SetControlState(UIButton.CONTROL_STATE.DISABLED);
		}
	}

	public bool HasActiveCard()
	{
		for (int i=0; i < Defs.MAX_CARDS; i++)
		{
			if (IsCardEnabled(i)) 
				return true;
		}
		return false;
	}

}
