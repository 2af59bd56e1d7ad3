/*
 * Extends the base card controller for the local player's cards. It relays card events to
 * registered listeners and mirrors card selection and number marks onto opponent view 0. Init
 * waits for the base coroutine before initializing listeners, and both Init and Deinit clear
 * tutorial state on the cards once views exist. PrepareCardsAnimation plays an intro in which the
 * first card's numbers and the column letters pop in with staggered delays.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerCardController : CardControllerBase {
	
    public ArrayList m_lListeners;

    public override IEnumerator Init() {
        // Yielding the started base coroutine means listeners initialize only after base Init has
        // filled, bonused and disabled every card.
        yield return StartCoroutine(base.Init());

        foreach (IPlayerCardListener listener in m_lListeners) {
            listener.Init( this);
        }
		ClearTutorial();
    }

    public override IEnumerator Deinit() {

        // The base Deinit contains no yield, so calling it directly runs its body at once and
        // clears the focused card before listeners are torn down.
        base.Deinit();

        foreach (IPlayerCardListener listener in m_lListeners) {
            listener.Deinit();
        }
        StopAllCoroutines();

        ClearTutorial();
		
		return null;
    }

    public override void OnClickMiniCard(PlayerMinimizedCard miniCard) {
        base.OnClickMiniCard(miniCard);
        if (m_lListeners != null) {
            foreach (IPlayerCardListener listener in m_lListeners) {
                listener.OnPlayerCardChanged();
            }
        }
    }

    public override void OnNumberMarked(PlayerCardBase card, int row, int col, BallData.STATES state, bool bAnimate) {
        base.OnNumberMarked(card, row, col, state, bAnimate);

        // Opponent view 0 is kept on the same card index by OnCardChange. A mark is copied there
        // only while that view shows the marked card.
        MinimizedCardController opponentCardController = gamePlayMenu.opponentsController.m_vOpponents[0];
        if (opponentCardController.iCurrentIndex == card.m_iIndex) {
            opponentCardController.m_MinimizedCard.SetBallState(row, col, state, bAnimate);
        }

        // Listeners hear only animated marks; non-animated state updates reach the mini cards
        // silently.
        if (bAnimate) {
            foreach( IPlayerCardListener listener in m_lListeners) {
                listener.OnPlayerCardNumberChanged( row, col, state);
            }
        }
    }

    public void AddListener(IPlayerCardListener listener) {
        if (m_lListeners == null) {
            m_lListeners = new ArrayList();
        }
        m_lListeners.Add(listener);
    }

    public override bool SetCurrentCardIndex(int iIndex, bool bAnimate) {
        // The base returns false for an already focused index, for -1, for a disabled card, or
        // when the room is not playing. Only a real change is forwarded.
        if (base.SetCurrentCardIndex(iIndex, bAnimate)) {
            OnCardChange(iIndex);
            return true;
        }
        else return false;
    }

    public void OnCardChange(int iNewIndex) {
        gamePlayMenu.opponentsController.m_vOpponents[0].SetCurrentCardIndex(iNewIndex);
    }

    public void PrepareCardsAnimation() {
        StartCoroutine( PrepareCards());
    }

    protected IEnumerator PrepareCards() {
        m_CurrentCardSet = m_vPlayerCard[0];
        SetActiveCard( m_CurrentCardSet);
        m_CurrentCardIndicator.transform.localPosition = Vector3.zero;
        int count = 0;
        PlayerCardBase card = m_vPlayerCard[0].m_Card;
        for (int col = 0; col < 5; col++) {
            for (int row = 0; row < 5; row++) {
                PlayerCardNumber number = card.GetNumberView(row, col);
                number.transform.localScale = Vector3.zero;
                BingoTexts[col].transform.localScale = Vector3.zero;
            }
        }

        yield return null;

        for (int col = 0; col < 5; col++) {
            for (int row = 0; row < 5; row++) {
                PlayerCardNumber number  = card.GetNumberView(row, col);
                // Delay is 0.15 × (row + col): the top-left cell starts at 0 s and the
                // bottom-right at 1.2 s, so numbers appear in a diagonal wave.
                AnimateScale.Do( number.gameObject, EZAnimation.ANIM_MODE.To, Vector3.one, new EZAnimation.Interpolator(EZAnimation.backOut), 0.5f, row * 0.15f + col * 0.15f, null, null);
                count++;
            }
            // Each column letter shrinks from double to normal size, 0.15 s later per column, with
            // one frame yielded between columns.
            AnimateScale.Do(BingoTexts[col].gameObject, EZAnimation.ANIM_MODE.FromTo, Vector3.one * 2, Vector3.one, new EZAnimation.Interpolator(EZAnimation.cubicOut), 0.5f, col * 0.15f, null, null);
            yield return null;
        }
    }

    protected void ClearTutorial() {
        // Card views exist only after CreateViews, so nothing is cleared before they are built.
        if (m_bViewsCreated) {
            for (int i = 0; i < Defs.MAX_CARDS; i++) {
                m_vPlayerCard[i].m_Card.ClearTutorial();
            }
        }
    }

    private int m_iCardToBuy = -1;
}
