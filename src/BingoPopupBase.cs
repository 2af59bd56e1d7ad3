/*
 * Base for popups shown through PopupController. Show activates the object and scales it from
 * m_vInitialSize to full size, Hide scales it back, and the animating flag rejects overlapping
 * calls until the animation callback clears it. OnHide re-enables input, deactivates the object
 * and parks it at vHidePosition; modal popups also fade their shadow and return it to the pool.
 */
using UnityEngine;

public class BingoPopupBase : BingoUIBase
{
    [HideInInspector]
    public UIButton m_Shadow;

    /// <summary>
    /// Set by Show and Hide and cleared only in OnShow and OnHide, so a call made mid-animation
    /// returns false and does nothing.
    /// </summary>
    private bool m_bIsAnimating;

    protected bool IsAnimating
    {
        get { return m_bIsAnimating; }
    }

    public bool bModal = true;

    public void Log(string msg)
    {
        Defs.Log("[BingoPopupBase] " + msg);
    }

    protected override void Start()
    {
        base.Start();

        m_bIsAnimating = false;
    }

    protected virtual Vector3 m_vInitialSize
    {
        // Popups grow from a near-zero scale; subclasses may override the start size.
        get { return Defs.Vector3AlmostZero; }
    }

    public virtual void OpenPanel()
    {
        PopupController.ShowPopupMenu(this);
    }

    public void OpenPanel(float fTime)
    {
        // Replaces any pending delayed open, so only the last requested delay takes effect.
        CancelInvoke("OpenPanel");
        Invoke("OpenPanel", fTime);
    }

    public bool ClosePanel()
    {
        return PopupController.ClosePopup(this);
    }

    public bool Show()
    {
        if (false == m_bIsAnimating)
        {
            gameObject.SetActiveRecursively(true);

            m_bIsAnimating = true;
            DoShowAnimation();
            return true;
        }

        return false;
    }

    public bool Hide()
    {
        if(m_bIsAnimating == false)
        {
            m_bIsAnimating = true;
            DoHideAnimation();
            return true;
        }

        return false;
    }

    protected virtual void DoShowAnimation()
    {
        gameObject.transform.localScale = m_vInitialSize;

        AnimateScale.Do(gameObject, EZAnimation.ANIM_MODE.To, Vector3.one, EZAnimation.quarticOut, 0.3f, 0f, null
            , OnShow);
    }

    protected virtual void DoHideAnimation()
    {
        AnimateScale.Do(gameObject, EZAnimation.ANIM_MODE.To, m_vInitialSize, EZAnimation.backIn, 0.6f, 0f, null
            , OnHide);
    }

    protected virtual void OnShow(EZAnimation anim)
    {
        m_bIsAnimating = false;

        // Input is turned back on when the scale-in finishes.
        guiController.EnableInput();
    }

    protected virtual void OnHide(EZAnimation anim)
    {
        Log("OnHide 01");
        m_bIsAnimating = false;

        Log("OnHide 1");
        guiController.EnableInput();

        Log("OnHide 2");
        if (gameObject != null)
        {
            gameObject.SetActiveRecursively(false);

            Log("OnHide 3");
            gameObject.transform.localPosition = vHidePosition;

            Log("OnHide 4");
        }

        // Modal popups fade the shadow to transparent over 0.25 s and then despawn it; m_Shadow
        // must be set for them.
        if(bModal)
        {
            FadeSprite.Do(m_Shadow.spriteMesh.sprite, EZAnimation.ANIM_MODE.To, new Color(0f, 0f, 0f, 0f), EZAnimation.linear, 0.25f, 0f, null
                    , OnShadowFadeOut);

            Log("OnHide 5");
        }

        Log("BingoPopupBase.OnHide FIM");
    }

    protected void OnShadowFadeOut(EZAnimation anim)
    {
        PopupController.GetBackgroundsPool().Despawn(m_Shadow.gameObject);
    }
}
