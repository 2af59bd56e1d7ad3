/*
 * Button that opens a slot machine. When it is visible, a click cancels the pending room update
 * and then starts the small slot machine if the gameplay menu is the current panel; otherwise it
 * records the big slot machine activity and opens that popup.
 */
using UnityEngine;

public class SlotMachine : BingoStaticMenuBase 
{
    public UIPanelBase gamePlayMenu;
    public PopupBigSlotMachine popupBigSlotMachine;
    public SmallSlotMachine pSmallSlotMachine;

    /// <summary>
    /// Start, Show and Hide are empty overrides, so they replace the base behaviour without calling
    /// it.
    /// </summary>
    protected override void Start()
    {
    }

    protected override void OnClick()
	{
        if (bVisible)
        {
            RoomHandleCallback pCm = GameObject.Find("Connector").GetComponentInChildren<RoomHandleCallback>();
            if(pCm != null)
            {
                pCm.CancelRoomUpdate();
            }
            
            if (BingoUIBase.guiController.MenuManager.CurrentPanel == gamePlayMenu)
		    {
                OnMiniSlotMachineRequest();
            }
            else
            {
                OnBigSlotMachineRequest();
            }
        }
	}

    public void OnBigSlotMachineRequest()
    {
        LordaRioFacade.AchieveItem((int)SlotMachineActivities.BigSlotMachine);
        popupBigSlotMachine.OpenPanel();
    }

    public void OnMiniSlotMachineRequest()
    {
        if (pSmallSlotMachine)
        {
            pSmallSlotMachine.StartPlay();
        }
    }

	public override void Show()
	{
	}

	public override void Hide()
	{
	}
}
