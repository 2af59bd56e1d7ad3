/*
 * Static entry point that hands completed achievements to the registered AchievementGui.
 */
using UnityEngine;

public static class Achievement
{
    public static AchievementGui Instance;
	
	public static void AddCompleted(string sDescription, string sImageURL)
	{
        Instance.AddCompletedAchievement(sDescription, sImageURL);
	}
}
