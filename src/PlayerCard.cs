using UnityEngine;
using System.Collections;
using System;

#region PlayerCardSet
// Description:
// This class helps to pair a playerCard to its mini card.
// Whenever an event gets fired from one of the playerCards, it's necessary to call the matching miniCard.SetBallState
// This class makes this reference easier to get.

public class PlayerCardSet 
{
    // PlayerCard prefab
    public PlayerCardBase m_Card;
    // Mini cards are paired by the set 
    public PlayerMinimizedCard m_MiniCard;

    // Card index (0~4)
    public int m_iIndex;

    // this field indicates whether if the card slot is available to receive bets or not
    public bool m_bEnabled = false;

    public PlayerCardSet(PlayerCardBase card, PlayerMinimizedCard miniCard)
    {
        Set(card, miniCard);
    }

    public PlayerCardSet()
    {

    }

    public void Set(PlayerCardBase card, PlayerMinimizedCard miniCard)
    {
        m_Card = card;
        m_MiniCard = miniCard;
    }
}
#endregion

#region CardControllerBase
// Description:
// This class manages the player cards and their mini cards.
// It generally reacts listening to the PlayerCardBase events and map it to each individual call.
//
// Class Diagram:
//
//                     |--> PlayerCardBase >--> CardNumberBase >> CardNumberBall x 24
// CardControllerBase >--> PlayerMiniCard[]
//                     |--> CardNumberBall[24]
//                     |--> other UI stuff

public class CardControllerBase : BingoGameComponentBase, IBingoCardController
{
    // array of the 5 bingo letters used for marking when hitting the center
    public SpriteText[] BingoTexts;

    // Sample of a simple PlayerCard
    public PlayerCardBase m_SampleCard;
    // Sample of a simple PlayerMinimizedCard
    public PlayerMinimizedCard m_SampleMiniCard;

    // Array of the 5 pairs playerCards and miniCards sets.
    [HideInInspector]
    public PlayerCardSet[] m_vPlayerCard;
    // Currently focused card set object.
    [HideInInspector]
    public PlayerCardSet m_CurrentCardSet;

    // UI label
    public SpriteText m_LabelCardNumber;
    // Visible bonus object...
    public GameObject m_BonusParticleSample;
    // feedback stuff
    public SpriteText m_SimpleFeedBackText;
    // Sound played when switching cards
    public AudioSource m_SwitchCardSound;
    // UI
    protected GameObject m_CardsParent = null;
    public GameObject m_CurrentCardIndicator;

    // Whether if the cards were instantiated yet or not.
    protected bool m_bViewsCreated = false;
    
    // UI static sizes and distances, controls cards layout.
    static Vector2 m_vMiniCardDistance = new Vector2(0, 1.1f);
    static Vector2 m_vCardDistance = new Vector2(0, 0);

    protected void Start()
    {
        m_BonusParticleSample.SetActiveRecursively(false);

        AdjustBINGOtextPosition(BingoTexts);

        m_SampleCard.gameObject.active = false;
        m_SampleMiniCard.gameObject.active = false;
    }

    //: Create all the card instances by the sample.
    public IEnumerator CreateViews()
    {
        // Guarded so that running the coroutine twice makes no second set of cards.
        if (m_bViewsCreated)
            yield break;

        m_bViewsCreated = true;
        // The parent is read here because the samples are destroyed at the end.
        m_CardsParent = m_SampleCard.transform.parent.gameObject;

        m_vPlayerCard = new PlayerCardSet[Defs.MAX_CARDS];

        // The yields spread card creation over several frames.
        yield return null; // A DELAY

        for (int i = 0; i < Defs.MAX_CARDS; i++)
        {
            m_vPlayerCard[i] = new PlayerCardSet();

            PlayerCardBase card = CreatePlayerCardView();

            // m_vCardDistance is zero, so every card sits at x 0 and only the active one is shown.
            Vector3 vPos = new Vector3(i * m_vCardDistance.x, 0, 0);
            card.transform.localPosition = vPos;

            card.m_Controller = this;
            card.m_iIndex = i;
            card.gameObject.SetActiveRecursively(false);

            yield return null; // A DELAY

            PlayerMinimizedCard miniCard = CreateMiniCardView();
            // Mini cards stack downward: card i sits at y -1.1 * i, for example card 3 at -3.3.
            vPos = new Vector3(0, i * -m_vMiniCardDistance.y, 0);
            miniCard.transform.localPosition = vPos;
            miniCard.m_Controller = this;
            miniCard.gameObject.SetActiveRecursively(false);

            m_vPlayerCard[i].Set(card, miniCard);
            m_vPlayerCard[i].m_iIndex = i;
            miniCard.m_iIndex = i;

        }
        yield return null; // A DELAY

        // The samples are destroyed only after every copy has been made from them.
        Destroy(m_SampleCard.gameObject);
        Destroy(m_SampleMiniCard.gameObject);
    }


    protected PlayerCardBase CreatePlayerCardView()
    {
        PlayerCardBase result = (PlayerCardBase)GameObject.Instantiate(m_SampleCard);
        result.transform.parent = m_SampleCard.transform.parent;
        result.transform.localScale = Vector3.one;
        result.CreateViews();
        return result;
    }

    protected PlayerMinimizedCard CreateMiniCardView()
    {
        PlayerMinimizedCard result = (PlayerMinimizedCard)GameObject.Instantiate(m_SampleMiniCard);
        result.transform.parent = m_SampleMiniCard.transform.parent;
        result.transform.localScale = Vector3.one;
        result.CreateViews();
        return result;
    }

    protected virtual void OnEnable()
    {
        // On re-enable, the focused card is shown again. With no focus, all cards are hidden, but
        // only once views exist.
        if(m_CurrentCardSet != null)
            SetActiveCard(m_CurrentCardSet);
        else if(m_vPlayerCard != null)
            SetActiveCard(null);
    }


    // Description:
    // Fills every card with its data and bonus, disables all the card slots
    // and clears the current card selection.
    public override IEnumerator Init()
    {
        base.Init();
        // Text 151 contains <number> string that will be replaced to current card number,
        // which is at 1st the first card.
        SetCardIndexLabel(1);

        // Requires CreateViews to have finished, because it walks m_vPlayerCard.
        foreach (PlayerCardSet cardSet in m_vPlayerCard)
        {
            PlayerCardBase card = cardSet.m_Card;
            
            card.m_BallGroupData = PlayerCardBase.tempInit();
            card.UpdateAllNumbersInfo();

            card.ApplyRandomBonus();

            yield return null; // some DELAY
        }

        // All slots start disabled, so no card can be focused until one is enabled.
        for (int i = 0; i < Defs.MAX_CARDS; i++)
            SetCardEnabled(i, false);

        yield return null; // some DELAY
        // -1 clears the focus through MayChangeIndex, which hides every card.
        SetCurrentCardIndex(-1, false);
        // The indicator is pushed far out on z, away from view, until a card is focused.
        m_CurrentCardIndicator.gameObject.transform.localPosition = new Vector3(0, 0, 500);
    }
    #endregion


    #region Base overrides & accesors

    // Description:
    // Clears the currently focused card set.
    public override IEnumerator Deinit()
    {
        base.Deinit();

        m_CurrentCardSet = null;
        return null;
    }
    #endregion
    public void AdjustBINGOtextPosition(SpriteText[] texts)
    {
        for(int c = 0; c < texts.Length; c++)
        {
            // Each letter is placed over column c, with y set to 0 so all letters share one row.
            Vector3 vPos = PlayerCardBase.GetViewPosition(0, c);
            vPos.y = 0;
            texts[c].transform.localPosition = vPos;
        }
    }

    // Description:
    // Principal method to animate the cards panel. Swaps the current focused card with the a new one.
    // bAnimate is whether the card indicator will be animated or not
    public virtual bool SetCurrentCardIndex(int iIndex, bool bAnimate)
    {
        // Runs before any state changes. A false result leaves the focus as it was, except for -1,
        // which clears it.
        if (MayChangeIndex(iIndex) == false)
            return false;

        // The card parent shifts by -index * card distance, keeping its y and z.
        Vector3 vPos = new Vector3(iIndex * -m_vCardDistance.x, m_CardsParent.transform.localPosition.y, m_CardsParent.transform.localPosition.z);
        Vector3 vMiniCardPos = new Vector3(0, iIndex * -m_vMiniCardDistance.y, 0);

        m_CurrentCardSet = m_vPlayerCard[iIndex];

        if (m_LabelCardNumber)
            SetCardIndexLabel(iIndex+1);
            

        if (bAnimate)
        {
            // When animated, only the indicator moves; the card parent position is left unchanged.
            AnimatePosition.Do(m_CurrentCardIndicator, EZAnimation.ANIM_MODE.To, vMiniCardPos, new EZAnimation.Interpolator(EZAnimation.cubicOut), 0.5f, 0, null, null);
            ClbSound.Play(m_SwitchCardSound, SOUND_GROUP.Effects);
        }
        else
        {
            m_CardsParent.transform.localPosition = vPos;
            m_CurrentCardIndicator.transform.localPosition = vMiniCardPos;
        }

        // Card activation is deferred one frame.
        SetActiveCard(m_CurrentCardSet, true);
        return true;
    }

    public bool SetCurrentCardIndex(int iIndex)
    {
        return SetCurrentCardIndex(iIndex, true);
    }



    public virtual bool MayChangeIndex(int iIndex)
    {
        // Selecting the card that is already focused does nothing.
        if (m_CurrentCardSet != null && iIndex == m_CurrentCardSet.m_iIndex)
            return false;

        // -1 is a request to clear the focus, not an index; it still returns false.
        if (iIndex == -1)
        {
            m_CurrentCardSet = null;
            SetActiveCard(null);
            return false;
        }

        // Can't focus a disabled card
        if(m_vPlayerCard[iIndex].m_bEnabled == false)
            return false;

        // Focus may change only while the room is in the Playing state.
        if(gamePlayMenu.GetRoomData().roomState != GameRoomItemData.ROOM_STATE.Playing)
            return false;
	
        return true;
    }

    /// <summary>
    /// Description: 
    /// SetActiveCard actives the pass in cardToActive and disables the others. 
    /// Essential method used to improve performance
    /// </summary>
    /// <param name="bNextFrame">loads in the next frame</param>
	protected void SetActiveCard(PlayerCardSet cardToActive, bool bNextFrame)
    {
        if (bNextFrame)
            StartCoroutine(CoroutineSetActiveCard(cardToActive));
        else 
            InlineSetActiveCard(cardToActive);
	}

    protected void SetActiveCard(PlayerCardSet cardToActive)
    {
        SetActiveCard(cardToActive, false);
    }

    /// <summary>
    /// Returns true only when the active state actually changed, and skips SetActiveRecursively
    /// when it already matches.
    /// </summary>
    protected bool ActiveCard(PlayerCardBase card, bool bActive)
    {
        if(card == null)
            return false;

        if (bActive != card.gameObject.active)
        {
            card.gameObject.SetActiveRecursively(bActive);
            return true;
        }
        return false;
    }


    protected void InlineSetActiveCard(PlayerCardSet cardToActive)
    {
        foreach (PlayerCardSet pSet in m_vPlayerCard)
            ActiveCard(pSet.m_Card, pSet == cardToActive);
    }

    protected IEnumerator CoroutineSetActiveCard(PlayerCardSet cardToActive)
    {
        // Waits one frame before toggling the cards.
        yield return null;

        foreach (PlayerCardSet pSet in m_vPlayerCard)
            ActiveCard(pSet.m_Card, pSet == cardToActive);
    }

    // Description:
    // Calls when the player clicks at one of the 5 mini cards.
    public virtual void OnClickMiniCard(PlayerMinimizedCard miniCard)
    {
        int iIndex = GetCardSetByCard(miniCard).m_iIndex;
        SetCurrentCardIndex(iIndex);
    }

    // Description:
    // Maps a card with a PlayerCardSet. 
    // <param name="card">Any PlayerCard or MiniCard of a valid PlayerCardSet</param>
    protected PlayerCardSet GetCardSetByCard(IBingoCard card)
    {
        foreach(PlayerCardSet pCardSet in m_vPlayerCard)
        {
            if(pCardSet.m_MiniCard == card || pCardSet.m_Card == card)
                return pCardSet;
        }
        return null;
    }

    public virtual void OnNumberMarked(PlayerCardBase card, int row, int col, BallData.STATES state, bool bAnimate)
    {
        PlayerCardSet cSet = GetCardSetByCard(card);
        cSet.m_MiniCard.SetBallState(row, col, state, bAnimate);
    }

    public virtual void SetCardEnabled(int iIndex, bool bEnable)
    {
        // A missing mini card or buy button is tolerated. The enabled flag is set first, so it
        // sticks even then.
        try
        {
            m_vPlayerCard[iIndex].m_bEnabled = bEnable;
            // The buy button shows only on disabled slots.
            UtilityScript.SetGameObjectVisible(m_vPlayerCard[iIndex].m_MiniCard.m_BuyButton.gameObject, !bEnable);
        }
        catch(System.NullReferenceException)
        {
        }


        // Disabled cards hide their numbers with size 0, enabled ones use 0.7. Only the top-left
        // label is checked, to skip the loop when the size already matches.
        float fSize = bEnable? 0.7f : 0.0f;

        if(fSize != m_vPlayerCard[iIndex].m_Card.GetNumberView(0,0).m_LabelNumber.characterSize)
        {
            PlayerCardBase card = m_vPlayerCard[iIndex].m_Card;

            for(int iCol = 0; iCol < Defs.CARD_DIMENSION; iCol++)
            {
                for(int iRow = 0; iRow < Defs.CARD_DIMENSION; iRow++)
                {
                    card.GetNumberView(iCol, iRow).m_LabelNumber.SetCharacterSize(fSize);
                }
            }
        }
    }



    // This method gets the mini card of the first disabled card slot.
    public PlayerMinimizedCard GetFirstNotEnabledCard()
    {
        foreach (PlayerCardSet pCardSet in m_vPlayerCard)
        {
            if (pCardSet.m_bEnabled == false)
                return pCardSet.m_MiniCard;
        }
        return null;
    }

    // This method gets the enabled card count. 
    public int GetEnabledCardAmount()
    {
        int iCount = 0;
        foreach (PlayerCardSet pCardSet in m_vPlayerCard)
        {
            if(pCardSet.m_bEnabled == true)
                iCount++;
        }
        return iCount;
    }

    // Description:
    // Format and update index label
    private void SetCardIndexLabel(int iIndex)
    {
        // Callers pass a 1-based number, that is, index + 1.
        m_LabelCardNumber.Text = Lokaki.GetText(151).Replace("<number>", iIndex.ToString());
    }



    #region Card data and visibility


    // Description:
    // This method gets a ballGroup data for a given card index
    // <param name="iIndex">Valid values: 0~4</param>

    public BallGroupData GetBallGroupData(int iIndex)
    {
        // Returns null outside 0 to MAX_CARDS - 1.
        if(iIndex < 0 || iIndex >= Defs.MAX_CARDS)
            return null;

        return m_vPlayerCard[iIndex].m_Card.m_BallGroupData;
    }

	public virtual void UpdateCardsVisibility()
	{
		GameRoomItemData.ROOM_STATE roomState = GamePlayMenu.GetInstance().GetRoomData().roomState;
        switch (roomState)
        {
			// During a game only enabled mini cards show; in every other state all of them show.
			case GameRoomItemData.ROOM_STATE.StartingGame:
			case GameRoomItemData.ROOM_STATE.Playing:
                {
                    for (int iIndex = 0; iIndex < Defs.MAX_CARDS; iIndex++)
                    {
                        SetMiniCardVisible(m_vPlayerCard[iIndex].m_MiniCard.gameObject, m_vPlayerCard[iIndex].m_bEnabled);
                    }
                    break;
                }
            default:
                {
                    // Default Behavior: Shows all cards
                    for (int iIndex = 0; iIndex < Defs.MAX_CARDS; iIndex++)
                    {
                        SetMiniCardVisible(m_vPlayerCard[iIndex].m_MiniCard.gameObject, true);
                    }
                    break;
                }
		}


	}



    protected virtual void SetMiniCardVisible(GameObject go, bool bVisible)
    {
        // Skips SetActiveRecursively when the object is already in the requested state.
        if (go.active != bVisible)
        {
            go.SetActiveRecursively(bVisible);
        }
    }
}
#endregion
