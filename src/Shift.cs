/*
 * Implements a power-up that lets the player drag one card number onto an adjacent one to swap the
 * two. DoAction records the card, starts the drag by attaching OnInput to the number's button, and
 * looks up the four neighbours. OnDrag moves the number along one axis within limits and picks a
 * destination once it passes a threshold. On release, a chosen destination triggers SwapNumbers,
 * animations of both numbers to their coordinate positions and CompleteUse; otherwise CancelDrag
 * slides the number back and detaches the input delegate.
 */
using System;
using UnityEngine;

public class Shift : PowerUpBase
{
    public enum DIRECTION
    {
        UP, RIGHT, DOWN, LEFT
    }

    /// <summary>
    /// The order matches the DIRECTION enum, so a neighbour array built from it can be indexed by
    /// (int)direction.
    /// </summary>
    public static Point[] m_vValidShifts = new Point[] { Point.Up, Point.Right, Point.Down, Point.Left };

    protected PlayerCardBase m_PlayerCardBase;
    protected PlayerCardNumber m_DraggingNumber;
    protected PlayerCardNumber m_dstnmb;

    protected Vector3 m_vStartPos;
    protected Vector3 m_vDifPos;
    /// <summary>
    /// The drag is clamped to 75% of the card's view distance, and a neighbour becomes the
    /// destination past 40%.
    /// </summary>
    protected Vector2 m_vLimitPos = PlayerCardBase.m_vViewDistance * 0.75f;
    protected Vector2 m_vAcceptPos = PlayerCardBase.m_vViewDistance * 0.4f;

    protected PlayerCardNumber[] m_NeighborNumbers;

    protected PlayerCardNumber m_DestinationNumber
    {
        get
        {
            return m_dstnmb;
        }
        // Only on a change is the old destination reset to normal scale and the new one enlarged
        // to 1.15, so assigning null clears the highlight.
        set       
        {
            if (value != m_dstnmb)
            {
                if (m_dstnmb != null)
                    m_dstnmb.transform.localScale = Vector3.one;

                if (value != null)
                    value.transform.localScale = new Vector3(1.15f, 1.15f, 1f);
            }

            m_dstnmb = value;
        }
    }

    protected override void Start()
    {
        base.Start();

        m_iDescriptionTextLokakiId = 92; // + shift description;
    }

    protected override void OnClick()
    {
        base.OnClick();
        ToggleActive();
    }

    #region public methods

    public override void Deactive()
    {
        base.Deactive();

        CancelDrag();
    }

    public override void DoAction(PlayerCardBase playerCardBase, PlayerCardNumber number)
    {
        base.DoAction(playerCardBase, number);

        m_PlayerCardBase = playerCardBase;
        StartDragging(number);

        m_NeighborNumbers = GetNeighborNumbers(playerCardBase, number);
    }

    #endregion

    #region Dragging

    protected void StartDragging(PlayerCardNumber number)
    {
        // Any earlier drag is cancelled first, so only one number has OnInput attached at a time.
        CancelDrag();

        UIButton button = number.gameObject.GetComponentInChildren<UIButton>();

        m_DraggingNumber = number;
        button.AddInputDelegate(OnInput);

        m_vStartPos = m_DraggingNumber.transform.localPosition;
        m_vDifPos = Vector3.zero;
        // The z of -2 is carried into the position in the clamped branch of OnDrag, since only x
        // and y are clamped there.
        m_vDifPos.z = -2.0f;

        m_DraggingNumber.transform.localScale = new Vector3(1.15f, 1.15f, 1f);
    }

    protected PlayerCardNumber[] GetNeighborNumbers(PlayerCardBase playerCardBase, PlayerCardNumber number)
    {
        int numValidShifts = m_vValidShifts.Length;
        PlayerCardNumber[] neighbors = new PlayerCardNumber[numValidShifts];

        for (int i = 0; i < numValidShifts; ++i)
        {
            // A null entry means no number was found at that coordinate, and OnDrag then keeps the
            // number at its start.
            PlayerCardNumber neighborNumber = playerCardBase.GetNumberView(number.m_Coord + m_vValidShifts[i]);
            neighbors[i] = neighborNumber;
        }

        return neighbors;
    }

    protected void CancelDrag()
    {
        if (!IsDragging())
            return;

        MoveToRealPosition(m_DraggingNumber);

        m_DraggingNumber.transform.localScale = Vector3.one;

        UIButton button = m_DraggingNumber.gameObject.GetComponentInChildren<UIButton>();
        button.RemoveInputDelegate(OnInput);

        m_DraggingNumber = null;
        m_DestinationNumber = null;
    }

    protected void OnInput(ref POINTER_INFO ptr)
    {
        switch (ptr.evt)
        {
            case POINTER_INFO.INPUT_EVENT.DRAG:
                OnDrag(ref ptr);
                break;

            case POINTER_INFO.INPUT_EVENT.RELEASE:
            case POINTER_INFO.INPUT_EVENT.TAP:
            case POINTER_INFO.INPUT_EVENT.RELEASE_OFF:
                OnRelease(ref ptr);
                break;
        }
    }

    protected void OnDrag(ref POINTER_INFO ptr)
    {
        Vector3 vDif = UtilityScript.CalculateRelativePos(ref ptr, m_DraggingNumber.gameObject, gameObject);
        // Pointer movements are accumulated, so direction and distance are measured from where the
        // drag began.
        m_vDifPos += vDif;

        DIRECTION direction = GetDirection(Vector3.zero, m_vDifPos);

        // direction lock. player can only drag on the direction he just initiated.
        Vector3 vFixedDif = Vector3.zero;

        Vector3 vPos;
        // With no neighbour in the dominant direction the number stays at its start position and
        // the destination is left as it was.
        if (m_NeighborNumbers[(int)direction] == null)
        {
            // null neighbors means its on the edge. 
            vPos = vFixedDif + m_vStartPos;
        }
        else
        {
            Vector3 vClampedDif = m_vDifPos;
            vClampedDif.x = Mathf.Clamp(vClampedDif.x, -m_vLimitPos.x, m_vLimitPos.x);
            vClampedDif.y = Mathf.Clamp(vClampedDif.y, -m_vLimitPos.y, m_vLimitPos.y);

            vFixedDif = vClampedDif;

            vPos = vFixedDif + m_vStartPos;
            // Locks the axis: a vertical drag keeps the start x, a horizontal one keeps the start
            // y.
            switch (direction)
            {
                case DIRECTION.UP:
                case DIRECTION.DOWN:
                    vPos.x = m_vStartPos.x;
                    break;

                case DIRECTION.RIGHT:
                case DIRECTION.LEFT:
                    vPos.y = m_vStartPos.y;
                    break;
            }

            // Example: if the view distance were (1, 1), accept is 0.4 and limit 0.75, so dragging
            // 0.5 to the right moves the number 0.5 and selects the right neighbour, while 0.3
            // clears the destination.
            if (Math.Abs(vFixedDif.x) > m_vAcceptPos.x || Math.Abs(vFixedDif.y) > m_vAcceptPos.y)
                m_DestinationNumber = m_NeighborNumbers[(int)direction];
            else
                m_DestinationNumber = null;
        }

        m_DraggingNumber.gameObject.transform.localPosition = vPos;
    }

    protected void OnRelease(ref POINTER_INFO ptr)
    {
        if (m_DestinationNumber != null)
        {
            ShiftTargets();

            CompleteUse();
        }
        else
        {
            CancelDrag();
        }
    }

    #endregion

    #region ShiftAnimation

    protected void ShiftTargets()
    {
        m_PlayerCardBase.SwapNumbers(m_DraggingNumber, m_DestinationNumber);

        // Target positions come from each number's m_Coord read after SwapNumbers; only the
        // dragged number's animation reports to OnShiftEnd.
        MoveToRealPosition(m_DraggingNumber, OnShiftEnd);
        MoveToRealPosition(m_DestinationNumber);
    }

    protected void MoveToRealPosition(PlayerCardNumber number, EZAnimation.CompletionDelegate callback)
    {
        AnimatePosition.Do(number.gameObject, EZAnimation.ANIM_MODE.To, PlayerCardBase.GetViewPosition(number.m_Coord), 
            new EZAnimation.Interpolator(EZAnimation.cubicOut), 0.5f, 0f, null, callback);
    }

    protected void MoveToRealPosition(PlayerCardNumber number)
    {
        MoveToRealPosition(number, null);
    }

    protected void OnShiftEnd(EZAnimation anim)
    {
        // Once the swap animation ends, the start position is set to the number's current location
        // and CancelDrag detaches the input delegate and resets the scales.
        if (IsDragging())
        {
            m_vStartPos = m_DraggingNumber.transform.localPosition;
            CancelDrag();
        }
    }

    #endregion

    #region Helpers

    protected Shift.DIRECTION GetDirection(Vector3 vStartPos, Vector3 vCurrentPos)
    {
        // The difference is start minus current, so a negative value means the pointer moved up or
        // right: for a drag of (0.1, 0.3) the y axis dominates and vDifY = -0.3 gives UP.
        float vDifX = vStartPos.x - vCurrentPos.x;
        float vDifY = vStartPos.y - vCurrentPos.y;

        float absvDifX = Math.Abs(vDifX);
        float absvDifY = Math.Abs(vDifY);

        if (absvDifY > absvDifX)
        {
            if (vDifY < 0)
                return DIRECTION.UP;
            else
                return DIRECTION.DOWN;
        }
        else if (absvDifX > absvDifY)
        {
            if (vDifX < 0)
                return DIRECTION.RIGHT;
            else
                return DIRECTION.LEFT;
        }

        // Equal magnitudes on both axes, including no movement, count as UP.
        return DIRECTION.UP;
    }

    public bool IsDragging()
    {
        return m_DraggingNumber != null;
    }

    #endregion
}
