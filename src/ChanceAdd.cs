/*
 * Puts a bonus badge on card numbers while this power-up is active. A click toggles activation
 * through the base class. DoAction then clones the hidden m_BonusObject template onto an eligible
 * number, records the pair in m_vNumbersAffected and spends one use. When CheckNumberDrawn is
 * given a number, the matching badge plays the reverse animation and is destroyed after a delay.
 * Init and DestroyCreatedObjects both empty the tracking list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ChanceAdd : PowerUpBase {
    /// <summary>
    /// Badge offset inside a number cell, as a fraction of the cell spacing: with the 1.15 by 1
    /// spacing it is (0.4025, -0.35).
    /// </summary>
    public static Vector3 m_vBonusObjectPos = new Vector3(PlayerCardBase.m_vViewDistance.x * 0.35f, PlayerCardBase.m_vViewDistance.y * -0.35f); 
    public GameObject m_BonusObject;

    protected ArrayList m_vNumbersAffected;

    Vector3 m_vInitSize, m_vFinalSize;
    Color m_cInitColor, m_cFinalColor;

    float m_fAnimDuration = 0.3f;

    protected override void Start() {
        base.Start();
        this.m_iDescriptionTextLokakiId = 91;
        UtilityScript.SetGameObjectVisible(m_BonusObject, false);
    }

    protected void Awake() {
        // Awake reads the template's scale before Start hides it. The show animation starts 2.5
        // times larger and fully transparent, then settles at the template's own scale in opaque
        // white.
        m_vInitSize = m_BonusObject.transform.localScale * 2.5f;
        m_vFinalSize = m_BonusObject.transform.localScale;
        m_cInitColor = new Color(1f, 1f, 1f, 0f);
        m_cFinalColor = Color.white;
    }

    protected override void OnClick() {
        base.OnClick();
        ToggleActive();
    }

    public override void Init() {
        base.Init();
        this.m_BonusObject.SetActiveRecursively( false);
        m_vNumbersAffected = new ArrayList();
    }

    public override void DestroyCreatedObjects() {
        base.DestroyCreatedObjects();
        m_vNumbersAffected = new ArrayList();
    }

    public override void DoAction(PlayerCardBase playerCardBase, PlayerCardNumber number) {
        base.DoAction(playerCardBase, number);
        if (IsNumberBonusable(number)) {
            GameObject bonusObject = (GameObject)Instantiate(m_BonusObject);
            AffectedNumber obj = new AffectedNumber( number, bonusObject);

            AddObject(bonusObject);

            m_vNumbersAffected.Add(obj);

            // Parenting the badge to the number makes it move with that number. The positive x and
            // negative y offset puts it toward the cell's lower right.
            bonusObject.transform.parent = number.transform;
            bonusObject.transform.localPosition = m_vBonusObjectPos;

            CompleteUse();
            AnimateBonus(bonusObject,true);
        }
    }

    protected bool IsNumberBonusable(PlayerCardNumber number) {
        // Only Normal or Bonus numbers qualify, and only when no recorded entry already refers to
        // this number. Every other state returns false.
        switch (number.GetState()) {
            case BallData.STATES.Normal: 
            case BallData.STATES.Bonus: 
                bool bAffected = false;
                foreach (AffectedNumber obj in m_vNumbersAffected) {
                    if (obj.number == number) {
                        bAffected = true;
                        break;
                    }
                }
                if (bAffected) return false;
                else return true;
        }
        return false;
    }

    protected void AnimateBonus(GameObject go, bool bShow) {
        Vector3 initScale, finalScale;
        Color initColor, finalColor;
        EZAnimation.Interpolator interpolator;
        if (bShow) {
            initScale = m_vInitSize;
            finalScale = m_vFinalSize;
            initColor = m_cInitColor;
            finalColor = m_cFinalColor;
            interpolator = new EZAnimation.Interpolator(EZAnimation.quarticIn);
        }
        else {
            initScale = m_vFinalSize;
            finalScale = m_vInitSize;
            initColor = m_cFinalColor;
            finalColor = m_cInitColor;
            interpolator = new EZAnimation.Interpolator(EZAnimation.quarticOut);
        }


        AnimateScale.Do( go, EZAnimation.ANIM_MODE.FromTo,
                initScale, finalScale, interpolator, m_fAnimDuration, 0f, null, null);
        // The fade targets the sprite of the first UIButton found under the badge, so the badge
        // must contain one.
        FadeSprite.Do( go.GetComponentInChildren<UIButton>().spriteMesh.sprite, EZAnimation.ANIM_MODE.FromTo,
                initColor, finalColor, interpolator, m_fAnimDuration, 0f, null, null);
    }

    protected void IncreaseChance(PlayerCardNumber number) {
    }

    public void CheckNumberDrawn(PlayerCardNumber number) {
        foreach (AffectedNumber a in m_vNumbersAffected) {
            if (a.number == number) {
                AnimateBonus(a.bonusObject, false);
                // Destruction waits 0.8 seconds, the 0.3 second animation plus 0.5, so the hide
                // animation can finish first.
                Destroy(a.bonusObject, m_fAnimDuration + 0.5f);
                // Returning right after Remove stops the foreach from stepping over the changed
                // list. Only the first matching entry is handled.
                this.m_vNumbersAffected.Remove(a);
                return;
            }
        }
    }
}

public struct AffectedNumber {
    public PlayerCardNumber number;
    public GameObject bonusObject;

    public AffectedNumber( PlayerCardNumber number, GameObject go) {
        this.number = number;
        this.bonusObject = go;
    }
}
