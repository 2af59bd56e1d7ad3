/*
 * Tracks achievement progress and reports unlocks through LordaRioFacade.AchieveItem, with one
 * shared instance from GetSelf. UpdateVItemList fills a category-by-item ownership grid from the
 * player's item counts, and CheckAllTrophyAchievement reads that grid, so the grid must be built
 * first or the check does nothing. Two counters live on the instance: a bingo win streak reset by
 * OnLostBingo, and a play count that only grows. Calls to methods marked
 * Conditional("USE_ACHIEVEMENTS") are removed by the compiler unless that symbol is defined.
 */
using UnityEngine;
using System.Diagnostics;
public class AchievementManager
{
    /// <summary>
    /// Bingo wins since the last OnLostBingo; drives the streak awards.
    /// </summary>
    public int m_iBingoAmount;
    /// <summary>
    /// Number of CheckCommitedPlayerAchievement calls on this instance.
    /// </summary>
    public int m_iPlayAmout;
	// store all items achieved, per category
	public bool[][] m_vCategories ;
    public static AchievementManager m_pSelf ;

	// Constructor
	public AchievementManager ()
	{
	
	}

    public static AchievementManager GetSelf()
    {
        if (m_pSelf == null)
        {
            m_pSelf = new AchievementManager();
        }
        return m_pSelf;
    }
	
	
	// update inventory items list
	public void UpdateVItemList()
	{
		int[] iUserItems = null; ;
		
		// The arrays are allocated once and reused; later calls only overwrite the flags.
		if(m_vCategories == null)
			m_vCategories = new bool[Defs.MAX_CATEGORY][];// store all items information
		
		for(int i = 0; i < Defs.MAX_CATEGORY; ++i) // go through all categories
		{	
			if(m_vCategories[i] == null)
				m_vCategories[i] = new bool[Defs.CATEGORY_MAX_ITEM]; // store all items per category

			// get artifacts count per category
			switch(i)
			{
				case 0: // trophy cat (100-103)
						// Each case asks for four consecutive ids; entry n of the returned counts
						// is item n of the category.
						iUserItems =LordaRioFacade.GetPlayerItemCountById(new int[]{100,101,102,103});
						break;
						
				case 1: // photo cat (110 - 113)
						iUserItems =LordaRioFacade.GetPlayerItemCountById(new int[]{110,111,112,113});
						break;

				case 2: // boot cat (120 - 123)
						iUserItems = LordaRioFacade.GetPlayerItemCountById(new int[]{120,121,122,123});
						break;
				case 3: // abstracts cat (130 - 133)
						iUserItems = LordaRioFacade.GetPlayerItemCountById(new int[]{130,131,132,133});
						break;
				case 4: // avatar cat (140 - 142)
						iUserItems = LordaRioFacade.GetPlayerItemCountById(new int[]{140,141,142,143});
						break;
				case 5:
						iUserItems = LordaRioFacade.GetPlayerItemCountById(new int[]{150,151,152,153});
						break;
			}
		
			// update all items states
			for(int n = 0; n < Defs.CATEGORY_MAX_ITEM; ++n)
			{
				// An item counts as owned when its count is above zero, and a null result marks
				// the whole row unowned. Example: counts {2,0,1,0} give {true,false,true,false}.
				// Indexing assumes the result holds at least CATEGORY_MAX_ITEM entries.
				m_vCategories[i][n] = (iUserItems == null)? false : iUserItems[n] > 0;
			}
		} // loop

		
		
		// For Fast debug Only 
	 	Print();
	}
	
	/// <summary>
	/// Builds a text dump of the grid; returns at once if the grid was never built.
	/// </summary>
	public void Print()
	{
		if(m_vCategories == null)
			return;
		
		string str = string.Empty;

			for(int i = 0; i < Defs.MAX_CATEGORY; ++i)
			{	
				for(int n = 0; n < Defs.CATEGORY_MAX_ITEM; ++n)
				{
					str += "[" + i + "," + n + ": " + ((m_vCategories[i][n])? "true]": "false]  ");
				}
			}
	}

    [Conditional("USE_ACHIEVEMENTS")]
    public void CheckSlotMachineAchievement()
    {
        int iWinCount = Player.m_data.m_iSlotMachineWon;
        // Adds one so the win being processed is counted; the stored value itself is not changed
        // here.
        iWinCount++;
        // Highest tier is checked first and each branch returns, so one call awards at most one
        // achievement.
        if (iWinCount >= Defs.ACHIEVEMENT_AMOUNT_WON_SLOTMACHINE_3)
        {
            LordaRioFacade.AchieveItem((int)Defs.m_eAchievement.il8nSlotMachineMaster);
            return;
        }
        if (iWinCount >= Defs.ACHIEVEMENT_AMOUNT_WON_SLOTMACHINE_2)
        {
            LordaRioFacade.AchieveItem((int)Defs.m_eAchievement.il8nLuckyGambler);
            return;
        }
        if (iWinCount >= Defs.ACHIEVEMENT_AMOUNT_WON_SLOTMACHINE_1)
        {
            LordaRioFacade.AchieveItem((int)Defs.m_eAchievement.il8nHighroller);
            return;
        }
    }

    public void CheckBingoAchievement()
    {
        m_iBingoAmount++;

        // Every threshold met is passed to AchieveItem on each call, so lower tiers are sent again
        // with higher ones.
        if (Player.m_data.m_iBingoWon >= Defs.ACHIEVEMENT_AMOUNT_WON_BINGO_1)
            LordaRioFacade.AchieveItem((int)Defs.m_eAchievement.il8nBingoProfessional);

        if (Player.m_data.m_iBingoWon >= Defs.ACHIEVEMENT_AMOUNT_WON_BINGO_3)
            LordaRioFacade.AchieveItem((int)Defs.m_eAchievement.il8nBingoExpert);

        if (Player.m_data.m_iBingoWon >= Defs.ACHIEVEMENT_AMOUNT_WON_BINGO_4)
            LordaRioFacade.AchieveItem((int)Defs.m_eAchievement.il8nBingomaniac);

        if (Player.m_data.m_iBingoWon >= Defs.ACHIEVEMENT_AMOUNT_WON_BINGO_5)
            LordaRioFacade.AchieveItem((int)Defs.m_eAchievement.il8nBingoGod);

        // These two tiers use the streak counter, not total wins.
        if (m_iBingoAmount >= Defs.ACHIEVEMENT_AMOUNT_WON_BINGO_2)
            LordaRioFacade.AchieveItem((int)Defs.m_eAchievement.il8nLuckySeat);

        if (m_iBingoAmount >= Defs.ACHIEVEMENT_AMOUNT_WON_BINGO_6)
            LordaRioFacade.AchieveItem((int)Defs.m_eAchievement.il8nUnbeatable);

        // Sent on every call, with no threshold.
        LordaRioFacade.AchieveItem((int)Defs.m_eAchievement.il8nLuckycharm);
    }

    public void OnLostBingo()
    {
        m_iBingoAmount = 0;
    }

    public void CheckCommitedPlayerAchievement()
    {
        m_iPlayAmout++;
        // Like bingo, every play threshold reached is sent again on each later call.
        if (m_iPlayAmout >= Defs.ACHIEVEMENT_AMOUNT_PLAY_1)
            LordaRioFacade.AchieveItem((int)Defs.m_eAchievement.il8n6864la36);

        if (m_iPlayAmout >= Defs.ACHIEVEMENT_AMOUNT_PLAY_2)
            LordaRioFacade.AchieveItem((int)Defs.m_eAchievement.il8n6862l90b);

        if (m_iPlayAmout >= Defs.ACHIEVEMENT_AMOUNT_PLAY_3)
            LordaRioFacade.AchieveItem((int)Defs.m_eAchievement.il8n686213e6);
    }

    public void CheckItemAchievement(int iWonItem, int iAmount)
    {
        switch (iWonItem)
        {
            case (int)Defs.m_eBonusIDs.il8nFreeGame:

                break;
        }
    }
	

	// Check if user have all trophys per wonned trophy
    [Conditional("USE_ACHIEVEMENTS")]
    public void CheckAllTrophyAchievement(int iWonTrophyId)
    {
        // Without a grid from UpdateVItemList nothing is awarded.
        if (m_vCategories == null)
        {
            return;
        }

		// find wonned trophy category
		int iCategoryId = GetTrophyCategory(iWonTrophyId);
		
		bool bHaveAllTrophys = true; // if player has all owned trophys need to find out if player has all trophys
		bool bAllCatTrophys = true; // mark if player owned all see only 1 cat trophys
	
		// loop thorug the same category per wonned trophy
		for(int n = 0; n < Defs.CATEGORY_MAX_ITEM; ++n)
		{
			// One missing item in the won trophy's row is enough to skip all awards.
			if(!m_vCategories[iCategoryId][n])
			{
				bAllCatTrophys = false;
				break;
			}
		}
		
		// if player owned all trophys in the same category than need to check other cats
		if(bAllCatTrophys)
		{
			// Reached only when that row is complete; scans every row and stops at the first gap.
			for(int i = 0; i < Defs.MAX_CATEGORY; ++i)
			{	
				if(!bHaveAllTrophys)
					break;
				
				for(int n = 0; n < Defs.CATEGORY_MAX_ITEM; ++n)
				{
					if(!m_vCategories[i][n])
					{
						bHaveAllTrophys = false;
						break;
					}
				}
			}
		
			// The category award is sent whenever its row is complete, even if other rows are not.
			LordaRioFacade.AchieveItem(TrophyIdToAchievementId(iCategoryId));
			if(bHaveAllTrophys)
			{
				LordaRioFacade.AchieveItem((int)Defs.m_eAchievement.il8nTrophyKeeper);
			}

		}	
    }
	
	
    public void CheckGamePointsAchievement()
    {
        // Only the highest medal reached is sent. The lowest tier uses a strict comparison, so
        // points exactly at its threshold award nothing.
        if (Player.m_data.m_iGamePoints >= Defs.ACHIEVEMENT_AMOUNT_POINTS_MEDAL_3)
        {
            LordaRioFacade.AchieveItem((int)Defs.m_eAchievement.il8nBingoTitan);
        }
        else if (Player.m_data.m_iGamePoints >= Defs.ACHIEVEMENT_AMOUNT_POINTS_MEDAL_2)
        {
            LordaRioFacade.AchieveItem((int)Defs.m_eAchievement.il8nBingoMiner);
        }
        else if (Player.m_data.m_iGamePoints > Defs.ACHIEVEMENT_AMOUNT_POINTS_MEDAL_1)
        {
            LordaRioFacade.AchieveItem((int)Defs.m_eAchievement.il8nBingoStarter);
        }
    }
    
	
	
	public int TrophyIdToAchievementId(int iTrophy)
    {
        // Takes a category index as returned by GetTrophyCategory; unknown indices give -1.
        switch (iTrophy)
        {
			case 0: // Trophy
				return (int)Defs.m_eAchievement.il8nTrophyCollector;
			case 1: // Photo
				return (int)Defs.m_eAchievement.il8nPhototrophyCollector;
			case 2: // Boots
				return (int)Defs.m_eAchievement.il8nBootsCollector;
			case 3: // Abstracts
				return (int)Defs.m_eAchievement.il8nAbstractCollector;
			case 4: // Avatars
				return (int)Defs.m_eAchievement.il8nAvatarCollector;
			case 5: // Poker items
				return (int)Defs.m_eAchievement.il8nPokerCollector;
			default:
				return -1;
        }
    }
	
	public int GetTrophyCategory(int iTrophy)
    {
			// Ids 150 to 153 give 5 and ids 100 to 149 map by tens (137 gives 3); anything below
			// 100 or above 153 gives -1.
			if(iTrophy >= 150 && iTrophy <= 153)
			{
				return 5; // Poker items
			}
			else if(iTrophy < 150)
			{
				if(iTrophy >= 140)
				{
            		return 4; // Avatars
				}
	            else if(iTrophy >= 130)
	            {
	                return 3; // Abstracts
	            }
	            else if(iTrophy >= 120)
	            {
	                return 2; // Boots
	            }
	            else if (iTrophy >= 110)
	            {
	                return 1; // Photo
	            }
	            else if(iTrophy >= 100)
	            {
	                return 0; // Trophy
	            }
			}

            return -1;
    }
}
