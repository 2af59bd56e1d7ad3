/*
 * Runs a small slot machine made of several reels. StartPlay picks a shared target item, starts
 * the reels one after another and later stops them one by one through CheckStop, and OnFinish
 * reports the end to a delegate. WonSomething checks whether all reels show the same item and, if
 * so, pays gold or adds an item looked up in m_iItemListMap, then plays a win animation. That
 * animation chains through StopWonAnimation, OnShineFinish and OnWonAnimationFinish, and at the
 * end either restarts play, if StartPlay was called during it, or calls the won-animation
 * delegate.
 */
using UnityEngine;

public class SmallSlotMachine : MonoBehaviour 
{
    private const int VITEM_BINGO_GOLD_1 = 30;
    private const int VITEM_BINGO_GOLD_2 = 60;
    private const int VITEM_BINGO_GOLD_3 = 90;

    public SlotMachineItemBehaviour[] pItemList;
    public int iItemPackColumn;
    public SlotMachineItemBehaviour pAnimationSlot;
    public GameObject pWinShine;
    public AudioSource m_WinningSound;

    public delegate void OnFinishDelegate();
    public delegate void OnFinishWonAnimation();

    private bool bEnabled;
    private int iStartedSlotItemID;
    private bool bWonAnimation;
    private bool bStartAfterAnimation;
    public OnFinishDelegate pFinishDelegate;
    private OnFinishWonAnimation m_pOnFinishWonAnimationDelegate;

    /// <summary>
    /// Prizes indexed by item pack column (row) and mirrored reel item id (column); entries equal
    /// to one of the three gold constants pay that much money, and the others are item ids for the
    /// inventory.
    /// </summary>
    private int[,] m_iItemListMap = new int[6, 8]
        {               
                /*0*/{102,  VITEM_BINGO_GOLD_2,  101, VITEM_BINGO_GOLD_2,  100, VITEM_BINGO_GOLD_1,  103, VITEM_BINGO_GOLD_3  }//pack uno
              /*1*/,{111,  VITEM_BINGO_GOLD_3,  110, VITEM_BINGO_GOLD_3,  113, VITEM_BINGO_GOLD_2,  112, VITEM_BINGO_GOLD_1  }//pack dos
              /*2*/,{122,  VITEM_BINGO_GOLD_2,  121, VITEM_BINGO_GOLD_2,  120, VITEM_BINGO_GOLD_3,  123, VITEM_BINGO_GOLD_1  }//pack Three
              /*3*/,{133,  VITEM_BINGO_GOLD_2,  132, VITEM_BINGO_GOLD_2,  131, VITEM_BINGO_GOLD_1,  130, VITEM_BINGO_GOLD_2  }//pack four
              /*4*/,{143,  VITEM_BINGO_GOLD_1,  142, VITEM_BINGO_GOLD_1,  141, VITEM_BINGO_GOLD_2,  140, VITEM_BINGO_GOLD_3  }//pack five
              /*5*/,{152,  VITEM_BINGO_GOLD_3,  151, VITEM_BINGO_GOLD_3,  150, VITEM_BINGO_GOLD_1,  153, VITEM_BINGO_GOLD_2  }//pack six          
        };

    public int iForceWinID = -1;
    /// <summary>
    /// Static timings in seconds, shared by every instance: the delay before the first stop check,
    /// the interval between stop checks, and the delay between reel starts.
    /// </summary>
    public static float fSpinningTime = 1.3f;
    public static float fSpinningTimeSpaceStop = 0.3f;
    public static float fSpinningTimeSpace = 0.5f;

    /// <summary>
    /// Win chance in tenths, compared with a draw from 0 to 9, so 5 gives a forced target half the
    /// time.
    /// </summary>
    public static int iChanceToWin = 5; //0 a 10

    public void Update()
    {
        if (pWinShine.active)
        {
            pWinShine.transform.localScale = pWinShine.transform.localScale;
        }
    }

    public void SetOnFinishDelegate(OnFinishDelegate pDelegate)
    {
        pFinishDelegate = pDelegate;
    }

    public void SetOnFinishWonAnimationDelegate(OnFinishWonAnimation pDelegate)
    {
        m_pOnFinishWonAnimationDelegate = pDelegate;
    }

	// Use this for initialization
	public void Initialize () 
    {
        //find new item column diferent than actual column        
        int iDebug = 0;
        int iItemPackColumnNew;
        do
        {
            // Draws a column from 0 to 5 that differs from the current one; after 32 draws the
            // last one is kept even if it matches.
            iItemPackColumnNew = UnityEngine.Random.Range(0, 6);
            if (iDebug > 30)
            {
                break;
            }
            iDebug++;
        } while (iItemPackColumn == iItemPackColumnNew);
        iItemPackColumn = iItemPackColumnNew;

        foreach (SlotMachineItemBehaviour pItem in this.pItemList)
        {
            if (pItem)
            {
                // Every reel shows the same column.
                pItem.SetColumn(iItemPackColumn);
            }
        }

        this.SetShineVisible(false);
	}

    public void StartPlay()
    {
        //if we are running do nothing 
        if (bEnabled) return;
        //if animation running wait it end and then start play
        if (bWonAnimation)
        {
            // StopWonAnimation runs before the restart flag is set, so the shrink starts now; the
            // flag then makes the timed 3-second call return early and lets OnWonAnimationFinish
            // restart play.
            this.StopWonAnimation();
            this.bStartAfterAnimation = true;
            return;
        }

        // Marked as running only after the early returns; calls made while running, or during the
        // win animation, start nothing new.
        bEnabled = true;
        SetForceWinID();
        iStartedSlotItemID = 0;
        this.StartSLotMachineItem();
        this.Invoke("CheckStop", fSpinningTime);
    }

    private void SetForceWinID()
    {
        int pValue = UnityEngine.Random.Range(0, 10);        

        // On a win draw, the target is a random id from 0 to 6 (upper bound exclusive); otherwise
        // -1 means no target, and each reel stops wherever it slows down.
        if (pValue < SmallSlotMachine.iChanceToWin)
        {
            //generate id to win
            pValue = UnityEngine.Random.Range(0, 7);
        }
        else
        {
            pValue = -1;
        }

        this.iForceWinID = pValue;
    }

    public void StartSLotMachineItem()
    {
        if (pItemList.Length < 0) return;

        SlotMachineItemBehaviour pSlotMachineItem = (SlotMachineItemBehaviour)pItemList.GetValue(iStartedSlotItemID);
        if (!pSlotMachineItem) return;

        // All reels receive the same target.
        pSlotMachineItem.StartSpin(this.iForceWinID);

        iStartedSlotItemID++;
        // Schedules the next reel, so with 3 reels and the default spacing they start at 0, 0.5
        // and 1 seconds.
        if (iStartedSlotItemID < pItemList.Length)
        {
            Invoke("StartSLotMachineItem", fSpinningTimeSpace);
        }
    }

    public void CheckStop()
    {
        foreach (SlotMachineItemBehaviour pItem in this.pItemList)
        {
            // Each call handles only the first reel that is still spinning; a reel that is still
            // accelerating ignores StopSpin, so the check repeats every fSpinningTimeSpaceStop
            // seconds until that reel stops, and then the next ones.
            if (pItem.IsSpinning())
            {
                if (!pItem.IsWaitingID())
                {
                    pItem.StopSpin();
                }
                this.Invoke("CheckStop", SmallSlotMachine.fSpinningTimeSpaceStop);
                return;
            }
        }

        // Reached only when no reel is spinning.
        this.OnFinish();

        return;
    }

    public void OnFinish()
    {
        // Cleared before the delegate runs, so the delegate can start a new play.
        this.bEnabled = false;
        //update button states
        if (this.pFinishDelegate != null)
        {
            this.pFinishDelegate();
        }
    }



    public bool WonSomething()
    {
        int iID = -1;
        int iCol = -1;
        int iItemID = -1;

        foreach (SlotMachineItemBehaviour pItem in this.pItemList)
        {
            // Uses the margin-tolerant id so reels resting on the same boundary compare equal; the
            // column is taken from the first reel.
            iItemID = pItem.GetRealCurrentSlotItemID();

            if (iID < 0)
            {
                iID = iItemID;
                iCol = pItem.iItemPackColumn;
            }
            else if (iID != iItemID)
            {
                // Any reel showing a different item means no prize and no animation.
                return false;
            }
        }

        // Reel ids and table indexes run in opposite directions: id 2 in column 0 gives index 5,
        // which is VITEM_BINGO_GOLD_1, so the player earns 30, while id 7 gives index 0, item 102.
        int iWonID = this.m_iItemListMap[iCol, Mathf.Abs(iID - 7)];
        switch (iWonID)
        {
            case VITEM_BINGO_GOLD_1:
            case VITEM_BINGO_GOLD_2:
            case VITEM_BINGO_GOLD_3:
                Player.m_data.EarnMoney(iWonID);
                break;
            default:
                LordaRioFacade.AddItemToPlayerInventoryById(iWonID, 1);
                AchievementManager.GetSelf().CheckItemAchievement(iWonID,1);
                break;
        }

        LordaRioFacade.AchieveItem((int)SlotMachineActivities.SmallSlotMachine);

        this.StartWonAnimation();
        ApplicationCallback.DoVibration();

        return true;
    }

    private Vector3 GetWinShineSize()
    {
        // The two-component constructor leaves z at 0; this size is both the grow target and the
        // shrink start for the shine.
        return new Vector3(1, 1);
    }

    public void StartWonAnimation()
    {
        // Without an animation slot, no win animation plays and bWonAnimation stays false.
        if (pAnimationSlot != null)
        {
            bWonAnimation = true;
            SetShineVisible(true);
            AnimateRotation.Do(pWinShine, EZAnimation.ANIM_MODE.FromTo, new Vector3(0, 0, -(360)), EZAnimation.linear, 4f, 0, null, null);
            AnimateScale.Do(pWinShine, EZAnimation.ANIM_MODE.By, Vector3.zero, GetWinShineSize(), EZAnimation.linear, 1f, 0, null, null);

            AnimateScale.Do(pAnimationSlot.gameObject, EZAnimation.ANIM_MODE.By, new Vector3(1, 1, 1), new Vector3(2, 2, 1), EZAnimation.bounceOut, 1f, 0, null, null);

            ClbSound.Play(m_WinningSound, SOUND_GROUP.OTHERS);
            // The shine and slot shrink back after 3 seconds, unless StartPlay has already started
            // the shrink.
            Invoke("StopWonAnimation", 3);
        }
    }

    public void StopWonAnimation()
    {
        // Returns when a restart is pending, which means the shrink is already running, or when no
        // win animation is showing.
        if (bStartAfterAnimation || this.bWonAnimation == false)
        {
            return;
        }

        AnimateScale.Do(pWinShine, EZAnimation.ANIM_MODE.By, GetWinShineSize(), new Vector3(0, 0, 0), EZAnimation.linear, 0.6f, 0, null, OnShineFinish);
    }

    public void OnShineFinish(EZAnimation anim)
    {
        SetShineVisible(false);
        AnimateScale.Do(pAnimationSlot.gameObject, EZAnimation.ANIM_MODE.By, new Vector3(2, 2, 1), new Vector3(1, 1, 1), EZAnimation.bounceOut, 0.6f, 0, null, OnWonAnimationFinish);
    }

    public void OnWonAnimationFinish(EZAnimation anim)
    {
        this.bWonAnimation = false;
        // The win is counted only once the whole animation has finished.
        Player.m_data.AddSlotMachineWon(1);
        if (bStartAfterAnimation)
        {
            // StartPlay runs while the restart flag is still set; bWonAnimation is already false,
            // so it does not defer again.
            this.StartPlay();
            this.bStartAfterAnimation = false;
        }
        else
        {
            if (m_pOnFinishWonAnimationDelegate != null)
            {
                m_pOnFinishWonAnimationDelegate();
            }
        }
    }

    protected void SetShineVisible(bool bVisible)
    {
        // Toggles the shine only when its state differs from the one requested.
        if (pWinShine.active != bVisible)
        {
            pWinShine.SetActiveRecursively(bVisible);
        }
    }
}
