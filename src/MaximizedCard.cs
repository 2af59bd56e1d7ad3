/*
 * A singleton popup that shows one player's bingo cards at full size, opened from a minimized
 * card. OpenPanel stores the source controller and starts UpdateComponents, which builds the
 * full-size views, copies each ball group and enabled flag into playerCardController, and then
 * fills in the player's name, image and friend button. If any ball group is missing, card data for
 * that player is requested from the multiplayer script. The show and hide animations slide the
 * panel vertically, and they hide or show m_vObjectsToDisable around the popup.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class MaximizedCard : BingoPopupBase
{
	/// <summary>
	/// Set in Start, so GetInstance returns null until this object's Start has run.
	/// </summary>
	private static MaximizedCard m_Instance;

	public EnemyPlayerCardController playerCardController;
	
	public SpriteText m_LabelName;
	public GameObject m_PlayerImage;
	public GameObject[] m_vObjectsToDisable;

	/// <summary>
	/// The card controller now on display; OnDisable sets it to null, so the friend actions only
	/// work while the panel is open.
	/// </summary>
	protected MinimizedCardController m_pCurrentCardData;

	public UIButton m_FriendButton;

	public static MaximizedCard GetInstance()
	{
		return m_Instance;
	}

	protected override void Start()
	{
		base.Start();
		m_Instance = this;
	}

	public void OpenPanel(MinimizedCardController data)
	{
		// A null controller is ignored and the panel stays closed.
		if (data != null)
		{
			m_pCurrentCardData = data;
			base.OpenPanel();

			StartCoroutine(UpdateComponents(data));
		}
	}	

	protected IEnumerator UpdateComponents(MinimizedCardController data)
	{
		yield return null;

		bool bFoundNull = false;

		// The loop below reads playerCardController.m_vPlayerCard by index, so the views must
		// exist first, and this needs at least as many entries as data.m_vBallGroupData.
		yield return StartCoroutine(playerCardController.CreateViews());

		for (int x = 0; x < data.m_vBallGroupData.Length; ++x)
		{
			PlayerCardSet cardSet = playerCardController.m_vPlayerCard[x];
			cardSet.m_Card.UpdateAllNumbersInfo(data.m_vBallGroupData[x]);
	    	cardSet.m_bEnabled = data.IsCardEnabled(x);
			playerCardController.SetCardEnabled(x, cardSet.m_bEnabled);
			// One missing ball group is enough for a single data request after the loop.
			if (!bFoundNull && data.m_vBallGroupData[x] == null)
			{
				bFoundNull = true;
			}
		}
		yield return null;

		
		playerCardController.SetCurrentCardIndex(data.iCurrentIndex, false);

		if (bFoundNull)
		{
			OnNullCardFound(data.m_PlayerData);
		}


		UpdateFriendButton();

		m_LabelName.Text = data.m_PlayerData.sName;
		UtilityWWW.LoadImage(m_PlayerImage, data.m_PlayerData.m_sImage);
		yield return null;

		playerCardController.UpdateCardsVisibility();

		yield return new WaitForSeconds(0.2f);

		// The objects are hidden only after the panel has settled; DoHideAnimation shows them
		// again.
		SetObjectsActive(false);	
	}

	protected void OnDisable()
	{
		m_pCurrentCardData = null;
	}

	protected override void DoShowAnimation()
	{
		// The panel starts 8 units above its rest position and drops to y 0 after a 0.2 s delay,
		// over 0.3 s, keeping its original z.
		float zPos = gameObject.transform.localPosition.z;
		gameObject.transform.localPosition = new Vector3(0, 8f, zPos);

		AnimatePosition.Do(gameObject, 
							EZAnimation.ANIM_MODE.To, 
							new Vector3(0f, 0f, zPos), 
							EZAnimation.circOut,
							0.3f,
							0.2f, //delay
							null,
							OnShow); //on complete
	}

	protected override void DoHideAnimation()
	{
		SetObjectsActive(true);

		AnimatePosition.Do(gameObject, 
							EZAnimation.ANIM_MODE.To, 
							new Vector3(0f, 9f, gameObject.transform.localPosition.z), 
							EZAnimation.backIn,
							0.3f,
							0f,
							null,
							OnHide); //on complete
	}

	protected void SetObjectsActive(bool bActive)
	{
		foreach (GameObject go in m_vObjectsToDisable)
		{
			UtilityScript.SetGameObjectVisible(go, bActive);
		}
	}

	protected void OnNullCardFound(GameRoomPlayerData player)
	{		
		// The request is sent only when a multiplayer script exists and the player is known.
		GamePlayMenu gamePlayMenu = GamePlayMenu.GetInstance();
		if (gamePlayMenu.MultiplayerScript != null && player != null)
		{
			gamePlayMenu.MultiplayerScript.RequestCardDataMessage(player.iPlayerId);
		}
	}

	protected void UpdateFriendButton()
	{
		bool bIsFriend = false;
		if (m_pCurrentCardData != null)
		{
			// The button is hidden for existing friends and shown for everyone else.
			bIsFriend = Player.m_Friends.HasFriend(m_pCurrentCardData.m_PlayerData);
			if (bIsFriend)
			{
				m_FriendButton.Hide(true);
			}
			else
			{
				m_FriendButton.Hide(false);
			}
		}


	}

	public void OnClickFriend()
	{
		LordaRioFacade.ExecAppCommand("jumpToUserProfile", m_pCurrentCardData.m_PlayerData.iPlayerId.ToString());
	}

	public void OnAddFriend(int iPlayerId)
	{
		Player.m_Friends.AddAsFriend(iPlayerId);
		// The button is refreshed so it hides once the player has been added.
		UpdateFriendButton();
	}
}
