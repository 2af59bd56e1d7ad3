/// <summary>
/// Powerup store item. Its description label shows a fixed localized info text. Its buy prompt puts
/// the NameId item name and the formatted price into the DescriptionLokakiId template.
/// </summary>
public class StorePowerupBase : StoreItemBase
{
	[UnityEngine.HideInInspector]
    public StorePowerupBase()
	{
	}

	public int NameId;
	public int ItemInfoLokakiId;
	
    protected override string GetPopupDescription()
    {
        m_Data = null;

        string sEntireText = Lokaki.GetText( DescriptionLokakiId );
        string sItemName = Lokaki.GetText( NameId );
        float fPrice = Price;

        sEntireText = sEntireText.Replace("<ItemName>", sItemName).Replace("<ItemCost>", UtilityScript.CurrencyFormat(fPrice));

        return sEntireText;
    }
	
	public override void UpdateInfo()
	{
		string sItemInfo = Lokaki.GetText( ItemInfoLokakiId );
		DescriptionLabel.Text = sItemInfo;
		PriceLabel.Text = UtilityScript.CurrencyFormat(Price);
	}
}
