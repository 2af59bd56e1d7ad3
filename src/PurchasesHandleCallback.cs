// SDK callback component on "Connector" for the virtual shop: hands the shop packs to the listeners waiting for them,
// and ends a purchase with the SDK's result.
using System.Collections.Generic;
using UnityEngine;

public class PurchasesHandleCallback : MonoBehaviour
{
	public delegate void OnItemShopUpdate(string jsonString);
	public delegate void OnPurchaseSuccess();
	
	private static PurchasesHandleCallback m_Instance;
	private static OnPurchaseSuccess m_pOnPurchaseSuccess;
	private static bool m_bBuying = false;
	
	private List<OnItemShopUpdate> m_vShopListeners = new List<OnItemShopUpdate>();
	
	public static PurchasesHandleCallback GetInsance()
	{
		if (m_Instance == null)
		{
			m_Instance = GameObject.Find("Connector").GetComponentInChildren<PurchasesHandleCallback>();
		}
		return m_Instance;
	}
	
	// the listener is called once, with the next shop packs
	public void AddItemUpdateEvent(OnItemShopUpdate pCallback)
	{
		if (!m_vShopListeners.Contains(pCallback))
		{
			m_vShopListeners.Add(pCallback);
		}
	}
	
	public void OnVShopInfoUpdated(string jsonString)
	{
		List<OnItemShopUpdate> vListeners = m_vShopListeners;
		m_vShopListeners = new List<OnItemShopUpdate>();
		foreach (OnItemShopUpdate pListener in vListeners)
		{
			pListener(jsonString);
		}
	}
	
	// iType: 1 gold pack (store), 2 trophy item
	public static void StartPurchase(int iType, OnPurchaseSuccess pCallback)
	{
		m_bBuying = true;
		m_pOnPurchaseSuccess = pCallback;
	}
	
	public static bool IsByingInProcess()
	{
		return m_bBuying;
	}
	
	// {packId, status (0 = bought, else Defs.SHOP_ERROR_*), bingoGold}
	public void OnPurchaseResult(string sJsonData)
	{
		JsonObjectHelper jHelper = new JsonObjectHelper(sJsonData);
		OnPurchaseSuccess pCallback = m_pOnPurchaseSuccess;
		m_bBuying = false;
		m_pOnPurchaseSuccess = null;
		
		int iStatus = jHelper.GetInt("status");
		if (iStatus == Defs.SHOP_ERROR_NO_GOLD)
		{
			PopupInputDialog.ShowConfirm(Lokaki.GetText(44));
		}
		if (iStatus != 0)
		{
			return;
		}
		
		if (Player.m_data != null)
		{
			Player.m_data.iMoney = jHelper.GetInt("bingoGold");
			LordaRioFacade.SetUserData(Defs.UCOOKIES_GOLD_PLAYER, Player.m_data.iMoney.ToString());
		}
		if (pCallback != null)
		{
			pCallback();
		}
	}
}
