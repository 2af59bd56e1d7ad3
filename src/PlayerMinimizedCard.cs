/*
 * A miniature card view that sends its clicks to its CardControllerBase and supplies a fixed 0.18
 * by 0.18 interval to its base class.
 */
using UnityEngine;

public class PlayerMinimizedCard : MinimizedCardBase {
    [HideInInspector]
    public CardControllerBase m_Controller;

    public UIButton m_BuyButton;

    protected override Vector2 m_vInterval {
        get {
            return new Vector2(0.18f, 0.18f);
        }
    }

    [HideInInspector]
    public int m_iIndex;

    protected void OnClick() {
        m_Controller.OnClickMiniCard(this);
    }

    protected void OnClickBuy() {
    }
}
