// SDK callback component on "Connector" for the server time: keeps the last time and, from the last-reward cookie,
// has MainMenu show the first-time reward (never rewarded) or the daily reward (a day since the last one).
using UnityEngine;

public class ServerInfoHandleCallback : MonoBehaviour
{
	const long SECONDS_PER_DAY = 24 * 60 * 60;
	
	public static long m_lLastTime;
	
	// the server time in seconds; asked for when the last-reward cookie arrives
	public void OnServerTimeReceived(string sTime)
	{
		m_lLastTime = long.Parse(sTime);
		
		if (Player.m_data == null || Player.m_data.m_lLastReward < 0)
		{
			return;
		}
		
		if (Player.m_data.m_lLastReward == 0)
		{
			MainMenu.RequestFirstTimeReward();
		}
		else if (m_lLastTime - Player.m_data.m_lLastReward >= SECONDS_PER_DAY)
		{
			MainMenu.RequestDailyReward();
		}
	}
}
