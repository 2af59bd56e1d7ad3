/*
 * Wraps the iPhone on-screen keyboard. Static Show finds the controller, stores the callbacks and
 * start text, and opens the keyboard. While enabled, Update polls the text each frame, reports
 * changes through m_pOnTextChange, and on completion passes the final text to m_pOnDone before
 * Disable closes the keyboard and clears all state. A debug button in OnGUI opens it without
 * callbacks.
 */
using UnityEngine;

class DeviceKeyboardController : MonoBehaviour
{
	public bool DebugKeyboard;
	
	
	public delegate void CallbackWithTextChange(string sText);
	
	private bool m_bEnabled;
	
	
	private iPhoneKeyboard m_pKeyboard;

	private string m_sTextPlaceholder = string.Empty;
	private string m_sTextStartWith = string.Empty;
	
	
	private string m_pKeyboardString = string.Empty;
		
	public CallbackWithTextChange m_pOnDone;
	public CallbackWithTextChange m_pOnTextChange;
	
	/// <summary>
	/// Set by Start or found by GetSelf under "Features"; if neither happens, Show does nothing and
	/// returns null.
	/// </summary>
	static private DeviceKeyboardController m_pKeyboardController;
	
	public static DeviceKeyboardController GetSelf()
	{
		if(m_pKeyboardController == null)
		{
			GameObject pFeatures = GameObject.Find("Features");
			if(pFeatures != null)
				m_pKeyboardController = pFeatures.GetComponentInChildren<DeviceKeyboardController>();
		}
		
		return m_pKeyboardController;
	}
	
	public static DeviceKeyboardController Show(CallbackWithTextChange pOnDone, CallbackWithTextChange pOnTextChange)
	{
		return Show(pOnDone, pOnTextChange, string.Empty, string.Empty);
	}

	public static DeviceKeyboardController Show( CallbackWithTextChange pOnDone, CallbackWithTextChange pOnTextChange,
		string sTextPlaceholder, string sTextStartWith)
	{
		if(GetSelf() != null)
			GetSelf().ShowSelf(pOnDone, pOnTextChange, sTextPlaceholder, sTextStartWith);
		
		return GetSelf();
	}
	
	void Start()
	{
		m_pKeyboardController = this;
	}


	public void ShowSelf( CallbackWithTextChange pOnDone, CallbackWithTextChange pOnTextChange,
		string sTextPlaceholder, string sTextStartWith)
	{	
		m_pOnDone = pOnDone;
		m_pOnTextChange = pOnTextChange;
		
		m_sTextPlaceholder  = sTextPlaceholder;
		m_sTextStartWith	= sTextStartWith;
		
		Enable();
	}
	
	public void Enable()
	{
		m_pKeyboard = iPhoneKeyboard.Open(m_sTextStartWith, iPhoneKeyboardType.Default, false, false, false, false, m_sTextPlaceholder);
				
		m_bEnabled = true;
	}
	
	public void Disable()
	{
		m_bEnabled = false;
		// Reads m_pKeyboard without a check, so Disable must follow an Enable.
		m_pKeyboard.active = false;
		m_pKeyboard = null;
		m_pKeyboardString = string.Empty;
		
		m_sTextPlaceholder  = string.Empty;
		m_sTextStartWith	= string.Empty;
	}

	public void Done()
	{
		if(m_pOnDone != null)
			m_pOnDone(m_pKeyboardString);
	}
	
	private void SetKeyboardString(string sString)
	{
		m_pKeyboardString = sString;
		
		if(m_pOnTextChange != null)
			m_pOnTextChange(m_pKeyboardString);
	}
	
	void OnGUI()
	{
		if(DebugKeyboard == false)
			return;
		
		if(GUI.Button(new Rect(100f, 50f, 100f, 50f), "type..."))
			Show(null, null);
		
		GUI.Label(new Rect(200f, 50f, 600f, 50f), m_pKeyboardString);
	}
	


	void Update()
	{
		if(m_bEnabled == false)
			return;
		
		if(m_pKeyboard != null)
		{
			string sKeyboardString = m_pKeyboard.text;
			// The stored string starts empty, so opening with start text reports that text on the
			// first polled frame.
			if(m_pKeyboardString != sKeyboardString)
			{
				SetKeyboardString(sKeyboardString);
			}
			
			// Done runs before Disable so the callback still gets the final text that Disable then
			// empties.
			if(m_pKeyboard.done == true)
			{
				Done();

				Disable();
			}	
		}
	}
	
}
