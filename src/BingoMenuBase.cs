using UnityEngine;
using System.Collections;

/*
* This class is the father of all gui panels, in here are defined all basic method used
* for all panels.
*/
public class BingoMenuBase : BingoUIBase
{
    protected UIPanel selfPanel;

    public bool m_bShowSlotMachine = false;
    public Vector3 m_vSlotMachineFinalPos;
    protected static SlotMachine slotMachine;

    public bool m_bIsWake = false;

    [SerializeField]
    private BingoMenuMusic m_AudioSetting = new BingoMenuMusic();

    public UIPanel Panel
    {
        get { return selfPanel; }
    }

    //This function is called the first time this object is activated

    protected override void Start()
    {
        base.Start();

        selfPanel = gameObject.GetComponent<UIPanel>();

        m_AudioSetting.m_pMenu = this;

        //The panel is moved to the hide position
        selfPanel.gameObject.transform.localPosition = vHidePosition;

        // Deactivated one frame after Start, so every menu panel begins hidden.
        StartCoroutine(DisableOnWake());
    }

    protected IEnumerator DisableOnWake()
    {
        yield return null;
        gameObject.SetActiveRecursively(false);
    }

    protected virtual void OnEnable()
    {
        if (selfPanel)
        {
            selfPanel.AddTempTransitionDelegate(this.AfterEnable);
        }

        // No wake handling during the first second after a level load, while panels are being set
        // up and disabled.
        if (Time.timeSinceLevelLoad > 1.0f)
        {
            StartCoroutine(CheckWake());
        }
    }

    protected IEnumerator CheckWake()
    {
        yield return null;
        // Checked a frame later, so a panel enabled and disabled within one frame never counts as
        // awake.
        if (gameObject.active)
        {
            m_bIsWake = true;
            OnWake();
        }
    }
    protected virtual void OnWake()
    {
        m_AudioSetting.OnWake();
    }

    protected virtual void AfterEnable(UIPanelBase panel, EZTransition trans)
    {
    }

    protected virtual void OnDisable()
    {
        // OnSleep runs only for a panel that woke, so each OnSleep pairs with an OnWake.
        if (m_bIsWake)
        {
            m_bIsWake = false;
            OnSleep();
        }
    }

    protected virtual void OnSleep()
    {
        UIPanelBase pCurrent = GuiController.m_Instance.MenuManager.CurrentPanel;

        if (pCurrent != null)
        {
            BingoMenuBase pMenu = pCurrent.gameObject.GetComponent<BingoMenuBase>();

            // The sleep sound plays only if the incoming panel has no wake sound of its own. With
            // no current panel, nothing plays.
            if (pMenu != null && !pMenu.HasWakeAudio())
            {
                m_AudioSetting.OnSleep();
            }
        }
    }

    /*
        This function is used to open the this panel, just for the panel is focused, and
        it only open the the panel that is ready to be access.
    */
    public virtual void OpenPanel()
    {

        guiController.MenuManager.BringIn(selfPanel);
    }

    public virtual void OpenPanel(float fTime)
    {
        if(fTime <= 0)
        {
            OpenPanel();
        }
        else
        {
            // Cancels an earlier delayed open so only the latest delay applies; Invoke calls the
            // parameterless overload.
            CancelInvoke("OpenPanel");
            Invoke("OpenPanel", fTime);
        }
    }

    public bool HasWakeAudio()
    {
        return m_AudioSetting.m_AudioToPlayOnWake != null;
    }

    public bool HasSleepAudio()
    {
        return m_AudioSetting.m_AudioToPlayOnSleep != null;
    }

}
