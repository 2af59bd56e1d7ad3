/*
 * Base for a store entry bound to one shop pack. Setting Data copies id, price, item id, amount,
 * category and description from the JSON, and the price and description setters push those values
 * into their labels. A purchase runs from OnBuyClick to a yes/cancel popup and then OnBuy. OnBuy
 * registers OnBuySuccess and asks LordaRioFacade to buy one of PackId. OnBuySuccess then shows a
 * confirmation with the amount. Subclasses customise GetPopupDescription and UpdateInfo.
 */
using System;
using UnityEngine;

public class StoreItemBase : BingoUIBase
{
	public SpriteText DescriptionLabel;
	
	[SerializeField]
	protected int DescriptionLokakiId = -1;
	
	public SpriteText PriceLabel;
	
    protected JsonObjectHelper m_Data;

    private string m_sDescription;
    protected int m_iItemId;
    protected int m_iCategoryId;
    protected int m_iPackId;
    protected int m_iSlotId;
    private float m_fPrice;
    protected int m_iAmount;
    public JsonObjectHelper Data
    {
        get
        {
            return m_Data;
        }
        set
        {
            m_Data = value;

            // Price and Description are set through their properties, so their labels update as a
            // side effect and must be assigned in the inspector.
            PackId              = m_Data.GetInt("id");
            Price               = m_Data.GetInt("priceValue");
            ItemId              = m_Data.GetInt("itemId");
            Amount              = m_Data.GetInt("amount");
            CategoryId          = m_Data.GetInt("categoryId");
            Description         = m_Data.GetString("description");

            // Category 1 prices are divided by 100, so a priceValue of 499 shows as 4.99.
            // Reassigning Price refreshes the label with the scaled value.
            if (CategoryId == 1)
            {
                Price /= 100.0f;
            }
        }
    }

    public string Description
    {
        get
        {
            return m_sDescription;
        }
        set
        {
            m_sDescription = value;
			DescriptionLabel.Text = m_sDescription;
        }
    }

    public int ItemId
    {
        get
        {
            return m_iItemId;
        }
        set
        {
            m_iItemId = value;
        }
    }

    public int CategoryId
    {
        get
        {
            return m_iCategoryId;
        }
        set
        {
            m_iCategoryId = value;
        }
    }

    public int PackId
    {
        get
        {
            return m_iPackId;
        }
        set
        {
            m_iPackId = value;
        }
    }

    public int SlotId
    {
        get
        {
            return m_iSlotId;
        }
        set
        {
            m_iSlotId = value;
        }
    }

    public float Price
    {
        get
        {
            return m_fPrice;
        }
        set
        {
            m_fPrice = value;
            PriceLabel.Text = UtilityScript.CurrencyFormat(m_fPrice);
        }
    }

    public int Amount
    {
        get
        {
            return m_iAmount;
        }
        set
        {
            m_iAmount = value;
        }
    }

	// Use this for initialization
	protected override void Start ()
	{
        base.Start();
	}

	protected void OnBuyClick()
	{
        // OnBuy runs only if the user confirms the popup.
        PopupInputDialog.ShowYesCancel(GetPopupDescription(), OnBuy);
	}

    protected virtual string GetPopupDescription()
    {
        return Lokaki.GetText(DescriptionLokakiId);
    }
	
	public virtual void UpdateInfo()
	{
	}

	protected virtual void OnBuy()
	{
        // The success callback is registered with PurchasesHandleCallback before the pack request
        // is sent.
        PurchasesHandleCallback.StartPurchase(1, OnBuySuccess);

        LordaRioFacade.PurchasePack(PackId, 1);
	}

    public void OnBuySuccess()
    {
        int iAmount = Amount;

        String sDescription = Lokaki.GetText(179);
        String sTitle = Lokaki.GetText(4);
        String sButtonText = Lokaki.GetText(64);

        // The amount replaces <value> in the localized text, formatted as abbreviated currency.
        sDescription = sDescription.Replace("<value>", UtilityScript.CurrencyFormatAbbreviated(iAmount));

        PopupInputDialog.ShowConfirm(sTitle, sDescription, sButtonText);
    }
}
