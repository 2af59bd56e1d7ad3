// Lets code that is no MonoBehaviour run coroutines and delayed actions, on a hidden behaviour it creates.
using System.Collections;
using UnityEngine;

public static class Scheduler
{
	public const float SCALE_TIME = 0.25f;

	/// <summary>
	/// Created on first use and kept across scene loads. If its object is destroyed, Unity's null
	/// check makes the next call create a new one.
	/// </summary>
	private static SchedulerBehaviour m_Runner;

	private class SchedulerBehaviour : MonoBehaviour
	{
	}

	public static MonoBehaviour GetRunner()
	{
		if (m_Runner == null)
		{
			GameObject go = new GameObject("Scheduler");
			Object.DontDestroyOnLoad(go);
			m_Runner = go.AddComponent<SchedulerBehaviour>();
		}
		return m_Runner;
	}

	public static void Execute(IEnumerator routine)
	{
		GetRunner().StartCoroutine(routine);
	}

	public static void ScaleObject(GameObject go, Vector3 scale, EZAnimation.CompletionDelegate onEnd)
	{
		// Every scale lasts SCALE_TIME (0.25 seconds), runs linearly and has no delay.
		AnimateScale.Do(go, EZAnimation.ANIM_MODE.To, scale, EZAnimation.linear, SCALE_TIME, 0f, null, onEnd);
	}

	public static void ActiveObjectRecursively(GameObject go, bool bActive, float fDelay)
	{
		Execute(ActiveObjectLater(go, bActive, fDelay));
	}

	private static IEnumerator ActiveObjectLater(GameObject go, bool bActive, float fDelay)
	{
		yield return new WaitForSeconds(fDelay);
		// The object may be destroyed during the wait, so it is checked again before its state
		// changes.
		if (go != null)
		{
			go.SetActiveRecursively(bActive);
		}
	}
}
