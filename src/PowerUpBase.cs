/*
 * Shared behaviour for power-ups: a quantity shown on a label, an active flag mirrored into the
 * shared PowerupController, scale animations for activation, and a list of spawned objects to
 * clean up. Toggling switches between active and inactive. Subclasses call CompleteUse after
 * acting, which deactivates, spends one unit and refreshes the bingo button. The controller and
 * menu references are static, so every power-up uses the ones the first Start found.
 */
using System.Collections;
using UnityEngine;

public abstract class PowerUpBase : MonoBehaviour {
    public GameObject ObjectToAnim;

    [SerializeField]
    private SpriteText m_LabelQuantity;
    private int m_iQuantity;

    public AudioSource m_SoundToPlayOnComplete;

    /// <summary>
    /// Static, so each Start overwrites it with its own object's scale, and all power-ups share the
    /// last value written.
    /// </summary>
    protected static Vector3 m_vNormalSize;

    public static PowerupController powerupController;

    private bool m_bIsInUse;

    public static GamePlayMenu gamePlayMenu;

    protected int m_iDescriptionTextLokakiId = -1;

    public int iQuantity {
        get {
            return m_iQuantity;
        }
        set {
            m_iQuantity = value;
            m_LabelQuantity.Text = value.ToString();
        }
    }

    private ArrayList m_CreatedObjects = new ArrayList();

    protected static float m_fSizeScale = 1.15f;

    protected virtual void Start() {
        if (powerupController == null) {
            // Expects the controller on the grandparent and the menu somewhere under the
            // controller's parent.
            powerupController = transform.parent.parent.gameObject.GetComponent<PowerupController>();
            if (gamePlayMenu == null) {
                gamePlayMenu = powerupController.transform.parent.GetComponentInChildren<GamePlayMenu>();
            }
        }
        m_vNormalSize = ObjectToAnim.gameObject.transform.localScale;
    }
    
    public bool HasQuantity(){
        return iQuantity > 0;
    }

    public virtual bool IsInUse() {
        return m_bIsInUse;
    }

    protected static bool IsUsingPoweup() {
        return powerupController.bHasPowerupInUse;
    }

    protected virtual void OnClick() {
    }

    public void ToggleActive() {
        if (m_bIsInUse) {
            Deactive();
        }
        else{
            Active();
        }
    }

    public virtual void Active() {
        powerupController.m_PowerupInUse = this;
        m_bIsInUse = true;
        OnActiveAnimation();
    }

    public virtual void Deactive() {
        powerupController.m_PowerupInUse = null;
        m_bIsInUse = false;
        OnDeactiveAnimation();
    }

    public virtual void CompleteUse() {
        Deactive();
        // Deactivates before spending, so the controller has already cleared its in-use power-up.
        iQuantity--;
        gamePlayMenu.UpdateBingoButtonState();
        ClbSound.Play(m_SoundToPlayOnComplete, SOUND_GROUP.CLIP);
    }

    protected virtual void OnActiveAnimation() {
        // Ending the running animation first keeps grow and shrink from overlapping. Activation
        // grows to 1.15 times the normal size over 0.5 seconds.
        if (animateScale != null) {
            animateScale.End();
        }
        animateScale = AnimateScale.Do(ObjectToAnim, EZAnimation.ANIM_MODE.To,
            m_vNormalSize * m_fSizeScale, new EZAnimation.Interpolator(EZAnimation.elasticOut), 0.5f, 0f, null, null);
    }

    protected virtual void OnDeactiveAnimation() {
        if (animateScale != null) {
            animateScale.End();
        }
        animateScale = AnimateScale.Do( ObjectToAnim, EZAnimation.ANIM_MODE.To,
            m_vNormalSize, new EZAnimation.Interpolator(EZAnimation.linear), 0.25f, 0f, null, null);
    }

    public virtual void DoAction(PlayerCardBase playerCardBase, PlayerCardNumber number) {
    }

    public virtual string GetDescription() {
        return Lokaki.GetText(m_iDescriptionTextLokakiId);
    }

    protected void AddObject(GameObject go) {
        m_CreatedObjects.Add(go);
    }

    public virtual void Init() { }

    public virtual void DestroyCreatedObjects() {
        foreach (GameObject go in m_CreatedObjects) {
            // The Unity truth test skips objects that were already destroyed elsewhere.
            if (go) {
                Destroy(go);
            }
        }
        m_CreatedObjects = new ArrayList();
    }

    private AnimateScale animateScale;

    public void AddQuantity(EZAnimator anim) {
        iQuantity++;
    }
}
