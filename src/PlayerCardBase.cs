/*
 * Runs a player's bingo card as a grid of number views kept in step with a matching grid of
 * BallData. CreateViews clones a sample view into every cell, and UpdateAllNumbersInfo loads
 * values and states into them. Taps arrive through ProcessInput, which picks the next state,
 * stores it with SetBallState, plays feedback and informs the card controller. SetBallState writes
 * data and view together. It pays a random money reward when the new state counts as correct and
 * the cell was MarkedBonus before. Tap-hint objects come from a shared pool and are tracked per
 * number so they can be returned.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PlayerCardBase : BingoGameComponentBase, IBingoCard {
    [SerializeField]
    private Transform PlayerCardNumbersParent;
    public PlayerCardNumber NumberSample;

    private PlayerCardNumber[][] m_vNumberViews;	// Armazena os números da cartela na matriz 5x5

    public IBingoCardController m_Controller;
    public int m_iIndex;

    public BallGroupData m_BallGroupData = new BallGroupData();		// Armazena os números originais da carta.

    public static Vector2 m_vViewDistance = new Vector2(1.15f, 1f);

    /// <summary>
    /// Maps each number that currently shows a tap hint to that hint. ShowTutorial adds entries;
    /// HideTutorial and ClearTutorial remove them.
    /// </summary>
    protected Dictionary<PlayerCardNumber, GameObject> m_lTapObjects = new Dictionary<PlayerCardNumber , GameObject>();

    public virtual void CreateViews() {
        this.m_vNumberViews = new PlayerCardNumber[Defs.CARD_DIMENSION][];
        for (int row = 0; row < Defs.CARD_DIMENSION; row++) {
            this.m_vNumberViews[row] = new PlayerCardNumber[Defs.CARD_DIMENSION];
            for (int col = 0; col < Defs.CARD_DIMENSION; col++) {
                PlayerCardNumber number = (PlayerCardNumber)Instantiate(this.NumberSample);
                number.transform.parent = this.PlayerCardNumbersParent;
                Vector3 viewPosition = GetViewPosition(row, col);
                number.transform.localPosition = viewPosition;
                // The name index and stored coordinate match the grid slot; for example, row 1,
                // col 3 is named from 1*5+3 = 8.
                number.name = "bolinha " + (row * 5 + col);
                number.m_Coord.col = col;
                number.m_Coord.row = row;
                this.m_vNumberViews[row][col] = number;
            }
        }
        // The sample is destroyed once every cell is built, so it serves only as a template.
        Destroy(this.NumberSample.gameObject);
    }

    public void UpdateAllNumbersInfo() {
        UpdateAllNumbersInfo(m_BallGroupData);
    }

    public void UpdateAllNumbersInfo(BallGroupData data) {
        // A null argument leaves the stored data and the views unchanged. Otherwise the given data
        // replaces m_BallGroupData before each cell is copied.
        if (data != null) {
            m_BallGroupData = data;
            for (int row = 0; row < Defs.CARD_DIMENSION; row++) {
                for (int col = 0; col < Defs.CARD_DIMENSION; col++) {
                    BallData ball = data.m_vBallData[row][col];
                    PlayerCardNumber playerCard = this.m_vNumberViews[row][col];

                    playerCard.m_LabelNumber.Text = ball.GetValue();
                    playerCard.m_iNumber = ball.iValue;
                    SetBallState(row, col, ball.m_State);
                    // Passes false here, where ProcessInput passes true after a tap.
                    m_Controller.OnNumberMarked(this, row, col, ball.m_State, false);
                    playerCard.transform.localScale = Vector3.one;

                }
            }
        }
    }

    public void SetBallState(Point p, BallData.STATES state) {
        SetBallState(p.row, p.col, state);
        // Check for Multiplayer broadcast
        if (gamePlayMenu.MultiplayerScript)
        {
            // Bonus states stay local. Every other state is sent with this card's index whenever a
            // multiplayer script is present.
            int iIndex = m_iIndex;
            switch (state) {
                case BallData.STATES.Bonus:
                    break;

                default:
                    gamePlayMenu.MultiplayerScript.SendTicketNumberChangedMessage(iIndex,p,state);
                    break;
            }
        }
    }

    public void SetBallState(int row, int col, BallData.STATES newState) {
        PlayerCardNumber cardNumber = this.m_vNumberViews[row][col];
        // The previous state is read before the write so that OnValidMarked can see what the cell
        // was.
        BallData.STATES lastState = cardNumber.GetState();

        this.m_BallGroupData.m_vBallData[row][col].m_State = newState;
        cardNumber.SetState( newState );

        if ( newState == BallData.STATES.LordaRio ) {
            this.m_vNumberViews[row][col].m_LabelNumber.Text = string.Empty;
        }

        // A correct state reached from MarkedBonus leads to OnBonusMarked and its payout.
        if (BallData.IsCorrect(newState)) {
            OnValidMarked(cardNumber, lastState);
        }
    }

    protected virtual void OnValidMarked( PlayerCardNumber number, BallData.STATES previousState) {
        if (previousState == BallData.STATES.MarkedBonus) {
            OnBonusMarked(number);
        }
    }

	// Método que toca o som apropriado
    protected virtual void OnStateChanged(PlayerCardNumber number, BallData.STATES previousState, BallData.STATES newState) {
        AudioSource audioSource = null;

        // The sound follows the new state. A return to Normal plays the unmark sound only when
        // coming from Marked, and entering MarkedBonus also shows the tap hint.
        switch (newState) {
            case BallData.STATES.Marked: audioSource = BingoAudioList.m_Instance.m_MarkNumber; break;
            case BallData.STATES.Correct: audioSource = BingoAudioList.m_Instance.m_MarkCorrectNumber; break;
            case BallData.STATES.Normal:
                if (previousState == BallData.STATES.Marked) {
                    audioSource = BingoAudioList.m_Instance.m_UnmarkNumber;
                }
                break;
            case BallData.STATES.MarkedBonus: 
				audioSource = BingoAudioList.m_Instance.m_MarkBonusNumber; 
				ShowTutorial(number);
				break;

        }
        ClbSound.Play(audioSource, SOUND_GROUP.CLIP);
    }

    public void ClearState() {
        for (int row = 0; row < Defs.CARD_DIMENSION; row++) {
            for (int col = 0; col < Defs.CARD_DIMENSION; col++) {
                SetBallState(row, col, BallData.STATES.Normal);
            }
        }
    }

    public PlayerCardNumber GetNumberView(int row, int col) {
        if (BingoGameUtility.IsValidCoord(row, col)) {
            return m_vNumberViews[row][col];
        }
        return null;
    }

    public PlayerCardNumber GetNumberView(Point point) {
        return GetNumberView(point.row, point.col);
    }

    public void OnNumberClick(PlayerCardNumber number) {
        gamePlayMenu.OnNumberClick(this, number);
    }

    public bool ProcessInput(PlayerCardNumber number) {
        if (number.IsChangeable()) {
            Point p = number.m_Coord;
            BallData.STATES currentState = this.m_BallGroupData.m_vBallData[p.row][p.col].m_State;
            BallData.STATES newState = BallData.STATES.Normal;
            
            // Taps cycle Normal to Marked and back, and Bonus to MarkedBonus to Marked. Any other
            // state maps to Normal, because newState starts there.
            switch (currentState) {
                case BallData.STATES.Normal: newState = BallData.STATES.Marked; break;
                case BallData.STATES.Bonus: newState = BallData.STATES.MarkedBonus; break;
                case BallData.STATES.MarkedBonus: newState = BallData.STATES.Marked; break;
                case BallData.STATES.Marked: newState = BallData.STATES.Normal; break;
            }

            // A mark on a number whose ball was already drawn becomes Correct. For example,
            // tapping a drawn MarkedBonus cell yields Correct, so MarkedBonus reaches
            // OnValidMarked as the previous state.
            if (newState == BallData.STATES.Marked && gamePlayMenu.ballDrawingController.BallHasDrawn(number.m_iNumber)) {
                newState = BallData.STATES.Correct;
            }

            SetBallState(p, newState);
            OnStateChanged(number, currentState, newState);
            m_Controller.OnNumberMarked(this, p.row, p.col, newState, true);

            // True only when the tap changed the state.
            return (currentState != newState);
        }
        return false;
    }

    /// <summary>
    /// Only grid slots and the stored coordinates of views and BallData are exchanged; view
    /// transforms are not moved here. The swap is mirrored on the first opponent's minimized card.
    /// </summary>
    public void SwapNumbers(PlayerCardNumber number1, PlayerCardNumber number2) {
        Point p1 = number1.m_Coord;
        Point p2 = number2.m_Coord;
        BallData ball1 = this.m_BallGroupData.m_vBallData[p1.row][p1.col];
        BallData ball2 = this.m_BallGroupData.m_vBallData[p2.row][p2.col];

        this.m_BallGroupData.m_vBallData[p1.row][p1.col] = ball2;
        this.m_BallGroupData.m_vBallData[p2.row][p2.col] = ball1;
        ball1.m_Coord = p2;
        ball2.m_Coord = p1;

        this.m_vNumberViews[p1.row][p1.col] = number2;
        this.m_vNumberViews[p2.row][p2.col] = number1;
        number1.m_Coord = p2;
        number2.m_Coord = p1;

        gamePlayMenu.opponentsController.m_vOpponents[0].m_MinimizedCard.SwapNumbers(p1, p2);
    }

    public static Vector3 GetViewPosition(int row, int col) {
        // Cells are centered on index 2: row 0, col 0 gives (-2.3, 2, 0), and row 4, col 4 gives
        // (2.3, -2, 0).
        return new Vector3((col - 2) * m_vViewDistance.x, (row - 2) * -m_vViewDistance.y);
    }

    public static Vector3 GetViewPosition(Point point) {
        return GetViewPosition(point.row, point.col);
    }

    protected void AnimateCorrectMark(Vector3 fPos) {
        SpriteText correctText = (SpriteText)Instantiate( gamePlayMenu.playerCardController.m_SimpleFeedBackText);
        fPos.z = -0.7f;
        correctText.transform.parent = gamePlayMenu.transform;
        correctText.transform.localScale = new Vector3(1f, 1f);
        correctText.Text = Lokaki.GetText(128);

        // The text floats up 0.5 units over 1.5 seconds with a cubic ease and is destroyed after 2
        // seconds.
        AnimatePosition.Do(correctText.gameObject, EZAnimation.ANIM_MODE.FromTo, fPos, fPos + new Vector3(0f, 0.5f, -0.7f), new EZAnimation.Interpolator(EZAnimation.cubicOut), 1.5f, 0, null, null);
        UtilityScript.FadeTextTo(correctText, 1f, 0f, 0.25f, 1.75f);

        Destroy(correctText.gameObject, 2f);
    }

    protected void OnBonusMarked(PlayerCardNumber number)   {
        
		int ptype =  3;
        if (ptype == 3)	{
			// The reward is a random 10 to 29 multiplied by the room type plus one; with iType 2
			// it falls between 30 and 87.
			int qtd = (int)GamePlayMenu.GetInstance().GetRoomData().iType + 1;
			int iMoneyEarned = UnityEngine.Random.Range(10,30) * qtd;
            gamePlayMenu.moneyController.EarnBonusFromNumber( number.gameObject, iMoneyEarned);
            gamePlayMenu.moneyController.AddMoneyOnLordaRio( iMoneyEarned);
        }

        HideTutorial(number);
        AnimateBonusMarked(number);
    }

    protected void AnimateBonusMarked(PlayerCardNumber number) {
    }

    public void ClipNumbers(Rect3D rClipArea) {
        // A rect whose three checked corners are all zero removes clipping. Any other rect is
        // applied to the label and the state sprite of every cell.
        bool bUnclip = rClipArea.topLeft == Vector3.zero && rClipArea.topRight == Vector3.zero && rClipArea.bottomLeft == Vector3.zero;
        for (int row = 0; row < Defs.CARD_DIMENSION; row++) {
            for (int col = 0; col < Defs.CARD_DIMENSION; col++) {
                if (bUnclip) {
                    this.m_vNumberViews[row][col].m_LabelNumber.Unclip();
                    this.m_vNumberViews[row][col].m_StatesObject.Unclip();
                } else {
                    this.m_vNumberViews[row][col].m_LabelNumber.ClippingRect = rClipArea;
                    this.m_vNumberViews[row][col].m_StatesObject.ClippingRect = rClipArea;
                }
            }
        }
    }

    protected void ShowTutorial(PlayerCardNumber number) {
        GameObject tapObject = gamePlayMenu.m_BingoPools.GetTapPool().Spawn();
        if (tapObject != null) {
            // A null spawn skips the hint. Dictionary.Add throws if this number already has an
            // entry.
            m_lTapObjects.Add(number, tapObject);
            tapObject.transform.parent = number.transform;
            tapObject.transform.localPosition = new Vector3(0f, 0.5f, -0.6f);
            tapObject.transform.localScale = Vector3.one;
            if (number.gameObject.active == false) {
                tapObject.gameObject.SetActiveRecursively(false);
            }
        }
    }

    protected void HideTutorial(PlayerCardNumber number) {
        GameObject tapObject;
        // TryGetValue leaves tapObject null when there is no entry, so nothing happens.
        m_lTapObjects.TryGetValue(number, out tapObject);
        if (tapObject != null) {
            m_lTapObjects.Remove(number);
            gamePlayMenu.m_BingoPools.GetTapPool().Despawn(tapObject);
            gamePlayMenu.m_BingoPools.GetTapPool().ResetParent(tapObject);
        }
    }

    public void ClearTutorial() {
        // Despawns everything in the tap pool, not only this card's hints, and then clears the
        // mapping.
        gamePlayMenu.m_BingoPools.GetTapPool().DespawnAll();
        m_lTapObjects.Clear();
    }

    public static BallGroupData tempInit()	{
        List<int> lArray = new List<int>();
        BallGroupData info = new BallGroupData();
        for (int i = 0; i < Defs.CARD_DIMENSION; i++) {
            // Column i draws from 15*i+1 to 15*i+15, filled top to bottom; for example, column 0
            // uses 1 to 15 and column 2 uses 31 to 45.
            int start = 15 * i + 1;
            int[] randArray = tempRandom( start,start + 15);
            lArray = new List<int>(randArray);

            for (int j = 0; j < Defs.CARD_DIMENSION; j++) {
                BallData ball = info.m_vBallData[j][i];
                ball.iValue	= lArray[j];
                ball.m_Coord.row = j;
                ball.m_Coord.col = i;
            }
        }
        info.m_vBallData[2][2].m_State = BallData.STATES.LordaRio;

        return info;
    }

    protected static int[] tempRandom(int min, int max) {
        // The zero-filled slots never match a draw, because every range starts at 1 or more. A
        // repeated value retries the same slot.
        int[] retVal = new int[Defs.CARD_DIMENSION];
        for (int i = 0; i < Defs.CARD_DIMENSION; i++) {
            int rand = UnityEngine.Random.Range(min, max);
            bool bUnique = true;
            for (int j = 0; j < Defs.CARD_DIMENSION; j++) {
                if (rand == retVal[j]) {
                    bUnique = false;
                }
            }
            if (bUnique == false) {
                i--;
                continue;
            }
            retVal[i] = rand;
        }
        return retVal;
    }

    public void ApplyRandomBonus() {
        BallData[][] array = m_BallGroupData.m_vBallData;
        int count = 0;
        // Draws random points until three distinct Normal cells have become Bonus, so at least
        // three Normal cells must exist. Because they are Bonus, these changes are not broadcast.
        while ( count < 3) {
            Point p = BingoGameUtility.GetRandomValidPoint();
            if ( array[p.row][ p.col].m_State == BallData.STATES.Normal) {
                SetBallState( p, BallData.STATES.Bonus);
                count++;
            }
        }
    }

    public void Log(string msg) {
        Defs.Log("[" + name + "] " + msg);
    }
}
