// A SpriteText that, while shrinking is on, makes its characters smaller so the text fits m_fMaxWidth.
using UnityEngine;

public class DynamicSizeSpriteText : SpriteText
{
	public float m_fMaxWidth = 0f;

	protected bool m_bShrinkEnabled;
	protected float m_fBaseSize = -1f;

	// bFitNow: fit right away instead of on the next frame
	public void SetShrinkEnabled(bool bEnable, bool bFitNow)
	{
		if (m_fBaseSize < 0f)
		{
			m_fBaseSize = characterSize;
		}
		m_bShrinkEnabled = bEnable;
		SetCharacterSize(m_fBaseSize);
		if (bFitNow)
		{
			Fit();
		}
	}

	protected void Update()
	{
		Fit();
	}

	protected void Fit()
	{
		if (!m_bShrinkEnabled || m_fMaxWidth <= 0f)
		{
			return;
		}
		SetCharacterSize(m_fBaseSize);
		float fWidth = GetSize().x;
		if (fWidth > m_fMaxWidth)
		{
			SetCharacterSize(m_fBaseSize * m_fMaxWidth / fWidth);
		}
	}
}
