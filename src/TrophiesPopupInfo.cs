/*
 * Popup for one trophy category. OpenPanelForCategoryId stores the Category and opens the popup,
 * and enabling it calls UpdateInfo, which requests shop packs with OnVItemUpdate as the callback.
 * OnVItemUpdate sets the localized title and item names and matches inventory packs to the
 * category's items for price and pack id. It enables buy buttons only for unowned items and writes
 * a completion message. A purchase runs through OnClickItem, a confirmation, OnItemBuy and
 * OnItemBuySuccess. OnItemBuySuccess marks the item owned and reports achievements through
 * OnTrophieAcquired.
 */
using UnityEngine;
using System.Collections;

public class TrophiesPopupInfo : BingoPopupBase
{
    [HideInInspector]
    public Category m_CategoryToShow;
    private CategoryItem m_ItemToBuy;
    public Lokaki m_LabelTitle;

    public SpriteText m_LabelDescription;

    /// <summary>
    /// OnVItemUpdate indexes a four-entry array by each item's position, so at most four items fit
    /// here.
    /// </summary>
    public CategoryItem[] m_CategoryItem = new CategoryItem[Defs.CATEGORY_MAX_ITEM];
    private string m_sConfirmBuyText;
    private string m_sCompleteAchievementText;
    private string m_sAchievementCompletedText;
    /// <summary>
    /// Localized ids are grouped per category in blocks of CATEGORY_MAX_ITEM + 1. Each block holds
    /// the title first and then one name per item.
    /// </summary>
    private const int m_iItemLokakiIdStart = 96;

    public override void InitLabels()
    {
        base.InitLabels();
        m_sConfirmBuyText = Lokaki.GetText(83);
        //! Completing the '<category>' achievement will change the background.
        m_sCompleteAchievementText = Lokaki.GetText(126);
        m_sAchievementCompletedText = Lokaki.GetText(127);
	}

    public override void OpenPanel()
    {
        // A category with id -1 never opens the popup.
        if (m_CategoryToShow != null && m_CategoryToShow.m_iId != -1)
        {
            base.OpenPanel();
        }
    }

    protected void OnEnable()
    {
        if (m_CategoryToShow != null)
        {
            UpdateInfo();
        }
    }

    public void OpenPanelForCategoryId(Category category)
    {
        m_CategoryToShow = category;

        OpenPanel();
    }

    public void OnVItemUpdate(string jsonString)
    {
        // With CATEGORY_MAX_ITEM 4 and category 2, the title id is 96 + 2 × 5 = 106, and the item
        // names take 107 to 110 through the post-increments.
        int topTitle = m_iItemLokakiIdStart + m_CategoryToShow.m_iId * (Defs.CATEGORY_MAX_ITEM + 1);

        m_LabelTitle.Id = topTitle++;
        //According to LordaRio Documentation:
        //Category 3 = inventory
        JsonObjectHelper[] items = new JsonObjectHelper[4];
        LordaRioFacade.Log("facade", "=> " + jsonString);

        JsonObjectHelper jsonObject = new JsonObjectHelper(jsonString);



        if (jsonObject.IsInitialized())
        {
            System.Collections.ArrayList dataArray = jsonObject.ToArray("data");

            for (int i = 0; i < dataArray.Count; i++)
            {
                JsonObjectHelper currentObj = new JsonObjectHelper(dataArray[i]);
                int iCategoryId = currentObj.GetInt("categoryId");

                // Only entries in category 3 can supply trophy items.
                if (iCategoryId == 3)
                {
                    int iItemId = currentObj.GetInt("id");
                    // A category accepts pack ids from 200 + 10 × category up to, but not
                    // including, 204 + 10 × category. Category 1 takes 210 to 213, stored at
                    // positions 0 to 3.
                    int iStartIndex = 200 + m_CategoryToShow.m_iId * 10;
                    int iEndIndex = 204 + m_CategoryToShow.m_iId * 10;

                    if (iItemId >= iStartIndex && iItemId < iEndIndex)
                    {
                        items[iItemId - iStartIndex] = currentObj;
                    }
                }
            }
        }

        int iIndex = 0;
        foreach (CategoryItem item in m_CategoryItem)
        {
            item.m_iIndex = iIndex;
            item.m_LabelName.Id = topTitle++;
            // Off mobile the price stays at index + 1, so the third item costs 3. On mobile it is
            // replaced by the matched pack's priceValue, and the pack id is stored as well.
            int iTemp = 1 * (iIndex + 1);
            item.iPrice = iTemp;
            if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
            {
                JsonObjectHelper pack = items[iIndex] ?? new JsonObjectHelper(string.Empty); // not in the reply: no price, no pack
                item.iPrice = pack.GetInt("priceValue");
                item.m_iId = pack.GetInt("id");
            }
            // An owned item (Category state 0) gets a disabled buy button.
            if (m_CategoryToShow[iIndex])
            {
                m_CategoryItem[iIndex].m_BuyButton.SetControlState(UIButton.CONTROL_STATE.DISABLED);
            }
            else
            {
                m_CategoryItem[iIndex].m_BuyButton.SetControlState(UIButton.CONTROL_STATE.NORMAL);
            }
            item.UpdateImage();
            iIndex++;
        }

        string sTemp = string.Empty;
        if (m_CategoryToShow.IsComplete())
        {
            sTemp = m_sAchievementCompletedText;
        }
        else
        {
            // The upper-cased title goes into the template, and ParseColor then colours that name
            // with the highlight colour.
            string sCategoryName = m_LabelTitle.Text.ToUpper();
            sTemp = m_sCompleteAchievementText.Replace("<category>", sCategoryName);
            sTemp = UtilityScript.ParseColor(sTemp, m_LabelDescription.color, Defs.POPUP_HIGHLIGHT_COLOR, new string[] { sCategoryName });
        }

        m_LabelDescription.Text = sTemp;
    }

    public void UpdateInfo()
    {
        LordaRioFacade.RequestShopPacks(OnVItemUpdate);
    }


    public void OnClickItem(CategoryItem item)
    {
        // While a purchase is in progress, further clicks are refused with the deny sound.
        if (PurchasesHandleCallback.IsByingInProcess())
        {
            ClbSound.Play(BingoAudioList.m_Instance.m_DenyClick, SOUND_GROUP.SFX);
            return;
        }
        // The item is kept for OnItemBuy and OnItemBuySuccess, which run after the dialog closes.
        m_ItemToBuy = item;
        string sItemName = item.m_LabelName.Text;
        string sItemCost = UtilityScript.CurrencyFormat(item.iPrice);
        string sEntireText = m_sConfirmBuyText.Replace("<ItemName>", sItemName).Replace("<ItemCost>", sItemCost);

        PopupInputDialog.HighlightOccurrences(PopupInputDialog.ShowYesCancel(sEntireText, OnItemBuy), Defs.POPUP_HIGHLIGHT_COLOR, new string[] { sItemName, sItemCost });
    }


    public void OnItemBuy()
    {
        PurchasesHandleCallback.StartPurchase(2, OnItemBuySuccess);
        // Off mobile no purchase request is sent; only the success callback is registered.
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            LordaRioFacade.PurchasePack(m_ItemToBuy.m_iId, 1);
        }
    }


    public void OnItemBuySuccess()
    {
        m_ItemToBuy.m_BuyButton.SetControlState(UIButton.CONTROL_STATE.DISABLED);
        // The slot is marked owned before OnTrophieAcquired, so its full-category check sees the
        // new item.
        m_CategoryToShow[m_ItemToBuy.m_iIndex] = true;
        OnTrophieAcquired(m_CategoryToShow.m_iId, m_ItemToBuy.m_iId);
    }

    public void OnTrophieAcquired(int categoryId, int trophieId)
    {
        // The first-trophy achievement is reported on every acquisition, not only the first.
        LordaRioFacade.AchieveItem(Defs.ACHIEVEMENT_FIRST_TROPHIE);
        bool bIsSuper = true;
        // The category counts as complete only when all CATEGORY_MAX_ITEM slots are owned.
        for (int i = 0; i < Defs.CATEGORY_MAX_ITEM; i++)
        {
            if (!m_CategoryToShow[i])
            {
                bIsSuper = false;
                break;
            }
        }
        if (bIsSuper)
        {
            int iDefId = -1;
            // Category ids 0 to 5 each map to one master achievement. Any other id leaves -1, and
            // -1 is still passed to AchieveItem.
            if (categoryId == 0)
            {
                iDefId = Defs.ACHIEVEMENT_JOKER_MASTER;
            }
            else if (categoryId == 1)
            {
                iDefId = Defs.ACHIEVEMENT_KING_MASTER;
            }
            else if (categoryId == 2)
            {
                iDefId = Defs.ACHIEVEMENT_PRINCESS_MASTER;
            }
            else if (categoryId == 3)
            {
                iDefId = Defs.ACHIEVEMENT_WARRIOR_MASTER;
            }
            else if (categoryId == 4)
            {
                iDefId = Defs.ACHIEVEMENT_WITCH_MASTER;
            }
            else if (categoryId == 5)
            {
                iDefId = Defs.ACHIEVEMENT_WIZARD_MASTER;
            }
            LordaRioFacade.AchieveItem(iDefId);
        }
    }
}
