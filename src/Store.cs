/*
 * Drives the store tab screen. On Start and on each wake it asks LordaRioFacade for shop packs
 * with UpdateShopInfo as the callback. UpdateShopInfo routes each JSON entry by categoryId to a
 * gold pack or powerup slot chosen by the entry's appParams slotId. Start also publishes the
 * instance in m_Instance. OnWake refreshes every item's labels after issuing the request.
 * GetCheapestPack picks the smallest gold pack that covers a needed amount.
 */
using System.Collections;

public class Store : TabControllerBase {
    public static Store m_Instance;

	public StoreGoldPack[] m_StoreGoldPack;
	public StorePowerupBase[] m_StorePowerup;

	protected override void Start()
	{
		base.Start();
		m_Instance = this;
		LordaRioFacade.RequestShopPacks(UpdateShopInfo);
	}

    public void Log(string msg)
    {
        Defs.Log("[" + name + "] " + msg);
    }

    public void UpdateShopInfo(string jsonString)
    {
        // An empty string or an empty JSON object aborts the update and leaves all slots as they
        // were.
        if (jsonString == string.Empty || jsonString == "{}")
        {
            Log("ERROR: UpdateShopInfo was canceled because jsonString is null!");
            return;
        }

        JsonObjectHelper jsonObject = new JsonObjectHelper(jsonString);

        if (jsonObject.IsInitialized())
        {
            ArrayList dataArray = jsonObject.ToArray("data");
            if (dataArray == null)
            {
                return;
            }
            for (int i = 0; i < dataArray.Count; i++)
            {
                JsonObjectHelper currentObj = new JsonObjectHelper(dataArray[i]);
                if (currentObj.IsInitialized())
                {
                    int iCategoryId = currentObj.GetInt("categoryId");

                    // appParams is a JSON string nested in the entry, so it is parsed on its own
                    // to read slotId.
                    JsonObjectHelper appParams = new JsonObjectHelper(currentObj.GetString("appParams"));
                    if (appParams.IsInitialized())
                    {
                        int iSlotId = appParams.GetInt("slotId");

                        // Category 1 fills gold packs and category 2 fills powerups; other
                        // categories are ignored. slotId indexes the arrays directly, so it must
                        // lie within their bounds.
                        switch (iCategoryId)
                        {
                            case 1: //GOld pack
                                m_StoreGoldPack[iSlotId].SlotId = iSlotId;
                                m_StoreGoldPack[iSlotId].Data = currentObj;
                                break;
                            case 2: //Powerup
                                m_StorePowerup[iSlotId].Data = currentObj;
                                break;
                        }
                    }
                    else
                    {
                        Log("could not create json");
                    }
                }
                else
                {
                    Log("could not create json: " + dataArray[i]);
                }
            }
        }
    }

	protected override void OnWake()
	{
		base.OnWake();
		LordaRioFacade.RequestShopPacks(UpdateShopInfo);
		foreach( StoreGoldPack pack in m_StoreGoldPack )
		{
			pack.UpdateInfo();
		}
		foreach( StorePowerupBase powerup in m_StorePowerup )
		{
			powerup.UpdateInfo();
		}
	}

	public void OpenGoldPackPanel()
	{
		UIPanelManager panelManager = guiController.MenuManager;
		
		if(panelManager.CurrentPanel != selfPanel)
		{
			panelManager.BringIn(selfPanel);
			// When the store is not the current panel, the tab is remembered in m_iTabToFocus.
			// TabControllerBase.OnWake selects it once the panel wakes.
			m_iTabToFocus = 1;
		}
		else
		{
			SetCurrentPanel(1);
		}
	}
	
	public void OpenPowerupPanel()
	{
		OpenGoldPackPanel();
	}

	public StoreGoldPack GetCheapestPack(int iAmountNeeded)
	{
		if(iAmountNeeded <= 0)
		{
			return null;
		}
		// The last pack serves as fallback. A pack replaces it only if it covers the need and
		// holds strictly less. For example, amounts 100, 500 and 1000 with a need of 300 give 500,
		// while a need of 5000 still returns the last pack.
		StoreGoldPack bestPack = m_StoreGoldPack[m_StoreGoldPack.Length - 1];
		
		foreach(StoreGoldPack pack in m_StoreGoldPack)
		{
			if(iAmountNeeded <= pack.Amount && pack.Amount < bestPack.Amount)
			{
				bestPack = pack;
			}
		}
		
		return bestPack;
	}
}
