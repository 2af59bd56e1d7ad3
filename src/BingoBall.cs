/*
 * A ball view that shows its number as two digits and uses one of five toggle states as its
 * colour.
 */
using UnityEngine;

public class BingoBall : MonoBehaviour 
{
	public	SpriteText	m_LabelNumber	= null;
	public	UIStateToggleBtn button;

	private int m_iNumber = 0;

	public int iNumber
	{
		get{ return m_iNumber; }
		set
		{
			m_iNumber = value;
			m_LabelNumber.Text = ToFormat(value);
		}
	}

	string ToFormat(int iNumber)
	{
		// For example, 7 is shown as "07".
		return string.Format("{0:00}", iNumber);
	}

	public void SetColor(int iColor)
	{
		// Values outside 0 to 4 are clamped to the nearest toggle state.
		iColor = Mathf.Clamp(iColor, 0, 4);
		button.SetToggleState( iColor );
	}
	
	
}
