/*
 * Describes winning patterns as lists of grid coordinates and tests a card's ball grid against
 * them. BingoChecker builds a static table of line patterns, plus one full-card area, once.
 * HasBingo and GetAllBingoMatch run each pattern's Matches over the caller's grid, and a pattern
 * holds only when every listed cell reports IsCorrect.
 */
using UnityEngine;

public class BingoPossibility
{
    public Point[] m_vCoords;

    public BingoPossibility(Point[] points) { this.m_vCoords = points; }

    public static Point[] VerticalLine(int iFixedX, int iSize)
    {
        Point[] line = new Point[iSize];

        for (int i = 0; i < iSize; i++)
        {
            // x stays fixed while y counts from 0 to iSize-1, giving iSize points.
            line[i].x = iFixedX;
            line[i].y = i;
        }

        return line;
    }

    public static Point[] HorizontalLine(int iFixedY, int iSize)
    {
        Point[] line = new Point[iSize];
        int i;
        for (i = 0; i < iSize; i++)
        {
            line[i].x = i;
            line[i].y = iFixedY;
        }

        return line;
    }

    public static Point[] SquareArea(int iOffsetX, int iOffsetY, int iSizeX, int iSizeY)
    {
        // Negative offsets are clamped to zero, but the size is added after clamping, so the area
        // always has iSizeX by iSizeY points. SquareArea(-1, 0, 3, 2) yields six points with x
        // from 0 to 2 and y from 0 to 1, with x in the outer loop.
        int iStartX = System.Math.Max(iOffsetX, 0);
        int iStartY = System.Math.Max(iOffsetY, 0);
        int iEndX = iStartX + iSizeX;
        int iEndY = iStartY + iSizeY;
        Point[] area = new Point[(iEndX - iStartX) * (iEndY - iStartY)];
        int iCount = 0;

        for (int j = iStartX; j < iEndX; ++j)
        {
            for (int k = iStartY; k < iEndY; ++k)
            {
                area[iCount++] = new Point(j, k);
            }
        }

        return area;
    }
    
    public bool Matches(BallData[][] balls)
    {
        for (int i = 0, iSize = m_vCoords.Length; i < iSize; i++) 
		{ 
			// The coordinate's row and col select the ball. Any cell that is not correct ends the
			// check early, and an empty coordinate list counts as a match.
			if(balls[m_vCoords[i].row][m_vCoords[i].col].IsCorrect())
				continue;
            return false; 
		}
        return true;
    }


}

public class BingoChecker
{
    public enum BINGO_MODE
    {
        FullCard,
        Sequence,
    }

    /// <summary>
    /// Indices matter to callers: 0 to 4 are the fixed-y lines, 5 to 9 the fixed-x lines, 10 and 11
    /// the two diagonals, and 12 the four corners plus the centre.
    /// </summary>
    public static BingoPossibility[] m_vBingoPossibilities =
    {
        new BingoPossibility(BingoPossibility.HorizontalLine(0, Defs.CARD_DIMENSION)),
        new BingoPossibility(BingoPossibility.HorizontalLine(1, Defs.CARD_DIMENSION)),
        new BingoPossibility(BingoPossibility.HorizontalLine(2, Defs.CARD_DIMENSION)),
        new BingoPossibility(BingoPossibility.HorizontalLine(3, Defs.CARD_DIMENSION)),
        new BingoPossibility(BingoPossibility.HorizontalLine(4, Defs.CARD_DIMENSION)),

        new BingoPossibility(BingoPossibility.VerticalLine(0, Defs.CARD_DIMENSION)),
        new BingoPossibility(BingoPossibility.VerticalLine(1, Defs.CARD_DIMENSION)),
        new BingoPossibility(BingoPossibility.VerticalLine(2, Defs.CARD_DIMENSION)),
        new BingoPossibility(BingoPossibility.VerticalLine(3, Defs.CARD_DIMENSION)),
        new BingoPossibility(BingoPossibility.VerticalLine(4, Defs.CARD_DIMENSION)),

        new BingoPossibility(new Point[] { new Point (0, 0), new Point (1, 1), new Point (2, 2), new Point (3, 3), new Point (4, 4) } ),
        new BingoPossibility(new Point[] { new Point (0, 4), new Point (1, 3), new Point (2, 2), new Point (3, 1), new Point (4, 0) } ),
        new BingoPossibility(new Point[] { new Point (0, 4), new Point (0, 0), new Point (2, 2), new Point (4, 4), new Point (4, 0)} ),
    };

    public static BingoPossibility m_FullBingo = new BingoPossibility(BingoPossibility.SquareArea(0, 0, Defs.CARD_DIMENSION, Defs.CARD_DIMENSION));

    public static int HasBingo(BallData[][] balls, BINGO_MODE mode = BINGO_MODE.Sequence)
    {
        switch (mode)
        {
            case BINGO_MODE.Sequence:
                // Patterns are tried in table order, so when several match, the lowest index is
                // returned; -1 means none matched.
                for (int i = m_vBingoPossibilities.Length, j = 0; j < i; ++j)
                {
                    if (m_vBingoPossibilities[j].Matches(balls))
                        return j;
                }
                break;
            case BINGO_MODE.FullCard:
                // A full-card match also returns 0, the same value as the first sequence pattern,
                // so the result only makes sense together with the mode passed in.
                if (m_FullBingo.Matches(balls))
                    return 0;
                break;
        }
        return -1;
    }

    public static bool[] GetAllBingoMatch(BallData[][] balls)
    {
        bool[] bMatches = new bool[m_vBingoPossibilities.Length];
        for (int i = m_vBingoPossibilities.Length, j = 0; j < i; ++j)
        {
            // Each flag sits at the same index as its pattern in m_vBingoPossibilities, so callers
            // can see every matching pattern rather than only the first.
            bMatches[j] = m_vBingoPossibilities[j].Matches(balls);
        }

        return bMatches;
    }
}
