/*
 * One buyable trophy item in the popup. Clicks go to a TrophiesPopupInfo found two parents up and
 * cached statically for all items. UpdateImage sets the item image to the shown category's id.
 */
using UnityEngine;

public class CategoryItem : MonoBehaviour
{
    [HideInInspector]
    public int m_iIndex;

	[HideInInspector]
	public int m_iId;
    public Lokaki m_LabelName;
    [SerializeField]
    private SpriteText m_LabelPrice;

    public UIStateToggleBtn m_CategoryImage;
    public UIButton m_BuyButton;

    static public TrophiesPopupInfo trophiesPopupInfo;
    public int iPrice
    {
        get
        {
            return m_iPrice;
        }
        set
        {
            // Negative prices are stored as 0, so -5 is kept as 0.
            m_iPrice = System.Math.Max(0, value);
            m_LabelPrice.Text = UtilityScript.CurrencyFormat(value);
        }
    }
    protected int m_iPrice;

    // Use this for initialization
    protected void Start()
    {
        if (trophiesPopupInfo == null)
        {
            trophiesPopupInfo = transform.parent.parent.GetComponent<TrophiesPopupInfo>();
        }
    }

    public void OnClick()
    {
        trophiesPopupInfo.OnClickItem(this);
    }

    public void UpdateImage()
    {
        m_CategoryImage.SetToggleState(trophiesPopupInfo.m_CategoryToShow.m_iId);
    }
}
