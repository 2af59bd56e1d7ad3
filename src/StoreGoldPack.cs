/*
 * Gold pack store item whose labels and buy prompt are built from localized templates. The
 * placeholders are replaced with the abbreviated gold amount and the formatted price. InitLabels
 * must run before UpdateInfo, because UpdateInfo fills the description template loaded there.
 */
using UnityEngine;
using System;

public class StoreGoldPack : StoreItemBase
{
    [HideInInspector]
    public int m_iGoldPackId = 0;
    private string m_sDescriptionText;

    public override void InitLabels()
    {
        base.InitLabels();

        m_sDescriptionText = Lokaki.GetText(67);
    }

    protected override string GetPopupDescription()
    {
        string sEntireText = Lokaki.GetText(148);

        // Amount appears abbreviated here, but the price uses the full currency format.
        sEntireText = sEntireText.Replace("<GoldAmount>", UtilityScript.AbbreviateNumber(m_iAmount));
        sEntireText = sEntireText.Replace("<price>", UtilityScript.CurrencyFormat(Price));

        return sEntireText;
    }

    public override void UpdateInfo()
    {
        int iAmount = Amount;
        string sDescriptionText = m_sDescriptionText.Replace("<BingoGold>", UtilityScript.AbbreviateNumber(iAmount));

        DescriptionLabel.Text = sDescriptionText;
        PriceLabel.Text = UtilityScript.CurrencyFormat(Price);
    }
}
