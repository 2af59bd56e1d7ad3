using UnityEngine;

/// <summary> Popup shows a message, and need user confirmation(yes/no) to close the popup. </summary>
public class PopupConfirm : BingoPopupBase
{
	[SerializeField]
	private SpriteText TitleLabel;

    [SerializeField]
    private SpriteText DescriptionLabel;

    [SerializeField]
    private SpriteText ConfirmLabel;

    private MonoBehaviour m_script;
    private string m_sMethodToInvoke;

    /// <summary> Close the popup and invoke the method given on open. </summary>
    public void OnConfirmClick()
    {
        // Calls the method by name after a delay of 0. OpenConfirm must have set both fields
        // before this runs.
        m_script.Invoke(m_sMethodToInvoke, 0);
        BingoUIBase.guiController.CloseCurrentPopup();
    }

    /// <summary> Open the popup. </summary>
    public void OpenConfirm(MonoBehaviour script, string sMethod)
    {
        OpenPanel();

        // Script and method are stored after OpenPanel, so they are still unset while the panel is
        // opening.
        m_script = script;
        m_sMethodToInvoke = sMethod;
    }


    /// <summary>
    /// Set the popup description text.
    /// </summary>
    public void SetPopupDescription(string text)
    {
        DescriptionLabel.Text = text;
    }
}
