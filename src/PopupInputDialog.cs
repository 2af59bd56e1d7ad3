using System;
using UnityEngine;

/// <summary> Element in Charge to show a Popup dialog. </summary>
public class PopupInputDialog
{
	/// <summary>
	/// Template cloned for every dialog. It must be assigned before any Show call.
	/// </summary>
	public static PopupYesCancel m_SamplePopup;
	
    public enum INPUT_TYPE
    {
        Confirm,    //Show a confirm popup.
        YesCancel,  //Show a popup with yes and cancel buttons.
        None,       //Show a message popup.
    }

    /// <summary>
    /// Create a popup based on the input type, title and description. Does not close the popup.
    /// </summary>
    /// <param name="type">The popup type.</param>
    /// <param name="sTitle">The popup title</param>
    /// <param name="sDescription">The popup description.</param>
    /// <param name="confirmCallback">The function to call OnConfirm.</param>
    /// <param name="cancelCallback">The function to call OnCancel.</param>
    /// <param name="sConfirmLabel">The confirm button label</param>
    /// <param name="sCancelLabel">The cancel label</param>        
    public static BingoPopupBase ShowPopupDialog(INPUT_TYPE type, string sTitle, string sDescription,
												 PopupYesCancel.Callback confirmCallback, PopupYesCancel.Callback cancelCallback, string sConfirmLabel, string sCancelLabel)
    {
		
		// Each call makes a new copy. m_bDestroyOnHide removes that copy when it hides, and
		// sharing the template's parent keeps the same layout.
		PopupYesCancel pPopup = (PopupYesCancel)UnityEngine.Object.Instantiate(m_SamplePopup);
		pPopup.m_bDestroyOnHide = true;
		pPopup.transform.parent = m_SamplePopup.transform.parent;
		pPopup.OpenPanel();
		pPopup.SetValues(sTitle, sDescription, confirmCallback, cancelCallback, sConfirmLabel, sCancelLabel);
		
		bool bConfirmEnable = false, bCancelEnable = false;
		// Cancel starts at the confirm button's position. Only YesCancel moves it, and in the
		// other modes it is hidden.
		Vector3 vConfirmPos = pPopup.m_BtnConfirm.transform.localPosition, vCancelPos = vConfirmPos;


        switch (type)
        {
            case INPUT_TYPE.YesCancel:
                bCancelEnable = true;
                bConfirmEnable = true;
                // The two buttons sit symmetrically, 1.43 on either side of the center.
                vConfirmPos.x = 1.43F;
                vCancelPos.x = -1.43F;
                break;
            case INPUT_TYPE.Confirm:
                bCancelEnable = false;
                bConfirmEnable = true;
                vConfirmPos.x = 0.0F;        // Compensate for the completely absent cancel button.
                break;

            case INPUT_TYPE.None:
                // With no buttons the dialog cannot close itself. The caller must close the
                // returned popup.
                bCancelEnable = false;
                bConfirmEnable = false;
                break;
        }
		// SetActiveRecursively also switches the button's children, including its label.
		pPopup.m_BtnConfirm.gameObject.SetActiveRecursively(bConfirmEnable);
		pPopup.m_BtnCancel.gameObject.SetActiveRecursively(bCancelEnable);

		pPopup.m_BtnConfirm.transform.localPosition = vConfirmPos;
		pPopup.m_BtnCancel.transform.localPosition = vCancelPos;
		return pPopup;
    }


    /// <summary> Create a popup with Yes and Cancel buttons. It doesn't not close itself.
    /// Lokaki.GetText("yes_bar_upper") is use as confirm_label, and Lokaki.GetText("cancel_bar_upper") is used as cancel_label.</summary>
    /// <param name="confirmCallback">The callback to call when user confirm.</param>
    /// <param name="sTitle">The popup title.</param>
    /// <param name="sDescription">The popup description.</param>
   public static BingoPopupBase ShowYesCancel(string sTitle, string sDescription,
                                                 PopupYesCancel.Callback confirmCallback)
   {
       // No cancel callback, so Cancel only does what the popup does on its own.
       return ShowPopupDialog(INPUT_TYPE.YesCancel, sTitle, sDescription,
                         confirmCallback, null, Lokaki.GetText("yes_bar_upper"), Lokaki.GetText("cancel_bar_upper"));
   }

   /// <summary> Create a popup with Yes and Cancel buttons. It doesn't not close itself.
   /// Lokaki.GetText("yes_bar_upper") is use as confirm_label, and Lokaki.GetText("cancel_bar_upper") is used as cancel_label.</summary>
   /// <param name="confirmCallback">The callback to call when user confirm.</param>
   /// <param name="sDescription">The popup description.</param>
   public static BingoPopupBase ShowYesCancel(string sDescription,
                                                 PopupYesCancel.Callback confirmCallback)
   {
       // Same dialog with an empty title.
       return ShowYesCancel(string.Empty, sDescription, confirmCallback);
   }

   /// <summary> Create a popup with confirm buttons. It doesn't not close itself.
   /// Lokaki.GetText("buyin_accept_btn") is use as confirm_label. No cancel button.</summary>
   /// <param name="confirmCallback">The callback to call when user confirm.</param>
   /// <param name="sDescription">The popup description.</param>
   public static BingoPopupBase ShowConfirm(string sTitle, string sDescription,
                                               PopupYesCancel.Callback confirmCallback)
   {
       return ShowPopupDialog(INPUT_TYPE.Confirm, sTitle , sDescription,
                           confirmCallback, null, Lokaki.GetText("buyin_accept_btn"), string.Empty);
   }

   /// <summary> Create a popup with confirm buttons. It doesn't not close itself.
   /// Lokaki.GetText("buyin_accept_btn") is use as confirm_label. No cancel button.</summary>
   /// <param name="sDescription">The popup description.</param>
   public static BingoPopupBase ShowConfirm(string sDescription)
   {
       // Resolves to the (title, description, label) overload. The localized text is the button
       // label and there is no confirm callback.
       return ShowConfirm(string.Empty, sDescription, Lokaki.GetText("buyin_accept_btn"));
   }

   /// <summary> Create a popup with confirm buttons. It doesn't not close itself.
   /// Lokaki.GetText("buyin_accept_btn") is use as confirm_label. No cancel button.</summary>
   /// <param name="confirmCallback">The callback to call when user confirm.</param>
   /// <param name="sDescription">The popup description.</param>
   public static BingoPopupBase ShowConfirm(string sDescription,
                                               PopupYesCancel.Callback confirmCallback)
   {
       return ShowConfirm(string.Empty, sDescription, confirmCallback);
   }

   /// <summary> Create a popup with confirm button with specific label. It doesn't not close itself.
   /// No cancel button.</summary>
   /// <param name="confirmCallback">The callback to call when user confirm.</param>
   /// <param name="sDescription">The popup description.</param>
   public static BingoPopupBase ShowConfirm(string sDescription,
                                               PopupYesCancel.Callback confirmCallback, string sConfirmLabel)
   {
       // No title
       return ShowPopupDialog(INPUT_TYPE.Confirm, string.Empty, sDescription,
                           confirmCallback, null, sConfirmLabel, string.Empty);
   }

   /// <summary> Create a popup with confirm button "Lokaki.GetText("buyin_accept_btn")" as label. It doesn't not close itself.
   /// No cancel button.</summary>
   /// <param name="sTitle">The popup title.</param>
   /// <param name="sDescription">The popup description.</param>
   public static BingoPopupBase ShowConfirm(string sTitle, string sDescription)
   {
       // Resolves to the label overload, so the confirm button has no callback.
       return ShowConfirm(sTitle, sDescription, Lokaki.GetText("buyin_accept_btn"));
   }

   /// <summary> Create a popup with confirm button with specific label. It doesn't not close itself.
   /// No cancel button.</summary>
   /// <param name="sTitle">The popup title.</param>
   /// <param name="sDescription">The popup description.</param>
   public static BingoPopupBase ShowConfirm(string sTitle, string sDescription, string sConfirmLabel)
   {
       // Null confirm callback: the button only does what the popup does by default.
       return ShowPopupDialog(INPUT_TYPE.Confirm, sTitle, sDescription,
                         null, null, sConfirmLabel, string.Empty);            
   }
   /// <summary> Create a popup with no buttons. It doesn't not close itself.</summary>
   /// <param name="sTitle">The popup title.</param>
   /// <param name="sDescription">The popup description.</param>
   public static BingoPopupBase ShowMessage(string sTitle, string sDescription)
   {
       return ShowPopupDialog(INPUT_TYPE.None, sTitle, sDescription, null, null, string.Empty, string.Empty);
   }
   
	/// <summary>
	/// Highlight an array of words in one color. Does not change the popup values
	/// </summary>
	/// <param name="popup">The Popup which description will be change to higlight text.</param>
	/// <param name="cHighlightColor">The highlight color.</param>
	/// <param name="vTexts">The texts to highlight.</param>
	public static void HighlightOccurrences(BingoPopupBase popup, Color cHighlightColor, params string[] vTexts)
	{
		// Only PopupYesCancel descriptions are changed. Other popup types are left as they are
		// without notice.
		if (popup is PopupYesCancel)
		{
			PopupYesCancel pPopup = (PopupYesCancel)popup;
			// Every string in vTexts is recolored, and the rest keeps the current description
			// color.
			pPopup.SetDescription(UtilityScript.ParseColor(pPopup.GetDescription(), pPopup.GetDescriptionColor(), cHighlightColor, vTexts));
		}
	}
	

}
