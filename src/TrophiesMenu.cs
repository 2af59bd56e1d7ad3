/*
 * Shows a player's trophy collection as Category rows laid out in a two-by-three grid.
 * OpenPanelForUser sets the user id and opens the panel. OpenPanel does nothing while the id is
 * -1, and disabling the menu resets it to -1. Each wake calls UpdateInfo. For the local player on
 * Android or iPhone, UpdateInfo loads owned item counts per category from LordaRioFacade;
 * otherwise it fills three slots per category at random. Category clicks open the popup only for
 * the local player.
 */
using UnityEngine;

/// Los jugadores ganan trofeos completando tareas a lo largo del juego.
/// Este menú muestra el progreso en la colección de trofeos

public class TrophiesMenu : BingoMenuBase
{
    /// Describe 6 categorías, deben ser 6
    /// Se tienen que hacer coincidir los campos con los fondos
    public Category[] m_vCategories;


    [HideInInspector]
    public int m_iUserIdToShow;


    public TrophiesPopupInfo popupInfo;

    protected bool m_bIsSelfPlayer;
    // Use this for initialization
    protected override void Start()
    {
        base.Start();

        // -1 keeps OpenPanel closed until OpenPanelForUser sets a real id.
        m_iUserIdToShow = -1;


        Vector2 spacing = new Vector2(3, 1.2f);

        for (int i = 0; i < m_vCategories.Length; i++)
        {
            // The column term i % 3 - 1 gives x values of -3, 0 and 3. The first three categories
            // sit on the top row at y 1.2 and the rest at -1.2, so i = 4 lands at (0, -1.2).
            Vector3 position = new Vector3((i % 3 - 1) * spacing.x, (i < 3 ? spacing.y : -spacing.y));
            Category category = m_vCategories[i];
            category.transform.localPosition = position;

            // TrophiesPopupInfo uses this id to compute localized text ids and the pack id range
            // for the category.
            category.m_iId = i;
        }

    }

    protected override void OnDisable()
    {
        base.OnDisable();
        m_iUserIdToShow = -1;
    }

    public override void OpenPanel()
    {
        if (m_iUserIdToShow == -1)
        {
            return;
        }
        base.OpenPanel();
    }

    protected override void OnWake()
    {
        base.OnWake();
        UpdateInfo();
    }

	/// Causes the trophy window to open and display the given user's collection.
	/// <param name="id">the user id whose collection should be displayed.</param>
    public void OpenPanelForUser(int id)
    {
        m_iUserIdToShow = id;

        OpenPanel();
    }

    public void UpdateInfoByCategory(int iCategory)
    {
        bool[] vbValues = new bool[Defs.CATEGORY_MAX_ITEM];
        int[] vItemCounts = new int[Defs.CATEGORY_MAX_ITEM];
        // Category n asks for item ids 100+10n through 103+10n, so category 2 asks for 120 to 123.
        // Any other value keeps the zero-filled array, which marks every slot not owned.
        switch (iCategory)
        {
            case 0:
                vItemCounts = LordaRioFacade.GetPlayerItemCountById(new int[] { 100, 101, 102, 103 });
                break;
            case 1:
                vItemCounts = LordaRioFacade.GetPlayerItemCountById(new int[] { 110, 111, 112, 113 });
                break;
            case 2:
                vItemCounts = LordaRioFacade.GetPlayerItemCountById(new int[] { 120, 121, 122, 123 });
                break;
            case 3:
                vItemCounts = LordaRioFacade.GetPlayerItemCountById(new int[] { 130, 131, 132, 133 });
                break;
            case 4:
                vItemCounts = LordaRioFacade.GetPlayerItemCountById(new int[] { 140, 141, 142, 143 });
                break;
            case 5:
                vItemCounts = LordaRioFacade.GetPlayerItemCountById(new int[] { 150, 151, 152, 153 });
                break;
            default:
                break;
        }

        for (int i = 0; i < Defs.CATEGORY_MAX_ITEM; i++)
        {
            // An item counts as owned when the player holds at least one. The returned array needs
            // at least CATEGORY_MAX_ITEM entries.
            vbValues[i] = vItemCounts[i] > 0;
        }

        m_vCategories[iCategory].SetCategory(vbValues);
    }
    public void UpdateInfo()
    {
        if (Player.m_data == null)
        {
            return;
        }
        if (m_iUserIdToShow == Player.m_data.iPlayerId)
        {
            m_bIsSelfPlayer = true;
            // Only mobile platforms read real counts; other platforms show random flags.
            if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
            {
                UpdateInfoByCategory(0);
                UpdateInfoByCategory(1);
                UpdateInfoByCategory(2);
                UpdateInfoByCategory(3);
                UpdateInfoByCategory(4);
                UpdateInfoByCategory(5);
            }
            else
            {
                for (int i = 0; i < Defs.MAX_CATEGORY; i++)
                {
                    // Only slots 0 to 2 are randomized, so any later slots keep their previous
                    // state.
                    for (int j = 0; j < 3; j++)
                    {
                        m_vCategories[i][j] = Random.Range(0, 2) == 0;
                    }
                }
            }
        }
        else
        {
            m_bIsSelfPlayer = false;

            for (int i = 0; i < Defs.MAX_CATEGORY; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    m_vCategories[i][j] = Random.Range(0, 2) == 0;

                }
            }
        }
    }
    public void OnClickCategory(Category category)
    {
        // m_bIsSelfPlayer comes from the last UpdateInfo. Another player's collection plays the
        // deny sound and does not open the popup.
        if (m_bIsSelfPlayer)
        {
            ClbSound.Play(BingoAudioList.m_Instance.m_ButtonClick, SOUND_GROUP.SFX);

            popupInfo.OpenPanelForCategoryId(category);
        }
        else
        {
            ClbSound.Play(BingoAudioList.m_Instance.m_DenyClick, SOUND_GROUP.SFX);
        }
    }
}
