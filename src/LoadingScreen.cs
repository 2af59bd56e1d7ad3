/*
 * Shows and hides one loading overlay. The static LoadingScreen class forwards every call to the
 * LoadingScreenObject that registered itself first in Awake. Show activates the overlay, sets its
 * text, restarts the trailing-dots animation and can block input through GuiController; Close
 * undoes each of these. The plain Show and Show(text) overloads both block input and animate.
 */
using System.Collections;
using UnityEngine;

public class LoadingScreen
{
	public static LoadingScreenObject m_Instance;
	
	private static float fDefaultAnimDuration = 0.35f;
	
	public static void Show()
	{
		Show(Lokaki.GetText(165));
	}
	
	public static void Show(string sText)
	{
		Show(sText, true, true);
	}
	
	public static void Show(string sText, bool bBlockInput)
	{
		m_Instance.Show(sText, bBlockInput, fDefaultAnimDuration);
	}
	
	/// <summary>
	/// Passing false gives an interval of 0, and Show then starts no animation coroutine.
	/// </summary>
	public static void Show(string sText, bool bBlockInput, bool bAnimateText)
	{
		m_Instance.Show(sText, bBlockInput, bAnimateText ? fDefaultAnimDuration : 0f);
	}
	
	public static void Show(string sText, bool bBlockInput, float fTextAnimationInterval)
	{
		m_Instance.Show(sText, bBlockInput, fTextAnimationInterval);
	}
	
	public static void Close()
	{
		if (m_Instance != null)
		{
			m_Instance.Close();
		}
	}
}

public class LoadingScreenObject : MonoBehaviour 
{
	public SpriteText m_LabelDescription;
	
	protected bool m_bBlockingInput = false;


	protected void Awake()
	{
		if (LoadingScreen.m_Instance == null)
		{
			LoadingScreen.m_Instance = this;
		}
		else
		{
			Defs.Log ("Please delete me, there is already another LoadingScreen instance!");
		}
	}
	
	protected void Start () 
	{
		transform.localPosition = Vector3.zero;
		gameObject.SetActiveRecursively(false);
	}
	
	public virtual void Show(string sText, bool bBlockInput, float fTextAnimationInterval)
	{
		gameObject.SetActiveRecursively(true);
		m_LabelDescription.Text = sText;
		
		// Stops any running animation before a new one starts, so only one coroutine writes to the
		// label; the new one uses the new text as its base.
		StopAllCoroutines();
		if (fTextAnimationInterval > 0) StartCoroutine(UpdateTextAnim(fTextAnimationInterval));
		
		// A later Show with bBlockInput false leaves an earlier block flag set, so Close still
		// re-enables input.
		if (bBlockInput)
		{
			m_bBlockingInput = true;
			GuiController.m_Instance.DisableInput();
		}
	}
	
	public virtual void Close()
	{
		// Closing an overlay that is already hidden does nothing.
		if (gameObject.active)
		{
			StopAllCoroutines();
			if (m_bBlockingInput)
			{
				GuiController.m_Instance.EnableInput();
				m_bBlockingInput = false;
			}
			
			gameObject.SetActiveRecursively(false);
		}
	}

	/// <summary>
	/// x runs 1, 2, 3, 0, 1 and so on, so the label shows the text followed by one, two, three and
	/// then no dots. Each step waits the interval and then the end of a frame.
	/// </summary>
	protected virtual IEnumerator UpdateTextAnim(float fInterval)
	{
		string sOriginalText = m_LabelDescription.Text;
		
		int x = 0;
		while(true)
		{
			x++;
			x %= 4;
			m_LabelDescription.Text = sOriginalText + new string('.', x);
			yield return new WaitForSeconds(fInterval);
			yield return new WaitForEndOfFrame();
		}
	}
}
