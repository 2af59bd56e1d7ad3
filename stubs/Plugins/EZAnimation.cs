// Stand-in for EZ GUI's animation part (EZAnimator, EZAnimation and its subclasses, EZTransition):
// values move on the engine clock, ticked by the EZAnimator behaviour.
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class EZAnimation
{
	public enum ANIM_MODE { To, By, FromTo }
	public enum ANIM_TYPE { Translate, Scale, Rotate, FadeSprite, FadeText, FadeAudio, Scroll }
	public enum EASING_TYPE
	{
		Default, Linear, BackIn, BackOut, BounceOut, CircularIn, CircularOut, CircularInOut,
		CubicIn, CubicOut, CubicInOut, ElasticOut, QuarticIn, QuarticOut, QuinticOut
	}

	public delegate void CompletionDelegate(EZAnimation anim);
	public delegate float Interpolator(float time, float start, float delta, float duration);

	protected UnityEngine.Object m_Subject;
	protected ANIM_TYPE m_Type;
	protected ANIM_MODE m_Mode;
	protected float[] m_vBegin;
	protected float[] m_vDest;
	protected float[] m_vStart;
	protected float[] m_vDelta;
	protected Interpolator m_Interp;
	protected float m_fDuration;
	protected float m_fStartTime;
	protected bool m_bStarted;
	protected CompletionDelegate m_StartDel;
	protected CompletionDelegate m_Del;

	internal ANIM_TYPE type { get { return m_Type; } }

	protected abstract float[] Read();
	protected abstract void Write(float[] v);

	public virtual object GetSubject()
	{
		return m_Subject;
	}

	// vBegin null: start from the subject's value when the delay is over
	protected void Run(UnityEngine.Object sub, ANIM_TYPE type, ANIM_MODE mode, float[] vBegin, float[] vDest, Interpolator interp, float dur, float delay, CompletionDelegate startDel, CompletionDelegate del)
	{
		m_Subject = sub;
		m_Type = type;
		m_Mode = mode;
		m_vBegin = vBegin;
		m_vDest = vDest;
		m_Interp = interp ?? linear;
		m_fDuration = dur;
		m_fStartTime = Time.time + delay;
		m_StartDel = startDel;
		m_Del = del;
		EZAnimator.instance.Add(this);
	}

	void Begin()
	{
		m_bStarted = true;
		m_vStart = m_vBegin ?? Read();
		m_vDelta = new float[m_vStart.Length];
		for (int i = 0; i < m_vStart.Length; ++i)
		{
			m_vDelta[i] = m_Mode == ANIM_MODE.By ? m_vDest[i] : m_vDest[i] - m_vStart[i];
		}
		if (m_StartDel != null)
		{
			m_StartDel(this);
		}
	}

	// leaves the animator once it is over (or its subject is gone)
	internal void Tick(float fNow)
	{
		if (m_Subject == null)
		{
			Stop();
			return;
		}
		if (fNow < m_fStartTime)
		{
			return;
		}
		if (!m_bStarted)
		{
			Begin();
		}
		float fElapsed = fNow - m_fStartTime;
		if (fElapsed >= m_fDuration)
		{
			Stop();
			Finish();
			return;
		}
		float[] v = new float[m_vStart.Length];
		for (int i = 0; i < v.Length; ++i)
		{
			v[i] = m_Interp(fElapsed, m_vStart[i], m_vDelta[i], m_fDuration);
		}
		Write(v);
	}

	void Finish()
	{
		float[] v = new float[m_vStart.Length];
		for (int i = 0; i < v.Length; ++i)
		{
			v[i] = m_vStart[i] + m_vDelta[i];
		}
		Write(v);
		if (m_Del != null)
		{
			m_Del(this);
		}
	}

	// jumps to the end value and completes
	public void End()
	{
		if (!EZAnimator.instance.Remove(this) || m_Subject == null)
		{
			return;
		}
		if (!m_bStarted)
		{
			Begin();
		}
		Finish();
	}

	// stops where it is, without completing
	public void Stop()
	{
		EZAnimator.instance.Remove(this);
	}

	protected static float[] V(Vector3 v)
	{
		return new float[] { v.x, v.y, v.z };
	}

	protected static float[] C(Color c)
	{
		return new float[] { c.r, c.g, c.b, c.a };
	}

	protected static Vector3 ToVector(float[] v)
	{
		return new Vector3(v[0], v[1], v[2]);
	}

	protected static Color ToColor(float[] v)
	{
		return new Color(v[0], v[1], v[2], v[3]);
	}

	//------------------------------------------------------------------------------------
	// Easing (Robert Penner's equations)
	public static Interpolator GetInterpolator(EASING_TYPE type)
	{
		switch (type)
		{
			case EASING_TYPE.BackIn: return backIn;
			case EASING_TYPE.BackOut: return backOut;
			case EASING_TYPE.BounceOut: return bounceOut;
			case EASING_TYPE.CircularIn: return circIn;
			case EASING_TYPE.CircularOut: return circOut;
			case EASING_TYPE.CircularInOut: return circInOut;
			case EASING_TYPE.CubicIn: return cubicIn;
			case EASING_TYPE.CubicOut: return cubicOut;
			case EASING_TYPE.CubicInOut: return cubicInOut;
			case EASING_TYPE.ElasticOut: return elasticOut;
			case EASING_TYPE.QuarticIn: return quarticIn;
			case EASING_TYPE.QuarticOut: return quarticOut;
			case EASING_TYPE.QuinticOut: return quinticOut;
			default: return linear;
		}
	}

	public static float linear(float time, float start, float delta, float duration)
	{
		return delta * time / duration + start;
	}

	public static float cubicIn(float time, float start, float delta, float duration)
	{
		time /= duration;
		return delta * time * time * time + start;
	}

	public static float cubicOut(float time, float start, float delta, float duration)
	{
		time = time / duration - 1f;
		return delta * (time * time * time + 1f) + start;
	}

	public static float cubicInOut(float time, float start, float delta, float duration)
	{
		time /= duration / 2f;
		if (time < 1f)
		{
			return delta / 2f * time * time * time + start;
		}
		time -= 2f;
		return delta / 2f * (time * time * time + 2f) + start;
	}

	public static float quarticIn(float time, float start, float delta, float duration)
	{
		time /= duration;
		return delta * time * time * time * time + start;
	}

	public static float quarticOut(float time, float start, float delta, float duration)
	{
		time = time / duration - 1f;
		return -delta * (time * time * time * time - 1f) + start;
	}

	public static float quinticOut(float time, float start, float delta, float duration)
	{
		time = time / duration - 1f;
		return delta * (time * time * time * time * time + 1f) + start;
	}

	public static float circIn(float time, float start, float delta, float duration)
	{
		time /= duration;
		return -delta * (MathF.Sqrt(1f - time * time) - 1f) + start;
	}

	public static float circOut(float time, float start, float delta, float duration)
	{
		time = time / duration - 1f;
		return delta * MathF.Sqrt(1f - time * time) + start;
	}

	public static float circInOut(float time, float start, float delta, float duration)
	{
		time /= duration / 2f;
		if (time < 1f)
		{
			return -delta / 2f * (MathF.Sqrt(1f - time * time) - 1f) + start;
		}
		time -= 2f;
		return delta / 2f * (MathF.Sqrt(1f - time * time) + 1f) + start;
	}

	public static float backIn(float time, float start, float delta, float duration)
	{
		const float s = 1.70158f;
		time /= duration;
		return delta * time * time * ((s + 1f) * time - s) + start;
	}

	public static float backOut(float time, float start, float delta, float duration)
	{
		const float s = 1.70158f;
		time = time / duration - 1f;
		return delta * (time * time * ((s + 1f) * time + s) + 1f) + start;
	}

	public static float bounceOut(float time, float start, float delta, float duration)
	{
		time /= duration;
		if (time < 1f / 2.75f)
		{
			return delta * (7.5625f * time * time) + start;
		}
		if (time < 2f / 2.75f)
		{
			time -= 1.5f / 2.75f;
			return delta * (7.5625f * time * time + 0.75f) + start;
		}
		if (time < 2.5f / 2.75f)
		{
			time -= 2.25f / 2.75f;
			return delta * (7.5625f * time * time + 0.9375f) + start;
		}
		time -= 2.625f / 2.75f;
		return delta * (7.5625f * time * time + 0.984375f) + start;
	}

	public static float elasticOut(float time, float start, float delta, float duration)
	{
		if (time <= 0f)
		{
			return start;
		}
		time /= duration;
		if (time >= 1f)
		{
			return start + delta;
		}
		float p = duration * 0.3f;
		float s = p / 4f;
		return delta * MathF.Pow(2f, -10f * time) * MathF.Sin((time * duration - s) * (2f * MathF.PI) / p) + delta + start;
	}
}

public class AnimatePosition : EZAnimation
{
	protected Transform m_Trans;

	public static AnimatePosition Do(GameObject sub, ANIM_MODE mode, Vector3 begin, Vector3 dest, Interpolator interp, float dur, float delay, CompletionDelegate startDel = null, CompletionDelegate del = null)
	{
		return Make(sub, mode, V(begin), dest, interp, dur, delay, startDel, del);
	}

	public static AnimatePosition Do(GameObject sub, ANIM_MODE mode, Vector3 dest, Interpolator interp, float dur, float delay, CompletionDelegate startDel = null, CompletionDelegate del = null)
	{
		return Make(sub, mode, null, dest, interp, dur, delay, startDel, del);
	}

	static AnimatePosition Make(GameObject sub, ANIM_MODE mode, float[] vBegin, Vector3 dest, Interpolator interp, float dur, float delay, CompletionDelegate startDel, CompletionDelegate del)
	{
		if (sub == null)
		{
			return null;
		}
		AnimatePosition pAnim = new AnimatePosition();
		pAnim.m_Trans = sub.transform;
		pAnim.Run(sub, ANIM_TYPE.Translate, mode, vBegin, V(dest), interp, dur, delay, startDel, del);
		return pAnim;
	}

	protected override float[] Read() { return V(m_Trans.localPosition); }
	protected override void Write(float[] v) { m_Trans.localPosition = ToVector(v); }
}

public class AnimateScale : EZAnimation
{
	protected Transform m_Trans;

	public static AnimateScale Do(GameObject sub, ANIM_MODE mode, Vector3 begin, Vector3 dest, Interpolator interp, float dur, float delay, CompletionDelegate startDel = null, CompletionDelegate del = null)
	{
		return Make(sub, mode, V(begin), dest, interp, dur, delay, startDel, del);
	}

	public static AnimateScale Do(GameObject sub, ANIM_MODE mode, Vector3 dest, Interpolator interp, float dur, float delay, CompletionDelegate startDel = null, CompletionDelegate del = null)
	{
		return Make(sub, mode, null, dest, interp, dur, delay, startDel, del);
	}

	static AnimateScale Make(GameObject sub, ANIM_MODE mode, float[] vBegin, Vector3 dest, Interpolator interp, float dur, float delay, CompletionDelegate startDel, CompletionDelegate del)
	{
		if (sub == null)
		{
			return null;
		}
		AnimateScale pAnim = new AnimateScale();
		pAnim.m_Trans = sub.transform;
		pAnim.Run(sub, ANIM_TYPE.Scale, mode, vBegin, V(dest), interp, dur, delay, startDel, del);
		return pAnim;
	}

	protected override float[] Read() { return V(m_Trans.localScale); }
	protected override void Write(float[] v) { m_Trans.localScale = ToVector(v); }
}

// The engine stand-in's Transform has no rotation, so the animation holds the angles (starting at zero) itself.
public class AnimateRotation : EZAnimation
{
	protected Vector3 m_vAngles;

	public static AnimateRotation Do(GameObject sub, ANIM_MODE mode, Vector3 dest, Interpolator interp, float dur, float delay, CompletionDelegate startDel, CompletionDelegate del)
	{
		if (sub == null)
		{
			return null;
		}
		AnimateRotation pAnim = new AnimateRotation();
		pAnim.Run(sub, ANIM_TYPE.Rotate, mode, null, V(dest), interp, dur, delay, startDel, del);
		return pAnim;
	}

	protected override float[] Read() { return V(m_vAngles); }
	protected override void Write(float[] v) { m_vAngles = ToVector(v); }
}

public class FadeSprite : EZAnimation
{
	protected SpriteRoot m_Sprite;

	public static FadeSprite Do(SpriteRoot sprt, ANIM_MODE mode, Color begin, Color dest, Interpolator interp, float dur, float delay, CompletionDelegate startDel = null, CompletionDelegate del = null)
	{
		return Make(sprt, mode, C(begin), dest, interp, dur, delay, startDel, del);
	}

	public static FadeSprite Do(SpriteRoot sprt, ANIM_MODE mode, Color dest, Interpolator interp, float dur, float delay, CompletionDelegate startDel = null, CompletionDelegate del = null)
	{
		return Make(sprt, mode, null, dest, interp, dur, delay, startDel, del);
	}

	static FadeSprite Make(SpriteRoot sprt, ANIM_MODE mode, float[] vBegin, Color dest, Interpolator interp, float dur, float delay, CompletionDelegate startDel, CompletionDelegate del)
	{
		if (sprt == null)
		{
			return null;
		}
		FadeSprite pAnim = new FadeSprite();
		pAnim.m_Sprite = sprt;
		pAnim.Run(sprt, ANIM_TYPE.FadeSprite, mode, vBegin, C(dest), interp, dur, delay, startDel, del);
		return pAnim;
	}

	protected override float[] Read() { return C(m_Sprite.color); }
	protected override void Write(float[] v) { m_Sprite.SetColor(ToColor(v)); }
}

public class FadeText : EZAnimation
{
	protected SpriteText m_Text;

	public static FadeText Do(SpriteText txt, ANIM_MODE mode, Color begin, Color dest, Interpolator interp, float dur, float delay, CompletionDelegate startDel, CompletionDelegate del)
	{
		if (txt == null)
		{
			return null;
		}
		FadeText pAnim = new FadeText();
		pAnim.m_Text = txt;
		pAnim.Run(txt, ANIM_TYPE.FadeText, mode, C(begin), C(dest), interp, dur, delay, startDel, del);
		return pAnim;
	}

	protected override float[] Read() { return C(m_Text.color); }
	protected override void Write(float[] v) { m_Text.SetColor(ToColor(v)); }
}

public class FadeAudio : EZAnimation
{
	protected AudioSource m_Audio;

	public static FadeAudio Do(AudioSource audio, ANIM_MODE mode, float dest, Interpolator interp, float dur, float delay, CompletionDelegate startDel, CompletionDelegate del)
	{
		if (audio == null)
		{
			return null;
		}
		FadeAudio pAnim = new FadeAudio();
		pAnim.m_Audio = audio;
		pAnim.Run(audio, ANIM_TYPE.FadeAudio, mode, null, new float[] { dest }, interp, dur, delay, startDel, del);
		return pAnim;
	}

	protected override float[] Read() { return new float[] { m_Audio.volume }; }
	protected override void Write(float[] v) { m_Audio.volume = v[0]; }
}

// UIScrollList's timed scrolling (ScrollListTo with a time)
internal class AnimateScroll : EZAnimation
{
	protected UIScrollList m_List;

	public static AnimateScroll Do(UIScrollList list, float dest, Interpolator interp, float dur)
	{
		AnimateScroll pAnim = new AnimateScroll();
		pAnim.m_List = list;
		pAnim.Run(list, ANIM_TYPE.Scroll, ANIM_MODE.To, null, new float[] { dest }, interp, dur, 0f, null, null);
		return pAnim;
	}

	protected override float[] Read() { return new float[] { m_List.ScrollPosition }; }
	protected override void Write(float[] v) { m_List.ScrollPosition = v[0]; }
}

//------------------------------------------------------------------------------------
// A panel's bring-in or dismiss: runs for m_fDuration seconds of engine time (pausable), then tells its panel.
public class EZTransition
{
	public float m_fDuration = 0.3f;
	protected UIPanelBase m_Panel;
	protected float m_fElapsed;
	protected bool m_bRunning;
	protected bool m_bPaused;

	public EZTransition(UIPanelBase panel)
	{
		m_Panel = panel;
	}

	public bool IsRunning()
	{
		return m_bRunning;
	}

	public void Pause()
	{
		m_bPaused = true;
	}

	public void Unpause()
	{
		m_bPaused = false;
	}

	internal void Start()
	{
		m_fElapsed = 0f;
		m_bPaused = false;
		m_bRunning = true;
		EZAnimator.instance.Add(this);
	}

	internal void Stop()
	{
		m_bRunning = false;
	}

	public void End()
	{
		if (m_bRunning)
		{
			m_bRunning = false;
			m_Panel.OnTransitionEnd(this);
		}
	}

	internal bool Tick(float fDelta)
	{
		if (!m_bRunning || m_Panel == null)
		{
			return false;
		}
		if (!m_bPaused)
		{
			m_fElapsed += fDelta;
		}
		if (m_fElapsed < m_fDuration)
		{
			return true;
		}
		End();
		return m_bRunning;
	}
}

//------------------------------------------------------------------------------------
// Runs every animation and transition each frame.
public class EZAnimator : MonoBehaviour
{
	static EZAnimator s_Instance;

	protected List<EZAnimation> m_Anims = new List<EZAnimation>();
	protected List<EZTransition> m_Transitions = new List<EZTransition>();

	public static EZAnimator instance
	{
		get
		{
			if (s_Instance == null)
			{
				GameObject go = new GameObject("EZAnimator");
				UnityEngine.Object.DontDestroyOnLoad(go);
				s_Instance = go.AddComponent<EZAnimator>();
			}
			return s_Instance;
		}
	}

	void Awake()
	{
		s_Instance = this;
	}

	internal void Add(EZAnimation anim)
	{
		m_Anims.Add(anim);
	}

	internal void Add(EZTransition trans)
	{
		if (!m_Transitions.Contains(trans))
		{
			m_Transitions.Add(trans);
		}
	}

	internal bool Remove(EZAnimation anim)
	{
		return m_Anims.Remove(anim);
	}

	void Update()
	{
		float fNow = Time.time;
		foreach (EZAnimation anim in m_Anims.ToArray())
		{
			if (m_Anims.Contains(anim))
			{
				anim.Tick(fNow);
			}
		}
		float fDelta = Time.deltaTime;
		foreach (EZTransition trans in m_Transitions.ToArray())
		{
			if (!trans.Tick(fDelta))
			{
				m_Transitions.Remove(trans);
			}
		}
	}

	public void Stop(object obj, bool end)
	{
		StopAnims(obj, null, end);
	}

	public void Stop(object obj, EZAnimation.ANIM_TYPE type, bool end)
	{
		StopAnims(obj, type, end);
	}

	// an animation of a GameObject also matches one of its components
	protected void StopAnims(object obj, EZAnimation.ANIM_TYPE? type, bool end)
	{
		GameObject pObj = obj is Component ? ((Component)obj).gameObject : obj as GameObject;
		foreach (EZAnimation anim in m_Anims.ToArray())
		{
			object pSub = anim.GetSubject();
			if ((pSub == obj || (pObj != null && (object)pObj == pSub)) && (type == null || anim.type == type))
			{
				if (end)
				{
					anim.End();
				}
				else
				{
					anim.Stop();
				}
			}
		}
	}
}
