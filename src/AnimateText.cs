// EZAnimation that counts the number of a FormatedSpriteText to a value (money counters).
using UnityEngine;

public class AnimateText : EZAnimation
{
	protected FormatedSpriteText m_Text;

	public static AnimateText Do(FormatedSpriteText txt, ANIM_MODE mode, float dest, Interpolator interp, float dur, float delay, CompletionDelegate startDel, CompletionDelegate del)
	{
		if (txt == null)
		{
			return null;
		}
		AnimateText pAnim = new AnimateText();
		pAnim.m_Text = txt;
		// No begin values are passed, so the count starts from Value as it is when the delay ends,
		// not when Do is called.
		pAnim.Run(txt, ANIM_TYPE.FadeText, mode, null, new float[] { dest }, interp, dur, delay, startDel, del);
		return pAnim;
	}

	protected override float[] Read()
	{
		return new float[] { m_Text.Value };
	}

	protected override void Write(float[] v)
	{
		// Interpolated values are fractional, and rounding keeps the counter whole: 41.6 shows as
		// 42.
		m_Text.Value = Mathf.RoundToInt(v[0]);
	}
}
