/*
 * Picks which of the player's cards to show and which drawn number on it to mark, in response to
 * card-change and number-change callbacks. StartCheckCard runs only one CheckGoToNextCard
 * coroutine at a time, hosted on the game menu. That coroutine looks for an unmarked drawn number
 * on the current card, then on the other enabled cards. It then either clicks the number after a
 * short wait, or switches to its card and plays a two-step scale pulse whose callbacks select the
 * card and click the number. m_bIsUsingCard holds a new check back until a pending mark ends, and
 * a manual card change turns the pulse off for four seconds.
 */
using System.Collections;
using UnityEngine;



public class BingoCardSwitcher : IPlayerCardListener
{
	public	const float ANIM_DURATION = 0.2f;

	protected IBingoBallDrawer	m_pBingoBallDrawer 			= null;
	protected GamePlayMenu m_pGamePlayMenu 					= null;
	protected CardControllerBase m_pCardController  		= null;
	/// <summary>
	/// True while CheckGoToNextCard runs, so StartCheckCard does not start a second one.
	/// </summary>
	protected bool m_bRunningCoroutine						= false;
	/// <summary>
	/// The number view being pulsed; a non-null value means an animation is in progress.
	/// </summary>
	protected PlayerCardNumber m_CurrentNumber 				= null;
		
	protected int m_iCurrentCardIndex;
	/// <summary>
	/// Set after a card change; while it is true, numbers are clicked directly with no card switch
	/// or pulse.
	/// </summary>
	protected bool m_bUnableToAnimate = false;
	protected float m_fCardChangeTime = 0;
	protected bool m_bIsUsingCard 	  = false;
	
	public BingoCardSwitcher(IBingoBallDrawer bingoBallDrawer, GamePlayMenu gamePlayMenu )
	{
		m_pBingoBallDrawer = bingoBallDrawer;
		m_pGamePlayMenu = gamePlayMenu;
	}
	
	public void Init(CardControllerBase cardController)
	{
		m_pCardController = cardController;

		m_bRunningCoroutine = false;
		m_CurrentNumber = null;
	}
	
	public void Deinit()
	{
		m_bRunningCoroutine = false;
	}
	
	#region IPlayerCardListener implementation
	public void OnPlayerCardChanged ()
	{
		// A switch made by CheckGoToNextCard stores the new index first, so it does not match here
		// and does not turn animation off.
		if ( m_pCardController.m_CurrentCardSet != null && m_pCardController.m_CurrentCardSet.m_iIndex != m_iCurrentCardIndex )
		{
			m_iCurrentCardIndex = m_pCardController.m_CurrentCardSet.m_iIndex;
			m_bUnableToAnimate = true;
			StopAnimating();
			m_fCardChangeTime = Time.time;
			Scheduler.Execute( CheckEnableAnimation(4.0f) );
		}
	}

	public void OnPlayerCardNumberChanged (int row, int col, BallData.STATES newState)
	{
		StartCheckCard();
	}
	#endregion
	
	protected IEnumerator CheckEnableAnimation(float fDelay)
	{
		yield return new WaitForSeconds(fDelay);
		float fElapsedTime = Time.time - m_fCardChangeTime;
		// A check started by an earlier change finds less than four seconds since the latest
		// change and does nothing. Only the newest change's check turns animation back on.
		if (fElapsedTime > 4.0f )
		{
			m_bUnableToAnimate = false;
			StartCheckCard();
		}
	}

    public void StartCheckCard()
	{
		if (m_pCardController == null || m_pCardController.m_CurrentCardSet == null)
		{
			return;
		}
		
		if (!m_bRunningCoroutine)
		{
			m_pGamePlayMenu.StartCoroutine( CheckGoToNextCard() );
		}
	}
	
	protected IEnumerator CheckGoToNextCard()
	{
		m_bRunningCoroutine = true;
		// Waits frame by frame until a pending mark finishes.
		while(m_bIsUsingCard)
		{
			yield return null;
		}

		int iNewCardIndex = -1;
		int iCurrentIndex = m_pCardController.m_CurrentCardSet.m_iIndex;

		PlayerCardNumber numberToMark = null;

		numberToMark =  GetMarkableNumber( m_pCardController.m_CurrentCardSet.m_Card );

		if ( numberToMark != null )
		{
			iNewCardIndex = iCurrentIndex;
		}else{
			// Searches the other cards in list order and skips the current card and any disabled
			// card.
			foreach( PlayerCardSet cardSet in m_pCardController.m_vPlayerCard )
			{
				if (cardSet.m_iIndex == iCurrentIndex)
				{
					continue;
				}

				if (!cardSet.m_bEnabled)
				{
					continue;
				}
				
				numberToMark = GetMarkableNumber( cardSet.m_Card );
				if ( numberToMark != null )
				{
					iNewCardIndex = cardSet.m_iIndex;
					break;
				}
			}
		}

		if ( iNewCardIndex != -1 ) 
		{
			// Animation is off: waits 0.9 s, then clicks the number on whichever card holds it,
			// without switching cards.
			if (m_bUnableToAnimate)
			{
				m_bIsUsingCard = true;
				yield return new WaitForSeconds(0.9f);
				// Cleared before the click, so a StartCheckCard call made during the click can
				// start a new check.
				m_bRunningCoroutine = false; 
				SimulateClick(numberToMark);
				m_bIsUsingCard = false;
			}else{
				m_iCurrentCardIndex = iNewCardIndex;
				// If another number is still pulsing, waits one animation step before starting
				// this one.
				if( IsAnimating() )
				{
					m_bIsUsingCard = false;
					yield return new WaitForSeconds(ANIM_DURATION);
				}	
				
				
				// The pulse starts after 0.5 s when SetCurrentCardIndex returns true, otherwise
				// after 0.1 s.
				if (m_pCardController.SetCurrentCardIndex(iNewCardIndex))
				{
					AnimateNumberToMark( numberToMark, 0.5f );
				}else{
					AnimateNumberToMark( numberToMark, 0.1f );
				}
				
				// Stays set until OnAnimEnd or StopAnimating clears it, so later checks wait in
				// the loop above.
				m_bIsUsingCard = true;
			}
		}

		m_bRunningCoroutine = false;
	}

	protected PlayerCardNumber GetMarkableNumber(PlayerCardBase card)
	{
		// Scans row by row and returns the first cell whose value has been drawn and whose state
		// is Normal or Bonus.
		BallData[][] gridData = card.m_BallGroupData.m_vBallData;

		for (int row=0; row < Defs.CARD_DIMENSION; row++)
		{
			for (int col=0; col < Defs.CARD_DIMENSION; col++)
			{
				
				BallData data = gridData[row][col];
				if (m_pBingoBallDrawer.BallHasDrawn(data.iValue))
				{
					if (data.m_State == BallData.STATES.Bonus || data.m_State == BallData.STATES.Normal)
					{
						return card.GetNumberView( row, col );
					}
				}
			}
		}

		return null;
	}
	
	protected void SimulateClick( PlayerCardNumber number )
	{
		number.m_ParentCard.ProcessInput( number );
		BingoGameComponentBase.gamePlayMenu.UpdateBingoButtonState(number.m_ParentCard);
	}

	protected void AnimateNumberToMark(PlayerCardNumber number, float fStartDelay)
	{
		GameObject targetGo = number.gameObject;
		if (!ObjectIsAnimating(number)) // Don't animate when already animate
		{
			m_CurrentNumber = number;

			Vector3 vScale = targetGo.transform.localScale;
			
			// The first step grows the number to 1.25× over ANIM_DURATION; its start callback
			// selects the card and its end callback clicks the number. The second step starts as
			// the first ends and shrinks it back; when it ends, the pulse state is cleared.
			AnimateScale.Do( targetGo, EZAnimation.ANIM_MODE.FromTo,	vScale, vScale * 1.25f, new EZAnimation.Interpolator(EZAnimation.linear), ANIM_DURATION, fStartDelay, new EZAnimation.CompletionDelegate(OnFirstAnimStart), new EZAnimation.CompletionDelegate(OnFirstAnimEnd) );
			AnimateScale.Do( targetGo, EZAnimation.ANIM_MODE.FromTo,	vScale * 1.25f, vScale, new EZAnimation.Interpolator(EZAnimation.linear), ANIM_DURATION, fStartDelay + ANIM_DURATION, null, new EZAnimation.CompletionDelegate(OnAnimEnd) );
		}
	}
	
	protected void OnFirstAnimStart( EZAnimation anim)
	{
		// Selects the card that owns the pulsed number as the first step begins; a null anywhere
		// in this lookup is ignored.
		PlayerCardNumber pNumber = GetCardNumber(anim);
		try 
		{
			pNumber.m_ParentCard.m_Controller.SetCurrentCardIndex( pNumber.m_ParentCard.m_iIndex );
		}catch(System.NullReferenceException){}
	}
	
	protected void OnFirstAnimEnd( EZAnimation anim)
	{
		PlayerCardNumber pNumber = GetCardNumber(anim);
		try 
		{
			SimulateClick(pNumber);
		}catch(System.NullReferenceException){}
	}
	
	protected void OnAnimEnd(EZAnimation anim)
	{
		m_CurrentNumber = null;
		m_bIsUsingCard = false;
	}
	
	protected PlayerCardNumber GetCardNumber(EZAnimation animationObject)
	{
		// The animation subject is the number's GameObject, and the component is looked up on it
		// or its children.
		return ((GameObject)animationObject.GetSubject()).GetComponentInChildren<PlayerCardNumber>();
	}
	
	public bool ObjectIsAnimating(object obj)
	{
		// Reference comparison against the number currently pulsing.
		return m_CurrentNumber != null && (object)m_CurrentNumber == obj;
	}

	public bool IsAnimating()
	{
		return m_CurrentNumber != null;
	}
	
	protected void StopAnimating()
	{
		if ( IsAnimating() )
		{
			// Stops the current number's animations and scales it back to one.
			EZAnimator.instance.Stop(m_CurrentNumber, true);
			Scheduler.ScaleObject( m_CurrentNumber.gameObject, Vector3.one, null);
			m_bIsUsingCard = false;
		}			
	}
}
