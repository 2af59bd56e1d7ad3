/*
 * Passes a preset list of ball numbers to the game menu one at a time on a coroutine. The wait
 * between draws depends on how the local count compares with a server position. SetBallsToDraw
 * must be called before StartDrawing, and SpeedDrawTo changes the position the gap is measured
 * against.
 */
using System.Collections;
using UnityEngine;

public class BingoBallDrawingUpdater : BingoGameComponentBase 
{
	protected	int[]	m_vBallsToDraw;
	protected	int		m_iCurrentBall;
	protected	int		m_iServerCurrentBall;

	public override IEnumerator Init ()
	{
		base.Init();

		m_iCurrentBall = 0;
		m_iServerCurrentBall = 0;
		// Lets draws continue while the application is in the background; Deinit turns this off
		// again.
		Application.runInBackground = true;
		return null;
	}

	public override IEnumerator Deinit()
	{
		Application.runInBackground = false;
		StopAllCoroutines();
		return null;
	}

	public void StartDrawing()
	{
		StartCoroutine(DrawUpdater());
	}

	public void StopDrawing()
	{
		StopAllCoroutines();
	}

	protected IEnumerator DrawUpdater()
	{
		// Stops after Defs.MAX_DRAWN_BALLS entries, so the list needs at least that many.
		while(m_iCurrentBall < Defs.MAX_DRAWN_BALLS)
		{
			int iNumber = m_vBallsToDraw[m_iCurrentBall];
			float fInterval = GetNextInterval();
			

			gamePlayMenu.OnDrawBall( iNumber );
			m_iCurrentBall++;

			yield return new WaitForSeconds(fInterval);
		}
	}

	public void SetBallsToDraw( int[] ballList )
	{
		m_vBallsToDraw = ballList;
	}

	public void SpeedDrawTo( int iIndex )
	{
		m_iServerCurrentBall = iIndex;
	}

	public int GetCurrentBall()
	{
		return m_iCurrentBall;
	}

	protected float GetNextInterval()
	{
		int iDiff = m_iCurrentBall - m_iServerCurrentBall;

		// Ahead of the server: use the normal interval.
		if (iDiff > 0)
		{
			return Defs.NORMAL_DRAW_INTERVAL;
		}else{
			// At the server position the interval is Defs.NORMAL_DRAW_INTERVAL. Each ball behind
			// moves it a fifth of the way toward 2.0 s, and it reaches 2.0 s at five or more
			// behind. For example, 2 behind gives 0.6, so the result is 2.0 + 0.6 × (normal -
			// 2.0).
			float fLerpVal = 1 - Mathf.InverseLerp(0, 5, (iDiff * -1));
			float fInterval = Mathf.Lerp(2.0f, Defs.NORMAL_DRAW_INTERVAL, fLerpVal);
			return fInterval;
		}
	}
}
