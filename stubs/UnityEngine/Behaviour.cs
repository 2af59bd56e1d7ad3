// Stand-in for Unity's MonoBehaviour with its coroutines and Invoke; the Engine loop drives them.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool m_bAwoken;
		internal bool m_bStarted;
		internal bool m_bLive;		// OnEnable called and not yet OnDisable

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Engine.StartCoroutine(this, routine, null);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			return StartCoroutine(methodName, null);
		}

		public Coroutine StartCoroutine(string methodName, object value)
		{
			IEnumerator pRoutine = Engine.GetRoutine(this, methodName, value);
			if (pRoutine == null)
				Engine.WriteError("Coroutine '" + methodName + "' couldn't be started!");
			return Engine.StartCoroutine(this, pRoutine, methodName);
		}

		// stops only the coroutines started by that name, as in Unity
		public void StopCoroutine(string methodName)
		{
			Engine.StopCoroutines(this, methodName);
		}

		public void StopAllCoroutines()
		{
			Engine.StopCoroutines(this, null);
		}

		public void Invoke(string methodName, float time)
		{
			Engine.s_Invokes.Add(new Engine.Invocation { m_Owner = this, m_sMethod = methodName, m_dDue = Engine.s_dTime + time });
		}

		public void CancelInvoke()
		{
			Engine.CancelInvokes(this, null);
		}

		public void CancelInvoke(string methodName)
		{
			Engine.CancelInvokes(this, methodName);
		}

		public bool IsInvoking(string methodName)
		{
			return Engine.s_Invokes.Exists(p => p.m_Owner == this && p.m_sMethod == methodName);
		}

		public static void print(object message)
		{
			Debug.Log(message);
		}
	}

	/// <summary>
	/// Unlike Unity's Coroutine, WaitForSeconds and WaitForEndOfFrame, these stub classes do not
	/// derive from YieldInstruction.
	/// </summary>
	public sealed class Coroutine
	{
		internal MonoBehaviour m_Owner;
		internal string m_sMethod;
		internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal object m_Wait;		// what the routine yielded last
		internal long m_iFrame;		// frame of that yield
		internal double m_dWake;	// for WaitForSeconds
		internal bool m_bDone;

		internal Coroutine()
		{
		}
	}

	public sealed class WaitForSeconds
	{
		internal readonly float m_fSeconds;

		public WaitForSeconds(float seconds)
		{
			m_fSeconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame
	{
	}
}
