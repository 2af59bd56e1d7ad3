/*
 * Shows one game-room player as a name label and a downloaded image. SetPlayerData stores the data
 * and, when asked, refreshes the image and name. SetPlayerImage queues a download through
 * UtilityWWW and adds its loading placeholder to the list container; OnLoadImageEnd removes that
 * placeholder when the download calls back.
 */
using UnityEngine;

public class BingoPlayerBase : MonoBehaviour
{
    [HideInInspector]
    public GameRoomPlayerData m_data;

    public GameObject m_PlayerImage;

    public SpriteText NameLabel;

    public UIListItemContainer m_pContainer;

    public virtual string Name
    {
        get { return NameLabel.Text; }
        set {
            if (NameLabel != null)
            {
                NameLabel.Text = value;
            }
        }
    }

    public virtual void SetPlayerData(GameRoomPlayerData player, bool bUpdateFields)
    {
        // Same player id as the stored data returns before anything changes, so repeated updates
        // do not restart the image download.
        if (m_data != null && player != null && m_data.iPlayerId == player.iPlayerId)
        {
            return;
        }

        m_data = player;

        // A null player clears the stored data but leaves the name and image as they were.
        if (bUpdateFields == true && player != null)
        {
            SetPlayerImage();
            Name = player.sName;
        }
    }

    public virtual void SetPlayerData(GameRoomPlayerData player)
    {
        SetPlayerData(player, true);
    }

    public virtual void SetPlayerImage(string sUrl)
    {
        ImageToDownload pImageToDownload = new ImageToDownload( m_PlayerImage,
            sUrl,
            new UtilityWWW.Callback(OnLoadImageEnd));

        UtilityWWW.AddToList(pImageToDownload);

        if (m_pContainer != null && pImageToDownload.GetLoadingImage() != null)
        {
            m_pContainer.AddChild(pImageToDownload.GetLoadingImage(), true);
        }
    }


    public virtual void SetPlayerImage()
    {
        if (m_data != null)
        { SetPlayerImage(m_data.m_sImage); }
    }

    protected void OnLoadImageEnd(IObjectToLoad loadedImage)
    {
        if (loadedImage is ImageToDownload)
        {
            ImageToDownload pImageToDownload = (ImageToDownload)loadedImage;

            if (m_pContainer != null && pImageToDownload.GetLoadingImage() != null)
            {
                m_pContainer.RemoveChild(pImageToDownload.GetLoadingImage());
            }
        }
    }

}
