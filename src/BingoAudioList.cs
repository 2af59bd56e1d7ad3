using UnityEngine;

public class BingoAudioList : MonoBehaviour
{
	public static BingoAudioList m_Instance = null;

	public AudioSource m_DenyClick					= null;		// Used when user tries to play by pressing bingo button

	public AudioSource m_ButtonClick				= null;		// Menu Buttons
	public AudioSource m_CheckboxClick				= null; 	// Checkboxes for "Remember me"
	public AudioSource m_MarkNumber					= null; 	// After a number is marked on the card
	public AudioSource m_MarkBonusNumber			= null; 	// After bonus number was marked on the card
	public AudioSource m_MarkCorrectNumber			= null; 	// After correct pattern number was marked on the card
	public AudioSource m_UnmarkNumber				= null; 	// After a number is unmarked on the card
	public AudioSource m_BingoCountdown				= null; 	// When bingo count down is shown
	public AudioSource m_WinMoney					= null; 	// When bingo is called
	public AudioSource m_BingoLineWinner			= null; 	// When a line has been won during the game
	public AudioSource m_BingoAvailable				= null; 	// When a bingo pattern has been achieved during the game (works like a toggle)

	//-------------------------------------------------------------------------------------
	protected void Start()
	{
		// Assigned in Start, so m_Instance stays null until this component's first Start has run;
		// if several instances exist, the one that starts last is kept.
		m_Instance = this;
	}
} // END BingoAudioList
