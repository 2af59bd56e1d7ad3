/*
 * Shows a panel with the description of a chosen power-up, fading it in and out. The public
 * overload stores the power-up and schedules the parameterless overload by name 0.1 seconds later.
 * That overload reads the description and passes it to SetTutorialText, which either fades the
 * panel in with the text or, for empty text, fades it out and deactivates the object when the fade
 * ends.
 */
using System;
using System.Collections;
using UnityEngine;

public class PowerupTutorial : BingoGameComponentBase
{
    private PowerUpBase m_PowerupToShow = null;
    public UIButton m_TutorialPanel = null;

    private float m_fAnimDuration = 0.5f;

    public override IEnumerator Init()
    {
        base.Init();
        SetVisible(false);
        return null;
    }

    public override IEnumerator Deinit()
    {
        SetVisible(false);
        return base.Deinit();
    }

    public void SetPowerupTutorial(PowerUpBase powerup)
    {
        m_PowerupToShow = powerup;

        // Cancelling first means repeated calls inside 0.1 seconds leave a single pending update,
        // which shows only the last stored power-up.
        CancelInvoke("SetPowerupTutorial");
        Invoke("SetPowerupTutorial", 0.1f); // to not show when changing card for the same powerup
    }

    protected void SetPowerupTutorial()
    {
        string sText = string.Empty;
        // A null power-up yields empty text, which hides the panel.
        if (m_PowerupToShow != null)
            sText = m_PowerupToShow.GetDescription();

        SetTutorialText(sText);
    }

    public void SetTutorialText(string sText)
    {
        if (!sText.Equals(string.Empty))
        {
            AnimateShow();
            m_TutorialPanel.Text = sText;
        }
        else
        {
            AnimateHide();
        }
    }

    /* animation methods */
    protected void AnimateShow()
    {
        Show();

        FadeSprite.Do(m_TutorialPanel.spriteMesh.sprite, EZAnimation.ANIM_MODE.By, new Color(1f, 1f, 1f, 0f), Color.white, new EZAnimation.Interpolator(EZAnimation.linear), 
            m_fAnimDuration, 0f);
        UtilityScript.FadeTextTo(m_TutorialPanel.spriteText, m_TutorialPanel.color.a, 1f, m_fAnimDuration);
    }

    protected void AnimateHide()
    {
        FadeSprite.Do(m_TutorialPanel.spriteMesh.sprite, EZAnimation.ANIM_MODE.To, new Color(1f, 1f, 1f, 0f), new EZAnimation.Interpolator(EZAnimation.linear), m_fAnimDuration, 0f, null, Hide);
        UtilityScript.FadeTextTo(m_TutorialPanel.spriteText, m_TutorialPanel.color.a, 0f, m_fAnimDuration);
    }

    /* low level methods */
    protected void SetVisible(bool bVisible)
    {
        gameObject.SetActiveRecursively(bVisible);
    }

    protected void Show()
    {
        SetVisible(true);
    }

    /// <summary>
    /// Takes an EZAnimation so it can serve as the completion callback of the hide fade.
    /// </summary>
    protected void Hide(EZAnimation anim)
    {
        SetVisible(false);
    }
}
