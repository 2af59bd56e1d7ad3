/*
 * One slot machine reel, drawn by scrolling the main texture offset of its material over an 8 by 8
 * grid of tiles, each 0.125 wide: x selects the item pack column and y the item. StartSpin arms
 * the reel, and Update then drives UpdateOffset, a state machine that accelerates to loop speed,
 * spins, optionally waits until the target item iWillWinID comes up, decelerates, creeps onto the
 * nearest item boundary and finally snaps to it and plays the stop sound. StopSpin, called from
 * outside, moves the reel from the loop to the waiting or finishing state. All reels share one
 * frame-based speed factor.
 */
using UnityEngine;

public class SlotMachineItemBehaviour : MonoBehaviour 
{
    private const int SLOT_ITEM_AMOUT = 8;
    private const int ITEM_PER_COLUMN = 8;
    private const float TILING_SIZE = 0.125f;
    private const float SPEED_ACELERATION = 0.001f;
    private const float SPEED_LOOP = 0.1f;
    private const float SPEED_LOOP_FINISH = 0.002f;
    /// <summary>
    /// Scales Time.deltaTime into fStableTimeDiff; at 60 frames per second, 0.0167 times 90 gives
    /// about 1.5.
    /// </summary>
    private const float fDeltaTimeMultiplayer = 90.0f;

    /// <summary>
    /// Static, so every reel uses the factor taken by the most recent StartSpin and all reels
    /// advance by the same amount per frame.
    /// </summary>
    private static float fStableTimeDiff = -1;

    public int iItemPackColumn = 0; //from 0 to 5
    public int iItemDebugID;
    public int iWillWinID = -1;

    public SlotMachineState_e pState = SlotMachineState_e.STATE_FINISHED;
    /// <summary>
    /// The item chosen as the stop target in the finishing state; it stays -1 until then and
    /// StartSpin resets it.
    /// </summary>
    private int iItemWillStopInID = -1;
    private float fCurrentSpeed;
    /// <summary>
    /// Signed creep speed used for the final approach to the stop item.
    /// </summary>
    private float fDesacceletation = -1.0f;
    private bool bStarted;
    private int iLastItemID = -1;
    
    public AudioSource m_StopSpinSound;

	// Use this for initialization
	void Start () 
    {
        ChangeImageOffsetByID(0);
	}

    /// <summary>
    /// Transforms the  velocity, to be equal with each others slot item machines.
    /// This way we don't have 1 slow and another o fast spining item.
    /// This function is frame dependent.
    /// </summary>
    /// <param name="fVel"></param>
    /// <returns></returns>
    private float TransformVelocity(float fVel) 
    {
        // Speeds are applied per frame, scaled by the shared factor and capped at SPEED_LOOP; with
        // a factor of 1.5, acceleration 0.001 becomes 0.0015, but loop speed 0.15 is capped to
        // 0.1, almost one item per frame.
        float fResult = fVel * fStableTimeDiff;
        return fResult > SPEED_LOOP ? SPEED_LOOP : fResult;
    }
	
	// Update is called once per frame
	void Update () 
    {
        if (bStarted)
        {
            UpdateOffset();
        }
	}

    private void SetSpeed(float fSpeed)
    {
        fCurrentSpeed = fSpeed;
    }

    public bool IsWaitingID()
    {
        return pState == SlotMachineState_e.STATE_MAIN_LOOP_WAITING_ID || pState == SlotMachineState_e.STATE_FINISHING;
    }

    public bool IsStopping()
    {
        return pState == SlotMachineState_e.STATE_FINISHING;
    }

    public bool IsSpinning()
    {
        return bStarted;
    }

    public void SetColumn(int iItemPackCol)
    {
        iItemPackColumn = iItemPackCol;
        ChangeImageOffsetByID(0);
    }

    public void SetItemByID(int iItemID)
    {
        Vector2 vOffset = new Vector2();
        vOffset.x = this.renderer.material.mainTextureOffset.x;
        // Unlike ChangeImageOffsetByID, this does not wrap the id modulo 8 and it keeps the
        // current column.
        vOffset.y = this.GetOffsetByID(iItemID);
        this.renderer.material.mainTextureOffset = vOffset;
    }

    public void SetState(SlotMachineState_e pSt)
    {
        this.pState = pSt;
    }

    public int GetCurrentSlotItemID()
    {
        // Rounds up, so y 0.26 gives 2.08 and therefore 3, y 0.25 gives exactly 2, and y 1 gives
        // 8.
        return Mathf.CeilToInt(this.renderer.material.mainTextureOffset.y / TILING_SIZE);
    }

    public int GetRealCurrentSlotItemID()
    {
        // Subtracts 0.01 first so that a reel just past a boundary counts as that item: y 0.255
        // gives 2 here but 3 from GetCurrentSlotItemID.
        return Mathf.CeilToInt((this.renderer.material.mainTextureOffset.y - 0.01f) / TILING_SIZE);
    }

    private float GetOffsetByID(int iItemID)
    {
        return iItemID * TILING_SIZE;
    }

    //Stops the spinning if we are waiting desired result, otherwise stops imediatly
    public void StopSpin()
    {
        // Ignored outside the main loop, for example while the reel is still accelerating, so
        // callers have to retry later.
        if (this.pState != SlotMachineState_e.STATE_MAIN_LOOP) return;

        if (iWillWinID >= 0)
        {
            // With a target, the reel keeps spinning until that item comes up; without one, it
            // starts decelerating at once.
            SetState(SlotMachineState_e.STATE_MAIN_LOOP_WAITING_ID);
        }
        else
        {
            SetState(SlotMachineState_e.STATE_FINISHING);
        }
    }

    public void ChangeImageOffsetByID(int iID)
    {
        Vector2 vOffset = new Vector2();
        vOffset.x = TILING_SIZE * this.iItemPackColumn;
        vOffset.y = TILING_SIZE * (iID % SLOT_ITEM_AMOUT);
        this.renderer.material.mainTextureOffset = vOffset;
    }

    private void UpdateOffset()
    {
        // Works on a copy of the speed; the shared steps at the end clamp it, store it and move
        // the offset.
        float fTempSpeed = this.fCurrentSpeed;
        bool skipProcess = false;
        switch (pState)
        {
            case SlotMachineState_e.STATE_INIT:
                fTempSpeed += TransformVelocity(SPEED_ACELERATION);
                if (fTempSpeed >= TransformVelocity(SPEED_LOOP))
                {
                    fTempSpeed = TransformVelocity(SPEED_LOOP);
                    SetState(SlotMachineState_e.STATE_MAIN_LOOP);
                }
                break;
            case SlotMachineState_e.STATE_MAIN_LOOP:
                fTempSpeed = TransformVelocity(SPEED_LOOP);
                break;
            case SlotMachineState_e.STATE_MAIN_LOOP_WAITING_ID:
                fTempSpeed = TransformVelocity(SPEED_LOOP);
                //if we find the desired index we are ready to stop
                if (this.GetCurrentSlotItemID() == iWillWinID)
                {
                    // The target has come up, so the offset snaps to it and this frame's movement
                    // is skipped, which leaves fCurrentSpeed at loop speed for the deceleration
                    // that follows; every reel got the same target, so they all stop on it.
                    iLastItemID = GetCurrentSlotItemID();
                    SetState(SlotMachineState_e.STATE_FINISHING);
                    skipProcess = true;
                    SetItemByID(iLastItemID);
                }
                break;
            case SlotMachineState_e.STATE_FINISHING:
                fTempSpeed -= TransformVelocity(SPEED_ACELERATION);
                // Decelerates each frame until the speed drops below the creep threshold.
                if (fTempSpeed <= TransformVelocity(SPEED_LOOP_FINISH))
                {
                    // The target is chosen once, as the item at or just above the current offset,
                    // because the id rounds up.
                    if (iItemWillStopInID == -1)
                    {
                        iItemWillStopInID = this.GetCurrentSlotItemID();

                        float fOffsetWillStopIn = GetOffsetByID(iItemWillStopInID);
                        // Far from that boundary the reel creeps backwards to the boundary below;
                        // otherwise it creeps forwards past the target. For y 0.30 the target is 3
                        // at 0.375 and the diff is 0.075, so the reel moves back until the id
                        // turns 2; for y 0.35 the diff is 0.025, so it moves on until the id turns
                        // 4.
                        float fDiff = fOffsetWillStopIn - this.renderer.material.mainTextureOffset.y;

                        //determine wheter we ate under or over diff in relation to our desired result position
                        if (fDiff > 0.05f)
                        {
                            fDesacceletation = -TransformVelocity(SPEED_LOOP_FINISH);
                        }
                        else
                        {
                            fDesacceletation = TransformVelocity(SPEED_LOOP_FINISH);
                        }
                    }

                    fTempSpeed = fDesacceletation;
                    // A change of id means a boundary was just crossed, which ends the spin.
                    if (iItemWillStopInID != GetCurrentSlotItemID())
                    {
                        fTempSpeed = 0;
                        SetState(SlotMachineState_e.STATE_FINISHED);
                    }
                }
                break;
            case SlotMachineState_e.STATE_FINISHED:
                fTempSpeed = 0;
                // Clearing bStarted stops Update from calling UpdateOffset after this frame; the
                // 0.01 margin in the snap below maps both creep cases onto the boundary just
                // crossed, so 0.249 gives 2 and 0.376 gives 3.
                bStarted = false;
                
                //this smothly finish offset. without this one item is sometimes shown between 2 items
                //because we don't have exact stop offset
                SetItemByID(GetRealCurrentSlotItemID());
                //play sound
                OnFinishSpin();
                break;
        }

        if(!skipProcess)
        {
            float fMaxVelocity = TransformVelocity(SPEED_LOOP);

            fTempSpeed = fTempSpeed > fMaxVelocity ? fMaxVelocity : fTempSpeed;

            SetSpeed(fTempSpeed);

            Vector2 vOffset = new Vector2();
            vOffset.x = this.renderer.material.mainTextureOffset.x;
            vOffset.y = this.renderer.material.mainTextureOffset.y + fCurrentSpeed;
            // Wraps to 0 once the offset passes the top of the texture, and any surplus beyond 1
            // is dropped.
            vOffset.y = vOffset.y > 1 ? 0 : vOffset.y;
            this.renderer.material.mainTextureOffset = vOffset;
        }
    }

    public void StartSpin(int iWillWinID)
    {
        // A reel that is already spinning ignores new starts.
        if (this.bStarted) return;

        // The speed factor is sampled once per start, from the current frame time.
        fStableTimeDiff = Time.deltaTime * fDeltaTimeMultiplayer;
        this.iWillWinID = iWillWinID;
        this.SetState(SlotMachineState_e.STATE_INIT);
        iItemWillStopInID = -1;
        iLastItemID = -1;
        this.bStarted = true;
    }

    /// <summary>
    /// Play finish spining sound
    /// </summary>
    public void OnFinishSpin()
    {
        ClbSound.Play(m_StopSpinSound, SOUND_GROUP.OTHERS);
    }
}
