/*
 * Animates a row of light buttons by toggling their renderers. Update accumulates time and, every
 * iVelocity ticks, advances the light index through UpdateCounter and applies the current pattern:
 * a single dark light moving along the row, all lights blinking together, or alternate lights
 * swapping. StartLights and StopLights pause or resume the stepping without changing which lights
 * are lit.
 */
using UnityEngine;

public class SlotMachine_LightAnim : MonoBehaviour {

    public UIButton[] pLightList;
    public AnimationType_e pAnimType;
    public int iLightIndex = -1;
    /// <summary>
    /// Ticks per step; Update adds 50 per second, so 5 means one step every 0.1 seconds.
    /// </summary>
    public int iVelocity = 5;
    /// <summary>
    /// Zero or positive walks the lights forward, negative walks them backward.
    /// </summary>
    public int iIncrement = 1;

    private float fCounter;
    private bool bEnabled = true;

    //change animation type
    public void SetAnimationType(AnimationType_e pType)
    {
        pAnimType = pType;

        // Each pattern gets its own pace of 4, 5 or 20 ticks, which is 0.08, 0.1 or 0.4 seconds
        // per step.
        switch (this.pAnimType)
        {
            case AnimationType_e.ANIM_SEQUENCIAL: SetAnimationVelocity(4); break;
            case AnimationType_e.ANIM_SWITCH_CROSS: SetAnimationVelocity(5); break;
            case AnimationType_e.ANIM_SWITCH: SetAnimationVelocity(20); break;
        }

        // All lights are switched on so the new pattern starts from a known state.
        LightTurnOn();
    }

    //change velocity
    public void SetAnimationVelocity(int iVel)
    {
        this.iVelocity = iVel;
    }

    void Start()
    {
        fCounter = 0;
    }

    public void StartLights()
    {
        bEnabled = true;
    }

    public void StopLights()
    {
        bEnabled = false;
    }

    public void LightTurnOn()
    {
        foreach (UIButton pBtn in pLightList)
        {
            if (pBtn)
            {
                pBtn.renderer.enabled = true;
            }
        }
    }

    public void LightTurnOff()
    {
        foreach (UIButton pBtn in pLightList)
        {
            if (pBtn)
            {
                pBtn.renderer.enabled = false;
            }
        }
    }

    /// <summary>
    /// Determines animation update
    /// </summary>
    void Update()
    {
        if (!bEnabled) return;
        fCounter += Time.deltaTime*50;
        if (fCounter >= iVelocity)
        {
            fCounter = 0;
            switch (this.pAnimType)
            {
                case AnimationType_e.ANIM_SEQUENCIAL: UpdateSequencialAnim(); break;
                case AnimationType_e.ANIM_SWITCH_CROSS: UpdateSwitchCrossAnim(); break;
                case AnimationType_e.ANIM_SWITCH: UpdateSwitchAnim(); break;
            }
        }
    }

    private void UpdateSwitchAnim()
    {
        UpdateCounter();

        // An odd index turns every light on and an even one turns them off, so the lights blink
        // together as the index advances.
        if (iLightIndex % 2 > 0)
        {
            LightTurnOn();
        }
        else
        {
            LightTurnOff();
        }
    }

    private void UpdateSwitchCrossAnim()
    {
        UpdateCounter();

        int i = 0;
        // Lights at odd positions follow the index's parity and even ones take the opposite, so
        // the two halves swap on each step.
        bool bEvenRed = iLightIndex % 2 > 0;
        foreach (UIButton pBtn in pLightList)
        {
            if (i % 2 > 0)
            {
                pBtn.renderer.enabled = bEvenRed;
            }
            else
            {                
                pBtn.renderer.enabled = !bEvenRed;
            }
            i++;
        }
    }

    private void UpdateSequencialAnim()
    {
        // Relights the previous light before the index moves and darkens the new one, so one dark
        // light travels along the row; -1 means no light has been darkened yet.
        if (iLightIndex >= 0)
        {
            pLightList[iLightIndex].renderer.enabled = true;
        }
        UpdateCounter();
        pLightList[iLightIndex].renderer.enabled = false;
    }

    private void UpdateCounter()
    {
        if (iIncrement >= 0)
        {
            // Compares the old index and then increments it; if the old index was the last, the
            // index wraps to 0, so with 4 lights it runs -1, 0, 1, 2, 3, 0.
            iLightIndex = iLightIndex++ >= pLightList.Length - 1 ? 0 : iLightIndex;
        }
        else if (iIncrement < 0)
        {
            // Pre-decrements, and below 0 wraps to the last light.
            iLightIndex = --iLightIndex < 0 ? pLightList.Length - 1 : iLightIndex;
        }
    }
}
