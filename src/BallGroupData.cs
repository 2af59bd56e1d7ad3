/*
 * Holds a square grid of ball cells for one bingo card, sized by Defs.CARD_DIMENSION in each
 * direction, and moves its values to and from JSON. ToJson writes the cell values row by row under
 * "ballData". FillBallGroupByJson reads them back in that same order into the existing cells, so
 * the two methods must agree on the traversal.
 */
using UnityEngine;
using System.Collections;

public class BallGroupData 
{
	public BallData[][] m_vBallData ;
	
	public BallGroupData()
	{
		m_vBallData = new BallData[Defs.CARD_DIMENSION][];
		for(int i=0; i<Defs.CARD_DIMENSION; i++) 
		{
			m_vBallData[i] = new BallData[Defs.CARD_DIMENSION];
			for(int j=0; j<Defs.CARD_DIMENSION; j++)
			{
				m_vBallData[i][j] = new BallData();
			}
		}
    }
	
	/////////////////////////////////////////////////////////////////////////////////////////
	public bool TryGetValue(int iNumber, out BallData ball)
	{
		// Only the one column that the number maps to is scanned, row by row. The first cell
		// holding the number is returned, and ball is null when none does.
		int iCol = BingoGameUtility.GetNumberCol(iNumber);
		
		for(int i=0; i<Defs.CARD_DIMENSION; i++) 
		{
			if(m_vBallData[i][iCol].iValue == iNumber)
			{
				ball = m_vBallData[i][iCol];
				return true;
			}
		}
		
		ball = null;
		return false;
	}
	
	/////////////////////////////////////////////////////////////////////////////////////////
	public string ToJson()
	{
		Hashtable tableJson = new Hashtable();
		
		int[] iBallDataIndice = new int[5*5];
		int iIndex = 0;
		for(int i=0; i<Defs.CARD_DIMENSION; i++) 
		{
			for(int j=0; j<Defs.CARD_DIMENSION; j++)
			{
				iBallDataIndice[iIndex++] = m_vBallData[i][j].iValue;
			}
		}
		tableJson["ballData"] = iBallDataIndice;
		
		return MiniJSON.JsonEncode(tableJson);
	}
	
	/////////////////////////////////////////////////////////////////////////////////////////
	// 이건 나중에 네트워킹으로 메세지가 왔을 때 값을 채워넣는 과정이다.
	public void FillBallGroupByJson(string sBallList)
	{
		JsonObjectHelper tableJson = new JsonObjectHelper(sBallList);
		
		ArrayList ballDataArray = tableJson.ToArray("ballData");
		
		int iArrayIndex = 0;
		for(int i=0; i<Defs.CARD_DIMENSION; i++) 
		{
			for(int j=0; j<Defs.CARD_DIMENSION; j++)
			{
				// Each element goes through ToString and then int.Parse, so a non-numeric entry
				// throws. An array shorter than the grid throws once the index runs past its end.
				m_vBallData[i][j].iValue = int.Parse( ballDataArray[iArrayIndex++].ToString() );
			}
		}
	}
	
	private void PRINT(string sBefore)
	{
		string sPrint = "{";
		for(int i=0; i<Defs.CARD_DIMENSION; i++) 
		{
			sPrint += "  {";
			for(int j=0; j<Defs.CARD_DIMENSION; j++)
			{
				sPrint += m_vBallData[i][j].iValue + ", ";
			}
			sPrint += "};";
		}
		sPrint += "}"; 
		sPrint = sBefore + "CardPrint: " + sPrint;
	}
}
