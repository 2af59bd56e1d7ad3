/*
 * Keeps one timer object, created on demand, for operation timeouts. StartTimeout schedules
 * OnTimeout after the general delay, and StartServerWaitTimeout after the server-wait delay with
 * no popup. Each start cancels a pending timer and closes an open timeout popup. When the timer
 * fires it may show a confirmation popup whose answer runs the finish callback, and it runs the
 * open callback once.
 */
using UnityEngine;
class TimeoutSystem : MonoBehaviour
{
	
	public delegate void SimpleCallback();
	
	public SimpleCallback OnFinishCallback;
	public SimpleCallback OnOpenCallback;

    private GameObject m_pKeepBehaviour;

	private BingoPopupBase m_pTimeOutPopup;

	public bool ShowPopup;

	
	public static TimeoutSystem m_pTimeout = null;
	
	public static TimeoutSystem GetSelf()
	{
		if(m_pTimeout == null)
		{
			// Lives on its own GameObject, created the first time any call needs it.
			GameObject newObj = new GameObject("TimeoutObj");
			m_pTimeout = newObj.AddComponent<TimeoutSystem>();
            m_pTimeout.m_pKeepBehaviour = newObj;
		}
		return m_pTimeout;
	}
	
	public static void StartTimeout(SimpleCallback pOnFinishCallback)
	{
		StartTimeout(pOnFinishCallback, null);
	}
	
	public static void StartTimeout(SimpleCallback pOnFinishCallback, SimpleCallback pOnOpen)
	{
		StartTimeout(pOnFinishCallback, pOnOpen, true);
	}

	public static void StartTimeout(SimpleCallback pOnFinishCallback, SimpleCallback pOnOpen,bool bShowPopup)
	{
		GetSelf().ShowPopup = bShowPopup;
		GetSelf().OnOpenCallback = pOnOpen;
		GetSelf().OnFinishCallback = pOnFinishCallback;
		
		// Runs after the new callbacks are stored; it only cancels the old timer and popup, not
		// the callbacks.
		StopTimeout();

		GetSelf().Invoke("OnTimeout", Defs.GENERAL_TIMEOUT_TIME);
	}

	public static void StartServerWaitTimeout(SimpleCallback pOnOpen)
	{
		GetSelf().ShowPopup = false;
		GetSelf().OnOpenCallback = pOnOpen;
		GetSelf().OnFinishCallback = null;
		
		StopTimeout();

		GetSelf().Invoke("OnTimeout", Defs.SERVERWAIT_TIMEOUT_TIME);
	}
	
	public static void StopTimeout()
	{
		GetSelf().CancelInvoke("OnTimeout");
		
		if(GetSelf().m_pTimeOutPopup != null)
		{
			LordaRioFacade.LogPopup("Close Timeout");
			GetSelf().m_pTimeOutPopup.ClosePanel();
		}
	}

	public static bool IsWaiting()
	{
		return GetSelf().IsInvoking("OnTimeout");
	}

	public static void ShowTimeout(SimpleCallback pOnFinishCallback)
	{
		GetSelf().OnFinishCallback = pOnFinishCallback;
		// Fires at once, using the ShowPopup flag and open callback left from the last start call.
		GetSelf().OnTimeout();
	}

	public void OnTimeout()
	{
		if(ShowPopup == true)
		{
			m_pTimeOutPopup = PopupInputDialog.ShowConfirm(Lokaki.GetText(170), new PopupYesCancel.Callback(OnPlayerLeftGui));
		}
		
		if(OnOpenCallback != null)
		{
			OnOpenCallback();
			// Cleared after running, so each callback fires at most once per start call.
			OnOpenCallback = null;
		}

	}
	
	public void OnPlayerLeftGui()
	{
		if (OnFinishCallback != null)
		{	
			OnFinishCallback();
			OnFinishCallback = null;
		}
	}
}
