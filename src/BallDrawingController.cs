/*
 * Records which bingo numbers have been drawn and shows the latest draws as a row of up to three
 * pooled ball views, with the newest at the left. DrawBall sets a flag indexed by the number minus
 * one. When it animates, it spawns a new view, shifts each shown ball one slot to the right and
 * drops the new ball into slot zero. A ball pushed past the last slot fades out and goes back to
 * the pool. ResetBalls clears the slot array that Start allocates, so Start must have run before
 * Init calls ResetBalls.
 */
using System.Collections;
using UnityEngine;

public class BallDrawingController : BingoGameComponentBase, IBingoBallDrawer
{
	/// <summary>
	/// Number of visible ball slots; fXPosition needs one x position for each slot.
	/// </summary>
	private	static int MAX_BALL_AMOUNT = 3;
	private static float[] fXPosition = new float[]{ -1.15f, 0, 1.15f};

	public	BingoBall	bingoBall					= null;
	public	SpawnPool	m_BallViewsPool						= null;
	public	AudioSource	m_DrawBallSound				= null;

	/// <summary>
	/// Slot array: index 0 holds the newest ball and null marks an empty slot.
	/// </summary>
	private		BingoBall[]	m_vActiveBalls			= null;
	/// <summary>
	/// Indexed by ball number minus one, so ball 1 is at index 0.
	/// </summary>
	protected	bool[]		m_vDrawnBalls			= null;
	protected	int			m_iDrawnBallCount		= 0;

	protected void Start()
	{
		m_vActiveBalls = new BingoBall[MAX_BALL_AMOUNT];
				
	}

	public override IEnumerator Init()
	{
		base.Init();

		ResetBalls();
		return null;
	}

	public override IEnumerator Deinit()
	{
		m_BallViewsPool.DespawnAll();

		return base.Deinit();
	}

	public void ResetBalls()
	{
		// Hides the sample ball; new views still copy its parent and scale.
		bingoBall.gameObject.SetActiveRecursively(false);
		m_iDrawnBallCount = 0;
		m_vDrawnBalls = new bool[Defs.MAX_DRAWN_BALLS];
		for (int i=0; i<Defs.MAX_DRAWN_BALLS; i++)
		{
			m_vDrawnBalls[i] = false;
		}

		for (int k=0; k<MAX_BALL_AMOUNT; k++)
		{
			m_vActiveBalls[k] = null;
		}
	}

	#region IBingoBallDrawer implementation
	public void DrawBall (int iBallNumber, bool bAnimate)
	{
		// Ball numbers start at 1, so 0 or anything above Defs.MAX_DRAWN_BALLS falls outside the
		// array.
		m_vDrawnBalls[iBallNumber -1] = true;
		if (bAnimate)
		{
			AnimateDrawBall( iBallNumber );
			ClbSound.Play(m_DrawBallSound, SOUND_GROUP.SFX);
		}
	}

	public void DrawBall (int iBallNumber)
	{
		DrawBall(iBallNumber, true);
	}
	#endregion

	protected void AnimateDrawBall(int iBallNumber)
	{
		int iCol = BingoGameUtility.GetNumberCol(iBallNumber);

		BingoBall pNewBall = m_BallViewsPool.Spawn<BingoBall>();
		pNewBall.SetColor(iCol);
		pNewBall.iNumber = iBallNumber;
	
		pNewBall.transform.parent = bingoBall.transform.parent;
		pNewBall.transform.localScale = bingoBall.transform.localScale;
		
		
		// Goes from the last slot down, so each ball is read before the slot below it overwrites
		// its entry. With three balls shown, slot 2 goes to 3 and fades, then slot 1 goes to 2,
		// then slot 0 goes to 1.
		for (int i= MAX_BALL_AMOUNT-1; i >= 0; i--)
		{
			if (m_vActiveBalls[i] != null)
			{
				AnimateBallTo( m_vActiveBalls[i], (i+1) );
			}
		}
		
		// Slot 0 is written last, so the new ball replaces the one just moved to slot 1.
		AnimateBallTo( pNewBall, 0 );
	}

	private void AnimateBallTo(BingoBall b, int iPos)
	{
		// Slot 0: the ball drops from y 1.5 to 0 with a bounce and gets a white sprite and a black
		// label.
		if (iPos <= 0)
		{
			m_vActiveBalls[iPos] = b;
			b.button.spriteMesh.sprite.SetColor(Color.white);
			b.m_LabelNumber.SetColor(Color.black);
			AnimatePosition.Do( b.gameObject, EZAnimation.ANIM_MODE.FromTo,	new Vector3(fXPosition[iPos], 1.5f), new Vector3(fXPosition[iPos], 0), new EZAnimation.Interpolator(EZAnimation.bounceOut), 1.5f, 0 );
		}else if (iPos == MAX_BALL_AMOUNT) {
			float fFadeDuration = 0.3f;
			Vector3 vPos = b.transform.localPosition;
			vPos.z = 0.1f;
			b.transform.localPosition = vPos;
			FadeSprite.Do( b.button.spriteMesh.sprite, EZAnimation.ANIM_MODE.FromTo, Color.white, new Color(1,1,1,0), new EZAnimation.Interpolator(EZAnimation.linear), fFadeDuration, 0 );

			UtilityScript.FadeTextTo( b.m_LabelNumber, 1.0f, 0.0f, fFadeDuration, 0.0f );
			m_BallViewsPool.Despawn( b.gameObject, fFadeDuration + 0.5f );
		}else{
			// Middle slots store the ball and slide it from its current position to the slot's x.
			m_vActiveBalls[iPos] = b;
			AnimatePosition.Do( b.gameObject, EZAnimation.ANIM_MODE.To,	new Vector3(fXPosition[iPos], 0), new EZAnimation.Interpolator(EZAnimation.cubicOut), 1.0f, 0 );
		}
	}

	#region IBingoBallDrawer implementation
	public bool BallHasDrawn (int iNumber)
	{
		// Uses the same one-based index as DrawBall.
		return m_vDrawnBalls[iNumber-1];
	}
	#endregion

	/// <summary>
	/// Returns every spawned view to the pool but leaves the drawn flags and the slot array as they
	/// are.
	/// </summary>
	public void DeactiveSamples()
	{
		bingoBall.gameObject.SetActiveRecursively(false);
		m_BallViewsPool.DespawnAll();
	}


}
