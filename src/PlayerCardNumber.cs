/*
 * A card cell view that forwards a click to its parent card only when it is a bonus whose ball has
 * been drawn.
 */
using UnityEngine;

public class PlayerCardNumber : CardNumberBase {
    public SpriteText m_LabelNumber;

    public int m_iNumber;
    public PlayerCardBase m_ParentCard;

    protected void Start() {
    }

    public void OnClick() {
        if (IsBonus() && GamePlayMenu.GetInstance().BallHasDrawn(m_iNumber)) {
            m_ParentCard.OnNumberClick(this);
        }
    }
}
