/*
 * Shows completed achievements one at a time in a panel that slides into view and back out.
 * AddCompletedAchievement queues an item and starts the ShowNextAchievement coroutine if none is
 * running. That coroutine dequeues an item, slides it in, waits and hides it. The slide-out
 * callback restarts the coroutine, which shows the next item or deactivates the content once the
 * queue is empty. Start registers the component in Achievement.Instance, so it must run before
 * Achievement.AddCompleted is called.
 */
using UnityEngine;
using System.Collections;

public struct AchievementItem
{
    public string m_sDescription;
    public string m_sImageURL;

    public AchievementItem(string sDescription, string sImageURL)
    {
        m_sDescription = sDescription;
        m_sImageURL = sImageURL;
    }
}

public class AchievementGui : MonoBehaviour
{
    /// <summary>
    /// Seconds an item stays fully shown.
    /// </summary>
    private const float ACHIEVEMENT_DURATION = 5.0f;
    private const float ANIMATION_DURATION = 0.6f;

    public Lokaki m_AchievementDescription;
    public GameObject m_AchievementImage;
    public Texture m_DefaultTexture;

    protected bool m_bUpdating = false;
    protected bool m_bAnimating = false;
    /// <summary>
    /// FIFO queue: ShowAchievement takes index 0, so items appear in the order they were added.
    /// </summary>
    protected ArrayList m_lAchievementItem = new ArrayList();

    protected Vector3 m_vStartPos = new Vector3(0.0f, -10.0f, 0.0f);

    protected void Start()
    {
        // A previously registered component is destroyed, so Achievement.AddCompleted reaches only
        // the newest GUI.
        if (((bool)Achievement.Instance) == true)
        {
            Destroy(Achievement.Instance);
        }
        Achievement.Instance = this;

        // position the achievement below the view field of the camera
        transform.localPosition = m_vStartPos;

        SetContentActive(false);
    }
	
    protected IEnumerator ShowNextAchievement()
    {
        if (m_lAchievementItem.Count > 0)
        {
			if (m_bUpdating != true)
			{
            	m_bUpdating = true;
				SetContentActive(true);
			}
            ShowAchievement();
            // With 5.0 and 0.6 the hide starts 5.6 s after the slide-in begins, leaving about 5 s
            // fully visible.
            yield return new WaitForSeconds(ACHIEVEMENT_DURATION + ANIMATION_DURATION);
            HideAchievement();
        }
        else
        {
            // Resetting the flag lets the next AddCompletedAchievement start a fresh coroutine.
            m_bUpdating = false;
			SetContentActive(false);
			m_lAchievementItem.Clear();
        }
    }
	
    public void AddCompletedAchievement(string sDescription, string sImageURL)
    {
        m_lAchievementItem.Add(new AchievementItem(sDescription, sImageURL));
        // While a cycle runs, the item just waits; the hide callback restarts the coroutine and
        // picks it up.
        if (m_bUpdating == false)
        {
            StartCoroutine(ShowNextAchievement());
        }
    }

    protected void ShowAchievement()
    {
        m_bAnimating = true;

        AchievementItem item;
        item = (AchievementItem)m_lAchievementItem[0];
        m_lAchievementItem.RemoveAt(0);

        m_AchievementDescription.Text = item.m_sDescription;
		
		UtilityWWW.AddToList(new ImageToDownload(m_AchievementImage, item.m_sImageURL, null, m_DefaultTexture));
		
        // animate in
        AnimatePosition.Do(gameObject, EZAnimation.ANIM_MODE.FromTo, m_vStartPos, Vector3.zero, EZAnimation.cubicOut,
            ANIMATION_DURATION,
            0,
            null,
            OnShowAchievement
        );
    }

    protected void HideAchievement()
    {
        // The flag stays set from the slide-in start until it finishes, and again from the
        // slide-out until the next slide-in ends, so clicks in those windows are ignored.
        if (true == m_bAnimating)
        {
            return;
        }
        m_bAnimating = true;

        // animate out
        AnimatePosition.Do(gameObject, EZAnimation.ANIM_MODE.To, m_vStartPos, EZAnimation.cubicIn,
            ANIMATION_DURATION,
            0,
            null,
            OnHideAchievement
        );
    }

    protected void OnShowAchievement(EZAnimation anim)
    {
        m_bAnimating = false;
    }
    protected void OnHideAchievement(EZAnimation anim)
    {
        // After a click-triggered hide, the old coroutine is still waiting; stopping it keeps it
        // from later hiding the next item early.
        StopAllCoroutines();
        StartCoroutine(ShowNextAchievement());
    }

    protected void SetContentActive(bool bActive)
    {
        // Only the first child is toggled, so the root object stays active and can keep running
        // coroutines.
        transform.GetChild(0).gameObject.SetActiveRecursively(bActive);
    }

    protected void OnClick()
    {
        HideAchievement();
    }
}
