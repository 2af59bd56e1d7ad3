/*
 * Shows a chat message in a speech balloon that grows from near-zero scale while sliding between
 * two fixed local positions, and shrinks back along the reverse path when hidden. The background
 * is sized to the text plus a border allowance computed from the background's border texels and
 * kept in a static field shared by every balloon. Until some balloon's Start has run, that
 * allowance is zero.
 */
using UnityEngine;


public class ChatBalloon : MonoBehaviour
{
    [SerializeField] private SpriteText m_LabelContent;
    [SerializeField] private BTButton m_ImageBackground;
    public AudioSource m_SoundToPlay;

    // Description:
    // Minimum balloon size
    protected static Vector2 m_vMinBalloonSize = new Vector3(0.8f, 0.7f); // Magical numbers. heuristic
    // Description:
    // Value to sum to the result height.
    protected static Vector2 m_vAdditionalSize = Vector2.zero;


    /// <summary>
    /// Show and hide use the same duration; hiding reverses both the position and the scale tweens.
    /// </summary>
    private static float m_fAnimDuration = 0.3f;
    /// <summary>
    /// Showing moves from the initial to the final local position; hiding swaps the two.
    /// </summary>
    private Vector3 m_vInitialPosition = new Vector3(-0.4f, 0.0f, -0.6f);
    private Vector3 m_vFinalPosition = new Vector3(-0.56f, 0.15f, -0.6f);


    public string sText
    {
        get {return m_LabelContent.Text;}
        set {m_LabelContent.Text = value;}
    }

    protected void Start()
    {
        // Zero means the allowance has not been computed yet. Once one balloon sets it, every
        // later balloon reuses that value instead of measuring its own borders.
        if (m_vAdditionalSize == Vector2.zero)
        {
            // The allowance is texel size times the two border widths, and likewise for the
            // heights. For example, 0.01 per texel with 20-texel borders on each side gives 0.4,
            // which is then halved to 0.2 in x, while y keeps three quarters.
            m_vAdditionalSize = new Vector2(
                ((m_ImageBackground.sizePerTexel.x * m_ImageBackground.topLeftBorder.x) +
                    (m_ImageBackground.sizePerTexel.x * m_ImageBackground.bottomRightBorder.x)),
                 ((m_ImageBackground.sizePerTexel.y * m_ImageBackground.topLeftBorder.y) +
                    (m_ImageBackground.sizePerTexel.y * m_ImageBackground.bottomRightBorder.y)));

            m_vAdditionalSize.x *= 0.5f;
            m_vAdditionalSize.y *= 0.75f;
        }
    }


    // Description:
    // Update the string to display
    // <param name="sText">The text to display</param>
    public void ShowMessage(string sText)
    {
        // The label must hold the new text before CalcSize reads its size.
        this.sText = sText;

        // Rescale the background image
        CalcSize();
        // Sizing runs first, so the background already fits the text when the grow tween starts.
        Animate(true, null);

        // Play a sound
        ClbSound.Play(m_SoundToPlay, SOUND_GROUP.Effects);
    }

    /// <summary>
    /// OnHide receives the position animation when it completes; fDelay postpones both tweens.
    /// </summary>
    public void HideMessage(EZAnimation.CompletionDelegate OnHide, float fDelay)
    {
        Animate(false, OnHide, fDelay);
    }

    public void HideMessage(EZAnimation.CompletionDelegate OnHide)
    {
        Animate(false, OnHide);
    }


    /// <summary>
    /// Scale and position tweens share the same duration and delay. Only the position tween carries
    /// Callback, so the completion handler runs once.
    /// </summary>
    protected void Animate(bool bShow, EZAnimation.CompletionDelegate Callback, float fDelay)
    {
        Vector3 vInitialPosition = new Vector3();
        Vector3 vFinalPosition = new Vector3();
        Vector3 vFromScale = new Vector3();
        Vector3 vToScale = new Vector3();
        if (bShow)
        {
            vInitialPosition = m_vInitialPosition;
            vFinalPosition = m_vFinalPosition;
            vFromScale = Defs.Vector3AlmostZero;
            vToScale = Vector3.one;
        }
        else
        {
            vInitialPosition = m_vFinalPosition;
            vFinalPosition = m_vInitialPosition;
            vFromScale = Vector3.one;
            vToScale = Defs.Vector3AlmostZero;            
        }

        AnimateScale.Do(gameObject, EZAnimation.ANIM_MODE.FromTo, vFromScale, vToScale,
            new EZAnimation.Interpolator(EZAnimation.cubicOut), m_fAnimDuration, fDelay, null, null);

        AnimatePosition.Do(gameObject, EZAnimation.ANIM_MODE.FromTo, vInitialPosition, vFinalPosition,
            new EZAnimation.Interpolator(EZAnimation.cubicOut), m_fAnimDuration, fDelay,
            null, Callback);
    }

    protected void Animate(bool bShow, EZAnimation.CompletionDelegate Callback)
    {
        Animate(bShow, Callback, 0.0f);
    }

    // Description:
    // Rescale background image
    protected void CalcSize()
    {
        // Get the text size and sum the additional size.
        Vector2 vSize = m_LabelContent.GetSize();

        // Text size plus the border allowance, then raised per axis to at least 0.8 by 0.7. For
        // example, a 0.3 by 0.2 label with a 0.2 by 0.15 allowance gives 0.5 by 0.35, which
        // becomes 0.8 by 0.7.
        Vector2 vNewSize = vSize + m_vAdditionalSize;
        // Crop the size to avoid too short balloons
        vNewSize = Vector2.Max(vNewSize, m_vMinBalloonSize);

        m_ImageBackground.SetSize(vNewSize.x, vNewSize.y);
    }
}
