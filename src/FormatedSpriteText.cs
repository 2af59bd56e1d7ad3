// A SpriteText that shows a number through a format string (money counters), and tells listeners when it changes.
using UnityEngine;

public class FormatedSpriteText : SpriteText
{
	public delegate void ValueChangedDelegate(SpriteText obj);

	protected string m_sStringFormat = "{0}";
	protected int m_iValue;
	protected ValueChangedDelegate m_ValueChanged;

	public string StringFormat
	{
		get
		{
			return m_sStringFormat;
		}
		set
		{
			m_sStringFormat = value;
			UpdateText();
		}
	}

	public int Value
	{
		get
		{
			return m_iValue;
		}
		set
		{
			m_iValue = value;
			UpdateText();
		}
	}

	/// <summary>
	/// Runs on every set of Value or StringFormat, even when the value is unchanged, so listeners
	/// also fire when only the format changed.
	/// </summary>
	protected void UpdateText()
	{
		// The invariant culture keeps separators the same on every device: the format "{0:#,0}"
		// with 1234567 gives "1,234,567".
		Text = string.Format(System.Globalization.CultureInfo.InvariantCulture, m_sStringFormat, m_iValue);
		if (m_ValueChanged != null)
		{
			m_ValueChanged(this);
		}
	}

	public void AddValueChangedDelegate(ValueChangedDelegate del)
	{
		m_ValueChanged += del;
	}

	public void RemoveValueChangedDelegate(ValueChangedDelegate del)
	{
		m_ValueChanged -= del;
	}
}
