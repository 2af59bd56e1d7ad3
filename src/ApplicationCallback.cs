/*
 * Leaves the current room whenever the pause callback fires, and lets vibration happen only while
 * a static flag allows it.
 */
using UnityEngine;

class ApplicationCallback : MonoBehaviour
{
    public bool m_bPaused = true; // so that OnApplicationPause is called start

    public static bool m_bMayVibrate = true;
    public void OnApplicationPause()
    {
        m_bPaused = !m_bPaused;
		Defs.Log("OnApplicationPause");
        LordaRioFacade.LeaveRoom();
    }

    void Awake()
    {

    }
	
	public static void DoVibration()
	{
		if(m_bMayVibrate)
		{
        	iPhoneUtils.Vibrate();
		}
	}
}
