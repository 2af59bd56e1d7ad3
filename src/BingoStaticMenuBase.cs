/*
 * Slides ObjectToShow between StartPos and RealFinalPos with the ease chosen in the inspector.
 * When hidden, Show first jumps x to the target so only y and z animate, then activates the panel.
 * Hide animates back to the start y and z while keeping the current x. bVisible keeps Hide from
 * running twice; OnShow and OnHide are hooks for subclasses.
 */
using UnityEngine;

public class BingoStaticMenuBase : BingoUIBase
{
    protected GameObject selfPanel;
    
    [SerializeField]
    protected GameObject ObjectToShow;

    public float AnimationDuration;
    public Vector3 StartPos;
    public Vector3 FinalPos;
    [HideInInspector]
    public Vector3 RealFinalPos;
    public EZAnimation.EASING_TYPE EaseType;

    protected bool bVisible;

    protected EZAnimation.Interpolator Interpolator;

    protected override void Start()
    {
        base.Start();

        bVisible = false;

        selfPanel = (gameObject.GetComponent<UIPanel>()).gameObject;

        //The object is put to its start position to hide it
        ObjectToShow.transform.localPosition = StartPos;

        Interpolator = EZAnimation.GetInterpolator(EaseType);        
    }
 
    public virtual void Show()
    {
        if(bVisible == false)
        {
            Vector3 pos = ObjectToShow.transform.localPosition;
            pos.x = RealFinalPos.x;
            ObjectToShow.transform.localPosition = pos;
        }

        selfPanel.SetActiveRecursively(true);

        // If the object already sits at RealFinalPos nothing animates and bVisible is left
        // unchanged, so a later Hide may do nothing.
        if(ObjectToShow.transform.localPosition != RealFinalPos)
        {
            bVisible = true;
            AnimatePosition.Do(ObjectToShow, EZAnimation.ANIM_MODE.To, RealFinalPos, Interpolator,
                    AnimationDuration, 0, null, OnShow);
        }
    }
 
    public virtual void Hide()
    {
        if(bVisible)
        {
            bVisible = false;
            // Only y and z return to StartPos; x stays where Show placed it.
            AnimatePosition.Do(ObjectToShow, EZAnimation.ANIM_MODE.To, 
                new Vector3(ObjectToShow.transform.localPosition.x, StartPos.y, StartPos.z), 
                    Interpolator, AnimationDuration, 0, null, OnHide);
        }
    }
 
    protected virtual void OnShow(EZAnimation anim)
    {
    }
 
    protected virtual void OnHide(EZAnimation anim)
    {
    }
 
    protected virtual void OnClick()
    {
    }
}
