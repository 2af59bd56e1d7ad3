/*
 * Drives automated runs through the bingo client. Hook methods, whose calls are compiled out
 * unless GENERALTEST_ENABLED is defined, start coroutines when their public flag is set. These
 * wait two seconds, find a scene object by name and trigger its action. OnSummaryCalled and
 * OnEnterGamePlay share m_bExitNextStart, so the first game entered after a bingo summary is
 * exited.
 */
using UnityEngine;
using System.Collections;
using System.Diagnostics;

internal class GeneralTest : MonoBehaviour
{
	public const float GENERIC_TIME = 2.0f;

	public bool m_bCreateRoom                   = false;
	public bool m_bAlwaysExitFromGame           = false;
	public bool m_bAlwaysCallBingo              = false;
	public bool m_bRoomTransitions              = false;
	public bool m_bExitAfterBingo               = false;
	/// <summary>
	/// Set by _OnSummaryCalled and cleared by _OnEnterGamePlay, so m_bExitAfterBingo forces an exit
	/// only for the next gameplay entry.
	/// </summary>
	private bool m_bExitNextStart               = false;
	protected bool m_bPassedLevel               = false;
	private GameObject m_pKeepBehaviour         = null;
	private static GeneralTest m_pSelf          = null;

	//------------------------------------------------------------------------------------
	public static GeneralTest GetSelf()
	{
		// Creates a dedicated GameObject carrying this component on first use; later calls return
		// that same instance.
		if (m_pSelf == null)
		{
			GameObject pObj = new GameObject("GeneralTestObj");
			m_pSelf = pObj.AddComponent<GeneralTest>();
			m_pSelf.m_pKeepBehaviour = pObj;
		}
		return m_pSelf;
	}

	#region LOG CALLS ----
	//------------------------------------------------------------------------------------
	[Conditional("GENERALTEST_ENABLED")]
	public void OnStarted()
	{

	}

	protected IEnumerator _OnStarted()
	{
		yield return new WaitForSeconds(2.0f);

		LoginScreen btn = GameObject.Find("LoginScreen").GetComponentInChildren<LoginScreen>();

		btn.OnLoginClick();
	}

	//------------------------------------------------------------------------------------
	[Conditional("GENERALTEST_ENABLED")]
	public void OnMainMenuOpen()
	{

	}

	protected IEnumerator _OnMainMenuOpen()
	{
		yield return new WaitForSeconds(2.0f);

		UIPanel btn = GameObject.Find("MainMenu").GetComponentInChildren<UIPanel>();

		POINTER_INFO pointer = new POINTER_INFO();
		pointer.evt = POINTER_INFO.INPUT_EVENT.PRESS;
		pointer.origPos = btn.gameObject.transform.position;

		btn.OnInput(pointer);
	}

	//------------------------------------------------------------------------------------
	[Conditional("GENERALTEST_ENABLED")]
	public void OnEnterGameRoom()
	{
		if (m_bRoomTransitions)
		{
			StartCoroutine(_OnEnterGameRoom());
		}
	}

	protected IEnumerator _OnEnterGameRoom()
	{
		yield return new WaitForSeconds(2.0f);

		GameRoom room = GameObject.Find("Game Room").GetComponentInChildren<GameRoom>();
		// Cycles the level: 3 becomes 4, while 4 becomes 5 and wraps to 0; a negative level is
		// passed on unchanged.
		int iLevel = (int)room.CurrentLevel;

		// Adjust to next level
		if (iLevel >= 0)
		{
			iLevel++;
		}

		// If we reach max level, start over
		if (iLevel == 5)
			iLevel = 0;

		// Switch to next room
		if (m_bPassedLevel && m_bCreateRoom)
		{
			m_bPassedLevel = false;
			room.OnClickNewRoom();
		}
		else
		{
			// When m_bCreateRoom is off, this branch runs on every pass, so each entry just
			// retrieves the next level's rooms; with it on, passes alternate with room creation.
			m_bPassedLevel = true;

			Log(">>>>> Level: " + (Defs.ROOM_LEVEL)iLevel);

			room.RetrieveRooms((Defs.ROOM_LEVEL)iLevel);
		}
	}

	//------------------------------------------------------------------------------------
	[Conditional("GENERALTEST_ENABLED")]
	public void OnEnterGamePlay()
	{
		if (m_bAlwaysExitFromGame || m_bExitNextStart)
		{
			StartCoroutine(_OnEnterGamePlay());
		}
	}

	protected IEnumerator _OnEnterGamePlay()
	{
		// Reset variable
		m_bExitNextStart = false;

		yield return new WaitForSeconds(2.0f);

		GamePlayMenu game = GameObject.Find("GamePlayMenu").GetComponentInChildren<GamePlayMenu>();
		game.OnConfirmExit();
	}

	//------------------------------------------------------------------------------------
	[Conditional("GENERALTEST_ENABLED")]
	public void OnBingoEnabled()
	{
		if (m_bAlwaysCallBingo)
		{
			StartCoroutine(_OnBingoEnabled());
		}
	}

	protected IEnumerator _OnBingoEnabled()
	{
		yield return new WaitForSeconds(2.0f);

		GamePlayMenu game = GameObject.Find("GamePlayMenu").GetComponentInChildren<GamePlayMenu>();

		game.CallBingo();
	}

	//------------------------------------------------------------------------------------
	[Conditional("GENERALTEST_ENABLED")]
	public void OnSummaryCalled()
	{
		if (m_bExitAfterBingo)
		{
			StartCoroutine(_OnSummaryCalled());
		}
	}

	protected IEnumerator _OnSummaryCalled()
	{
		// Set before the delay, so a gameplay entry within the next two seconds is already exited;
		// the wait itself does nothing further.
		m_bExitNextStart = true;
		yield return new WaitForSeconds(2.0f);
	}
	#endregion

	//------------------------------------------------------------------------------------
	public void Log(string sText)
	{
		UnityEngine.Debug.Log("[TEST] " + sText);
	}
} // END GeneralTest
