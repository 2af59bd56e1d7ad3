/*
 * Two-button confirmation popup: SetValues fills in the title, description, button labels and both
 * callbacks, and a click closes the popup and records the choice. OnHide then runs the matching
 * callback once the popup has hidden, and destroys the object if m_bDestroyOnHide is set.
 */
using UnityEngine;

public class PopupYesCancel : BingoPopupBase 
{
    public enum POPUP_TYPE
    {
        Confirm = 0,
        YesCancel,
    }

	public SpriteText m_LabelTitle;
	public SpriteText m_LabelDescription;
	
	public UIButton m_BtnConfirm;
	public UIButton m_BtnCancel;	

	public delegate void Callback();

	private Callback OnConfirm;
	private Callback OnCancel;
	/// <summary>
	/// 1 after confirm, -1 after cancel, and 0 when the popup closed any other way; OnShow resets
	/// it so each showing starts with no choice.
	/// </summary>
	private int m_iSelectedOption;

    private string m_sDefaultConfirmText;
    private string m_sDefaultCancelText;

    public bool m_bDestroyOnHide;

    public override void InitLabels()
    {
        base.InitLabels();
        m_sDefaultConfirmText = Lokaki.GetText(78);
        m_sDefaultCancelText = Lokaki.GetText(51);
    }

	protected override void OnShow(EZAnimation anim)
	{        
        base.OnShow(anim);
		m_iSelectedOption = 0;
	}

	protected override void OnHide(EZAnimation anim)
	{        
        base.OnHide(anim);
			
		// With a value of 0, no callback runs.
		if (m_iSelectedOption == 1)
		{
			ExecuteCallback(OnConfirm);
		}
		else if (m_iSelectedOption == -1)
		{
			ExecuteCallback(OnCancel);
		}

        if (m_bDestroyOnHide)
        {
            // The object is destroyed half a second after hiding.
            Destroy(gameObject, 0.5f);
        }
	}

    public void SetValues(string sTitle, string sDescription, Callback confirmCallback, Callback cancelCallback, string sConfirmLabel, string sCancelLabel)
    {
        m_LabelTitle.Text = sTitle;
        SetDescription(sDescription);

        OnConfirm = confirmCallback;
        OnCancel = cancelCallback;

        m_BtnConfirm.Text = sConfirmLabel;
        m_BtnCancel.Text = sCancelLabel;
    }

	protected void OnConfirmClick()
	{        
        BingoUIBase.guiController.CloseCurrentPopup();
		// OnHide reads this value to choose the callback.
		m_iSelectedOption = 1;
	}
	
	protected void OnCancelClick()
	{
        BingoUIBase.guiController.CloseCurrentPopup();
		m_iSelectedOption = -1;
	}
	
	protected void ExecuteCallback(Callback callback)
	{
		// Either callback may be null, and a null one is skipped.
		if (callback != null)
		{
			callback();
		}
	}

    public void SetDescription(string sDescription)
    {
        m_LabelDescription.Text = sDescription;
    }

    public string GetDescription()
    {
        return m_LabelDescription.Text;
    }

    public Color GetDescriptionColor()
    {
        return m_LabelDescription.color;
    }
}
