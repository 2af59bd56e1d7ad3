/*
 * Shows a small card cell by mapping the many ball states onto four toggle frames, while
 * remembering the exact state. Enum order is the frame index: Normal 0, Marked 1, MarkedBonus 2,
 * LordaRio 3. Any state not listed falls back to Normal.
 */
using UnityEngine;

public class MinimizedCardNumber : CardNumberBase 
{
    private enum STATES { Normal, 
						  Marked,
						  MarkedBonus,
						  LordaRio };
  
    protected BallData.STATES m_CurrentState;
 

    public override void SetState(BallData.STATES state)
    {	
    	STATES toggleState = STATES.Normal;

    	switch (state)
    	{
    		case BallData.STATES.Normal:
    		case BallData.STATES.Bonus:
    			toggleState = STATES.Normal;
    			break;
    		case BallData.STATES.Marked:
    		case BallData.STATES.Daubed:
    		case BallData.STATES.Correct:
    			toggleState = STATES.Marked;
    			break;
    		case BallData.STATES.MarkedBonus:
    			toggleState = STATES.MarkedBonus;
    			break;
    		case BallData.STATES.LordaRio:
    			toggleState = STATES.LordaRio;
    			break;
    	}

    	m_StatesObject.SetToggleState((int)toggleState);

    	// The exact state is kept so GetState, used by SetBallState to skip repeats, tells apart
    	// states that share a frame, such as Marked and Daubed.
    	m_CurrentState = state;
    }

    public override BallData.STATES GetState()
    {
    	return m_CurrentState;
    }
}
