/*
 * Menu panel that shows the players in a room and counts down before opening the game panel. Start
 * creates one player view per seat in a row. OnWake marks the room as counting down and fills the
 * views. Once the panel is enabled, a coroutine shows each remaining second sliding in from the
 * right and out to the left, then passes the room data to the game menu.
 */
using System.Collections;
using UnityEngine;

public class CountDown : BingoRoomMenuBase
{
	private const float m_fSpacing = 1.5f;
	private const float m_fLimitPosX = 3.5f;
	private const float m_fAnimTime = 0.5f;
	private const float m_fDelayTime = 1.0f;

	[SerializeField] private SpriteText	CounterObject			= null;

	public	BingoPlayerBase	PlayerViewSample			= null;
	public	Transform		PlayerViewParent			= null;

	public GamePlayMenu gamePlayMenu;

	/// <summary>
	/// One view per seat, filled by Start and read by UpdateInfo.
	/// </summary>
	private BingoPlayerBase[]	m_vPlayerViews				= new BingoPlayerBase[Defs.MAX_PLAYER];


	protected override void Start ()
	{
		base.Start();

		// x = (i - half + 1) × 1.5 - 0.75. With four seats, half is 2 and the views sit at -2.25,
		// -0.75, 0.75 and 2.25.
		int iHalfSize = Defs.MAX_PLAYER / 2;
		for (int i=0; i<Defs.MAX_PLAYER; i++)
		{
			BingoPlayerBase pPlayerView = (BingoPlayerBase)Instantiate(PlayerViewSample);
			
			m_vPlayerViews[i] = pPlayerView;
			Vector3 vPos = new Vector3((i-iHalfSize+1)*m_fSpacing-0.75f, 1.17f, 0);
			pPlayerView.gameObject.transform.parent = PlayerViewParent;
			pPlayerView.gameObject.transform.localPosition = vPos;
		}

	}

	protected override void OnWake () 
	{
		base.OnWake();
		// Room state and player views are updated only when room data has been set.
		if ( m_RoomData != null ) 
		{
			m_RoomData.roomState = GameRoomItemData.ROOM_STATE.CountingDown;
			UpdateInfo();
		}
	}

	protected override void AfterEnable(UIPanelBase panel, EZTransition trans)
	{
		base.AfterEnable(panel, trans);
		StartCoroutine( StartCountDown( Defs.COUNT_DOWN_TIME ) );
	}

	protected void UpdateInfo()
	{
		for (int i=0; i<Defs.MAX_PLAYER; i++)
		{
			BingoPlayerBase pPlayerView = m_vPlayerViews[i];
			// vPlayers needs at least Defs.MAX_PLAYER entries; an empty seat hides its view.
			if (pPlayerView != null && m_RoomData.vPlayers[i] != null)
			{
				pPlayerView.gameObject.SetActiveRecursively(true);
				pPlayerView.SetPlayerData( m_RoomData.vPlayers[i] );
						
			}else{
				pPlayerView.gameObject.SetActiveRecursively(false);
			}
		}
	}
	
	/// <summary>
	/// Each second takes 1.5 s (shown for 1.0 s, then a 0.5 s exit), so a count of 5 opens the
	/// panel after 7.5 s.
	/// </summary>
	protected IEnumerator StartCountDown(int iSeconds)
	{
		int i = iSeconds;
		while( i > 0 )
		{
			AnimateAppear();
			CounterObject.Text = i.ToString();
			yield return new WaitForSeconds( m_fDelayTime );
	
			AnimateLeave();			
			yield return new WaitForSeconds( m_fAnimTime );
	
			i--;
		}

		OpenIngame();
	}

	public void AnimateAppear()
	{
		AnimatePosition.Do( CounterObject.gameObject, EZAnimation.ANIM_MODE.FromTo,	new Vector3( m_fLimitPosX, 0, 0), Vector3.zero, new EZAnimation.Interpolator(EZAnimation.backOut), m_fAnimTime, 0 );
		// Fades in over 0.1 s while sliding in from x 3.5.
		UtilityScript.FadeTextTo( CounterObject, 0.0f, 1.0f, 0.1f, 0 );
	}

	public void AnimateLeave()
	{
		AnimatePosition.Do( CounterObject.gameObject, EZAnimation.ANIM_MODE.FromTo,	Vector3.zero, new Vector3(-m_fLimitPosX, 0, 0), new EZAnimation.Interpolator(EZAnimation.backIn), m_fAnimTime, 0 );
		// The fade starts 0.4 s into the 0.5 s exit, so the text is gone just as the slide ends.
		UtilityScript.FadeTextTo( CounterObject, 1.0f, 0.0f, 0.1f, 0.4f );
	}

	public void OpenIngame()
	{
		
		gamePlayMenu.OpenPanel(m_RoomData);
	}
}
