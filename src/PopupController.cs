/*
 * Keeps a static stack of open popups in show order, with the last one on top. Each new popup is
 * placed further along z by its stack depth. A modal popup also gets a half-transparent pooled
 * button one unit behind it as a shadow. Popups are closed from the top, or all of them from the
 * top down.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// This class handles the GUI popups screens.
public class PopupController
{
    public const float VAR_Z_POS = -2;
	
	protected static GuiController guiController = GuiController.m_Instance;

    static protected SpawnPool m_pBackgroundsPool;
    public static SpawnPool GetBackgroundsPool()
    {
        if (m_pBackgroundsPool == null) {
            // The pool is looked up once and then kept.
            m_pBackgroundsPool = PoolManager.Pools.GetPool<SpawnPool>("ShadowsPool");
        }

        return m_pBackgroundsPool;
    }

    protected static ArrayList m_lPopups = new ArrayList();
	
    public static void ShowPopupMenu(BingoPopupBase p)
    {
        if (p) {
			// With 2 popups open the new one gets z = 3 * -2 = -6, and its shadow gets -5.
			Vector3 pShadowPos = new Vector3(0, 0, (m_lPopups.Count + 1) * VAR_Z_POS);
			p.transform.localPosition = pShadowPos;
            // A popup whose Show fails is neither pushed nor given a shadow.
            if (p.Show()) // Menu is shown.
            {
                if (p.bModal)
                {
                    // Create background sprite.
                    UIButton pShadow = GetBackgroundsPool().Spawn<UIButton>();

                    pShadowPos.z += 1;
                    pShadow.transform.parent = GuiController.m_Instance.MenuManager.transform;
                    pShadow.transform.localPosition = pShadowPos;
                    pShadow.SetColor(new Color(0, 0, 0, 0.5F));

                    p.m_Shadow = pShadow;
                }

                m_lPopups.Add(p);
                GuiController.m_Instance.DisableInput();
            }
        }
        else {
            UtilityScript.SetGameObjectVisible(p.gameObject, false);
        }
    }

    // Hides the popup.
    public static bool ClosePopup(BingoPopupBase p)
    {
        if (p && p.Hide())
        {
			GuiController.m_Instance.DisableInput();
			// Only a popup whose Hide succeeded leaves the stack.
			m_lPopups.Remove(p);
			return true;
        }

        return false;
    }

    // Closes the top popup.
    public static bool CloseCurrentPopup()
    {
        // With no popups open this passes null and returns false.
        return ClosePopup(GetCurrentPopup()) ;
    }

    public static bool CloseAllPopups()
    {
        bool bReturn = false;
        for (int i = m_lPopups.Count - 1; i >= 0; i--)
        {
            BingoPopupBase pCurrentMenu = (BingoPopupBase)m_lPopups[i];
            if (pCurrentMenu != null)
            {
                bool bClosed = pCurrentMenu.ClosePanel();
                // The result is true if at least one popup closed.
                if (!bReturn && bClosed) bReturn = true;
            }

        }
		return bReturn;
    }

    // Returns top popup.
    public static BingoPopupBase GetCurrentPopup()
    {
        int iCount = m_lPopups.Count;
        if (iCount > 0) return (BingoPopupBase)(m_lPopups[iCount - 1]);
        return null;
    }


}
