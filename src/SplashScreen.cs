/*
 * Plays a splash slideshow. Open stores an end callback and calls Show, which fades from black
 * into image m_iImageCount. Once every state has been shown, Show instead hides the images and
 * runs the callback. Show schedules Next, and Next advances the counter and fades back to black.
 * The completion of that fade calls Show again, so the loop keeps cycling until the counter passes
 * the last state.
 */
#define GENERALTEST_ENABLED

using UnityEngine;

public class SplashScreen : BingoUIBase
{
    const float fAnimDuration = 0.5f;

	public UIStateToggleBtn ImagesToShow;
	private int m_iImageCount;
	
    protected OnSplashEnd m_CallBack;
	
	public UIButton FrontImage;
	public float Interval;
	
	protected override void Start()
	{
		base.Start();
		
		gameObject.transform.localPosition = new Vector3(0.0f,0.0f,10.0f);
		
		m_iImageCount = 0;
		
		ImagesToShow.transform.localPosition = vHidePosition;
	}

    public void SetEndDelegate(OnSplashEnd callback)
    {
        m_CallBack = callback;
    }

    public void Open(OnSplashEnd callback)
    {
        SetEndDelegate(callback);
        Show(null);
    }
	
	public void Show(EZAnimation anim)
	{
		if(IsAtLastImage())
		{

			ImagesToShow.transform.localPosition = vHidePosition;
            if (m_CallBack != null)
            {
                m_CallBack();
            }
		}
		else
		{
			ImagesToShow.transform.localPosition = Vector3.zero;
			
			FrontImage.transform.localPosition = new Vector3(0.0f,0.0f,-2.0f);
			ImagesToShow.SetState(m_iImageCount);
			
			// Subtracting fAnimDuration makes the fade-out started by Next end right at Interval.
			// For example, Interval 3 calls Next at 2.5 s and adds a 0.5 s fade.
			Invoke("Next",Interval - fAnimDuration);
		}
		
	    FadeSprite.Do( FrontImage.spriteMesh.sprite, EZAnimation.ANIM_MODE.FromTo, new Color(0,0,0,1), new Color(0,0,0,0) , EZAnimation.linear, fAnimDuration, 0.0f, null, null );
	}
	
	
	private void Next()
	{
        EZAnimation.CompletionDelegate d = Show;
		m_iImageCount++;
		FadeSprite.Do( FrontImage.spriteMesh.sprite, EZAnimation.ANIM_MODE.To, new Color(0,0,0,1), EZAnimation.linear, fAnimDuration, 0.0f, null, d );
	}
	
	private bool IsAtLastImage()
	{
		// The count reaches states.Length after the last image, so three states give images 0, 1
		// and 2 before the callback runs.
		return m_iImageCount >= ImagesToShow.states.Length;
	}
}
