/*
 * Draws a small bingo card as a grid of number views cloned from one sample object, and changes
 * the state of each cell with an optional pop animation. CreateViews must run before any other
 * method, because all of them index m_vNumberViews. Each cell's local position comes from its row
 * and column, so SwapNumbers only needs to swap the grid entries and their coordinates and then
 * animate both views to their computed spots.
 */
using UnityEngine;

public class MinimizedCardBase : MonoBehaviour, IBingoCard 
{
    public CardNumberBase NumberSample;

    /// <summary>
    /// Static, so one pool is shared by all cards; the first card to start looks it up and the
    /// others reuse it.
    /// </summary>
    protected static SpawnPool NumbersPool;

    private CardNumberBase[][] m_vNumberViews;

    /// <summary>
    /// Guards CreateViews, which destroys the sample it clones from and therefore can't build the
    /// grid a second time.
    /// </summary>
    protected bool m_bCreatedViews;

    protected virtual Vector2 m_vInterval
    {
    	get { return new Vector2(0.12f, 0.12f); }
    }

	protected void Start()
	{
		if (NumbersPool == null)
		{
			NumbersPool = PoolManager.Pools.GetPool<SpawnPool>("MiniNumbersPool");
		}
	}

	public void CreateViews()
    {
    	if (m_bCreatedViews)
    		return;

    	m_bCreatedViews = true;

        // The grid is indexed [row][column]; m_Coord.x is set to the column and m_Coord.y to the
        // row.
        m_vNumberViews = new CardNumberBase[Defs.CARD_DIMENSION][];
        Vector3 localScale = NumberSample.transform.localScale;
        for (int i = 0; i < Defs.CARD_DIMENSION; i++)
        {
        	m_vNumberViews[i] = new CardNumberBase[Defs.CARD_DIMENSION];
            for (int j = 0; j < Defs.CARD_DIMENSION; j++)
            {
                CardNumberBase tempNum = (CardNumberBase)Instantiate(NumberSample);
                tempNum.transform.parent = this.transform;
                Vector3 pos = GetViewPosition(i, j);
                tempNum.transform.localPosition = pos;
                tempNum.transform.localScale = localScale;
                tempNum.m_Coord.x = j;
                tempNum.m_Coord.y = i;
                m_vNumberViews[i][j] = tempNum;
            }
        }
        Destroy(NumberSample.gameObject);
    }

    public virtual void SetBallState(int row, int col, BallData.STATES state, bool bAnimate)
    {
    	// An unchanged state returns at once, so a repeated mark doesn't replay the animation.
    	if (m_vNumberViews[row][col].GetState() == state)
    		return;

    	m_vNumberViews[row][col].SetState(state);

	    if (bAnimate)
	    {
	    	// The stored view has already changed state; a temporary pooled copy sits over it and
	    	// shrinks from twice its scale to normal over 0.25 s.
	    	CardNumberBase animatedNumber = NumbersPool.Spawn<CardNumberBase>();
	        if (animatedNumber != null)
	        {
	        	CardNumberBase otherSample = GetNumberView(row, col);
	        	animatedNumber.transform.parent = otherSample.transform.parent;
	        	animatedNumber.transform.localPosition = otherSample.transform.localPosition;

	        	animatedNumber.SetState(state);

	        	Vector3 localScale = otherSample.transform.localScale;
	        	AnimateScale.Do(animatedNumber.m_StatesObject.gameObject, 
			            		EZAnimation.ANIM_MODE.FromTo, 
			            		localScale * 2f, 
			            		localScale, 
			            		EZAnimation.cubicIn,
			            		0.25f, //duration
			            		0f,
			            		null,
			            		null);

	        	// Despawned at 0.26 s, just after the 0.25 s scale animation has ended.
	        	NumbersPool.Despawn(animatedNumber.gameObject, 0.26f);
	    	}
	    }
    }

    public virtual void SetBallState(int row, int col, BallData.STATES state)
    {
    	SetBallState(row, col, state, false);
    }

    /// <summary>
    /// Centres the grid on index 2: with the default 0.12 spacing, cell (0, 0) sits at (-0.24,
    /// 0.24) and cell (2, 2) at the origin, with rows going down.
    /// </summary>
    protected Vector3 GetViewPosition(int row, int col)
    {
		return new Vector3((col - 2) * m_vInterval.x, (row - 2) * -m_vInterval.y, 0);
    }

    protected Vector3 GetViewPosition(Point point) 
    {
    	return GetViewPosition(point.row, point.col);
    }

    public CardNumberBase GetNumberView(int row, int col)
    {
    	return m_vNumberViews[row][col];
    }

    public void ClearStates()
    {
	    for (int i = 0; i < Defs.CARD_DIMENSION; i++)
	    {
	        for (int j = 0; j < Defs.CARD_DIMENSION; j++)
	        {
	        	SetBallState(i, j, BallData.STATES.Normal);
	        }
	    }

	    //free space is always enabled
	    SetBallState(2, 2, BallData.STATES.LordaRio);
    }

    public void SwapNumbers(Point p1, Point p2)
    {
    	// Invalid coordinates leave the grid unchanged.
    	if (!BingoGameUtility.IsValidCoord(p1) || !BingoGameUtility.IsValidCoord(p2))
    		return;

    	CardNumberBase t1 = m_vNumberViews[p1.row][p1.col];
    	CardNumberBase t2 = m_vNumberViews[p2.row][p2.col];

    	m_vNumberViews[p1.row][p1.col] = t2;
    	m_vNumberViews[p2.row][p2.col] = t1;

    	// The coordinates are swapped as well, because MoveToRealPosition computes each target
    	// from m_Coord.
    	t1.m_Coord = p2;
    	t2.m_Coord = p1;

    	MoveToRealPosition(t1);
    	MoveToRealPosition(t2);
    }

    /// <summary>
    /// Slides a view to its grid position over 0.5 s with cubic ease-out.
    /// </summary>
    protected void MoveToRealPosition(CardNumberBase number)
    {
    	AnimatePosition.Do(number.gameObject, 
		                EZAnimation.ANIM_MODE.To, 
		                GetViewPosition(number.m_Coord), 
		                EZAnimation.cubicOut, //easing
		                0.5f, //duration
		                0f,
		                null,
		                null);
    }   
}
