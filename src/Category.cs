/*
 * Shows one trophy category as a row of two-state toggle buttons, where state 0 means the item is
 * owned. Clicks go to a TrophiesMenu found three parents up, which is cached in a static field
 * shared by every Category. SetCategory writes flags through the indexer and IsComplete reads them
 * back.
 */
using UnityEngine;

public class Category : MonoBehaviour
{
    [HideInInspector]
    public int m_iId;

    [SerializeField]
    private UIStateToggleBtn[] m_Progress;
    static public TrophiesMenu trophiesMenu;

	// Use this for initialization
	protected void Start ()
    {
        if (trophiesMenu == null)
        {
            trophiesMenu = transform.parent.parent.parent.GetComponent<TrophiesMenu>();
        }
	}

    /// <summary>
    /// True maps to toggle state 0 and false to state 1. IsComplete reads Defs.CATEGORY_MAX_ITEM
    /// slots, so m_Progress needs at least that many buttons.
    /// </summary>
    public bool this[int index]
    {
        get
        {
            return m_Progress[index].StateNum == 0;
        }

        set
        {
            if (value == true)
            {
                m_Progress[index].SetToggleState(0);
            }
            else
            {
                m_Progress[index].SetToggleState(1);
            }
        }
    }
    public void SetCategory(bool[] vbValues)
    {
        for (int i = 0; i <vbValues.Length; i++)
        {
            this[i] = vbValues[i];
        }
    }
    public bool IsComplete()
    {
        for (int i = 0; i < Defs.CATEGORY_MAX_ITEM; i++)
        {
            if(!this[i])
            {
                return false;
            }
        }
        return true;
    }

    protected  void OnClick()
    {
        trophiesMenu.OnClickCategory(this);
    }


}
