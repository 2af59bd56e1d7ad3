/*
 * Holds the single GuiController instance and starts the UI: Start registers the instance and the
 * popup sample, waits one frame, then shows the login screen. It also passes popup queries on to
 * PopupController and switches input blocking on the shared UIManager, which the loading screen
 * uses while it is shown.
 */
using UnityEngine;
using System.Collections;

public class GuiController : MonoBehaviour
{
	public static GuiController m_Instance = null;
	
	public UIManager m_UIManager = null;
	public UIPanelManager MenuManager = null;
	
	public UIButton ShadowBackgroundPrefab;
	
	private IEnumerator Start()
	{
		//First setup
		m_Instance = this;
		
		PopupInputDialog.m_SamplePopup = UtilityScript.SafeGetComponent<PopupYesCancel>("Popup Yes Cancel");
		
		if (PopupInputDialog.m_SamplePopup == null) UnityEngine.Debug.LogWarning("Popup Yes Cancel not found!", gameObject);
		
		//Wait a frame
		yield return null;

		//Start.
		Begin();
	}
	
	public void Begin()
	{
		LoginScreen.Show();
	}
	
	public bool CloseCurrentPopup()
	{
		return PopupController.CloseCurrentPopup();
	}
	
	public BingoPopupBase GetCurrentPopup()
	{
		return PopupController.GetCurrentPopup();
	}

	/// <summary>
	/// Called by LoadingScreenObject.Show when it blocks input, and undone by EnableInput from its
	/// Close.
	/// </summary>
	public void DisableInput()
	{
		m_UIManager.blockInput = true;
	}

	public void EnableInput()
	{
		m_UIManager.blockInput = false;
	}
}
