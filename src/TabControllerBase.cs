/*
 * Menu with tabbed panels. Each wake hides every active tab panel and then brings in the tab in
 * m_iTabToFocus, or tab 1 when that is 0. SetCurrentPanel skips null entries. For nonzero ids it
 * also activates the panel and switches on its tab button.
 */
using UnityEngine;

public class TabControllerBase : BingoMenuBase
{
	public UIPanelManager TabManager;
	public UIPanel[] TabPanels;
	public UIPanelTab[] TabButtons;
	
	protected int m_iTabToFocus;

    protected override void OnWake()
	{
		base.OnWake();

        //Hide all panels
		foreach(UIPanel panel in TabPanels)
		{
			if(panel && panel.gameObject.active)
			{
				panel.gameObject.SetActiveRecursively(false);
			}
		}

		if(m_iTabToFocus != 0)
		{
			SetCurrentPanel(m_iTabToFocus);
		}
		else
		{
            SetCurrentPanel(1);
		}
	}
	
	protected virtual void SetCurrentPanel(int id)
	{
		// A missing panel at id is skipped, but an id beyond the array length still throws.
		if(!TabPanels[id])
		{
			return;
		}
		TabManager.BringIn(TabPanels[id]);
		if(id != 0)
		{
			TabPanels[id].gameObject.SetActiveRecursively(true);
			TabButtons[id].Value = true;
		}
	}
}
