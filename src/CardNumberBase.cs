using UnityEngine;

public class CardNumberBase : MonoBehaviour 
{
    // Object to make the state marking visual effect
    [SerializeField] public UIStateToggleBtn m_StatesObject;

    // This object coordinates.
    public Point m_Coord = new Point();


    // Description:
    // Direct method used to mark the number as a state
    // <param name="state">The state to mark. Refers to BallData.STATES static values.</param>
    public virtual void SetState(BallData.STATES state)
    {
        int iStateIndex = (int)state; // State index values are exactly the same as BallData.STATES values.
        m_StatesObject.SetToggleState(iStateIndex);
    }

    public virtual BallData.STATES GetState()
    {
        // Gets the current state
        int iStateIndex = m_StatesObject.StateNum;
        // The toggle's state number is cast straight back, so toggle states must stay in the same
        // order as BallData.STATES.
        BallData.STATES state = (BallData.STATES)iStateIndex;
        return state;
    }

    public bool IsBonus()
    {
        return GetState() == BallData.STATES.MarkedBonus;
    }

    public bool IsCorrect()
    {
        return BallData.IsCorrect(GetState());
    }

    public bool IsChangeable()
    {
        // MarkedBonus stays changeable whatever IsCorrect says about it; any other state is
        // changeable only while it is not correct.
        return GetState() == BallData.STATES.MarkedBonus || !IsCorrect();
    }

}
