/*
 * A static table of game-wide settings: player and timing limits, item, shop and achievement IDs
 * with their thresholds, user-info JSON keys, web-service categories, room and user cookie slots,
 * a fixed list of room buy-ins, and two logging helpers. Most members are const, but a few are
 * plain static fields (NORMAL_DRAW_INTERVAL, MAX_CATEGORY, CATEGORY_MAX_ITEM, DEFAULT_ANIM_DUR,
 * FIRST_ROW_AMOUNT, the colour and vector), so other code can assign to them at runtime. IsTrophy
 * sorts item IDs by a numeric range. Room keeps only a single buy-in value per room.
 */
using UnityEngine;

public static class Defs
{
	public const	int		MAX_PLAYER			= 6;
	public	const	int		MIN_PLAYER			= 2;
	
	public	const	int		MAX_WINNERS			= 3;
	
	public	const	float	PLAYER_WAITING_TIME = 15.0f;
	
	/// <summary>
	/// Static rather than const, so other code can reassign it while the game runs;
	/// MIN_DRAW_INTERVAL is a separate constant and nothing in this class ties the two together.
	/// </summary>
	public 	static	float	NORMAL_DRAW_INTERVAL = 4.0f;	
	public	const	float	CARD_SWITCH_TIME 	= 0.5f;
	public	const	float	CARD_ANIM_STOP_TIME = 4.0f;
	public	const	float	MIN_DRAW_INTERVAL 	= 2.0f;
	
	public	const	int 	VITEM_BINGO_GOLD 	= 1;
	public	const	int 	VITEM_SHIFT 		= 2;
	public	const	int 	VITEM_SINGLE_DAUB	= 3;
	public	const	int 	VITEM_CHANCE_UP 	= 4;
	
	/// <summary>
	/// Trophy items come in sets of four numbered x0 to x3, with each set ten apart: joker 100,
	/// king 110, princess 120, warrior 130, witch 140, wizard 150.
	/// </summary>
	public	const	int 	VITEM_JOKER_BALLS   = 100;
	public	const	int 	VITEM_JOKER_HAT 	= 101;
	public	const	int 	VITEM_JOKER_MASK 	= 102;
	public	const	int 	VITEM_JOKER_SHOE 	= 103;
	
	public	const	int 	VITEM_KING_CROWN  	= 110;
	public	const	int 	VITEM_KING_MANTLE 	= 111;
	public	const	int 	VITEM_KING_SEPTER 	= 112;
	public	const	int 	VITEM_KING_TRONE 	= 113;
	
	public	const	int 	VITEM_PRICESS_CROWN = 120;
	public	const	int 	VITEM_PRICESS_DRESS = 121;
	public	const	int 	VITEM_PRICESS_RING 	= 122;
	public	const	int 	VITEM_PRICESS_SHOE 	= 123;
	
	public	const	int 	VITEM_WARRIOR_ARMOR = 130;
	public	const	int 	VITEM_WARRIOR_HELM 	= 131;
	public	const	int 	VITEM_WARRIOR_SHIELD = 132;
	public	const	int 	VITEM_WARRIOR_SWORD = 133;
	
	public	const	int 	VITEM_WITCH_BROOM 	= 140;
	public	const	int 	VITEM_WITCH_CALDRON	= 141;
	public	const	int 	VITEM_WITCH_HAT 	= 142;
	public	const	int 	VITEM_WITCH_POTION 	= 143;
	
	public	const	int 	VITEM_WIZARD_BOOK 	= 150;
	public	const	int 	VITEM_WIZARD_CLOTH 	= 151;
	public	const	int 	VITEM_WIZARD_HAT 	= 152;
	public	const	int 	VITEM_WIZARD_WAND 	= 153;
	
	/// <summary>
	/// These bounds contain every trophy set above, but IsTrophy tests only the range, so unlisted
	/// numbers inside it, such as 104 to 109, also count as trophies.
	/// </summary>
	public	const 	int 	VITEM_TROPHY_START	= 100;
	public	const 	int 	VITEM_TROPHY_END	= 153;
	
	
	/// <summary>
	/// The numbering is separate from the VITEM_ power-up IDs: ChanceAdd is 0 here while
	/// VITEM_CHANCE_UP is 4, so the two cannot be used in place of each other.
	/// </summary>
	public	enum	POWER_UP
	{
		ChanceAdd = 0,
		Shift,
		SingleDaub
	}
	
	/// <summary>
	/// Both ends are inclusive: 100 and 153 return true, 154 returns false, and a power-up ID such
	/// as VITEM_SHIFT (2) returns false.
	/// </summary>
	public	static	bool	IsTrophy(int iIVItemID)
	{
		return (iIVItemID >= VITEM_TROPHY_START) && (iIVItemID <= VITEM_TROPHY_END);
	}
	
	/// <summary>
	/// The reward item IDs 510 and 520 sit outside the trophy range 100 to 153, so IsTrophy rejects
	/// them.
	/// </summary>
	public	const	int 	VSHOP_GOLD 			= 1;
	public	const	int 	VSHOP_POWERUP		= 2;
	public	const	int 	VSHOP_TROPHIES 		= 3;
	public	const	int 	VSHOP_SLOTMACHINE 	= 4;
	public	const	int 	VSHOP_REWARD 		= 5;
	public	const	int 	VITEM_DAILY_REWARD	= 510;
	public	const	int 	VITEM_FIRST_TIME_REWARD	= 520;
	
	
	/// <summary>
	/// Pack IDs follow the same ten-step layout as the trophy sets, and the category IDs run 0 to 5
	/// in the same order, so pack = VSHOP_PACK_BASE_ID + 10 * category: for example, witch category
	/// 4 gives 240.
	/// </summary>
	public	const	int 	VSHOP_PACK_BASE_ID	= 200;
	public	const	int 	VSHOP_PACK_JOKER	= 200;
	public	const	int 	VSHOP_PACK_KING		= 210;
	public	const	int 	VSHOP_PACK_PRINCESS	= 220;
	public	const	int 	VSHOP_PACK_WARRIOR	= 230;
	public	const	int 	VSHOP_PACK_WITCH	= 240;
	public	const	int 	VSHOP_PACK_WIZARD	= 250;
	
	public	const	int 	VSHOP_CATEGORY_JOKER_ID		= 0;
	public	const	int 	VSHOP_CATEGORY_KING_ID		= 1;
	public	const	int 	VSHOP_CATEGORY_PRINCESS_ID	= 2;
	public	const	int 	VSHOP_CATEGORY_WARRIOR_ID	= 3;
	public	const	int 	VSHOP_CATEGORY_WITCH_ID		= 4;
	public	const	int 	VSHOP_CATEGORY_WIZARD_ID	= 5;
	/// <summary>
	/// Six categories (IDs 0 to 5) with four items each, matching the four trophy items per set;
	/// both are static, not const, and so can be assigned.
	/// </summary>
	public	static	int 	MAX_CATEGORY				= 6;
	public	static	int 	CATEGORY_MAX_ITEM			= 4;
	public	const	int 	VSHOP_TYPE_MAIN				= 1;
	public	const	int 	VSHOP_TYPE_TROPHIES			= 2;

	public	static	float 	DEFAULT_ANIM_DUR			= 0.6f;
	public	static	float 	 FIRST_ROW_AMOUNT			= 0.1f;

	/// <summary>
	/// Colour components run from 0 to 1, so the byte value 186 is divided by 255, which gives a
	/// green component of about 0.73.
	/// </summary>
	public static	Color	POPUP_HIGHLIGHT_COLOR		= new Color(0,186/255.0f,1.0f,1);
	/// <summary>
	/// A small non-zero scale; it is not Vector3.zero.
	/// </summary>
	public static	Vector3	Vector3AlmostZero			= new Vector3(0.01f, 0.01f, 0.01f);


	public	const	int 	CVAR_LAST_LOGIN				= 1;
	
	public	const	int 	ACHIEVEMENT_NEW_AT_SLOT_MACHINE		= 1;
	public	const	int 	ACHIEVEMENT_LUCKY_DAY				= 2;
		
	public	const	int 	ACHIEVEMENT_FIRST_TROPHIE			= 3;

	public	const	int 	ACHIEVEMENT_JOKER_MASTER			= 4;
	public	const	int 	ACHIEVEMENT_KING_MASTER				= 5;
	public	const	int 	ACHIEVEMENT_PRINCESS_MASTER			= 6;
	public	const	int 	ACHIEVEMENT_WARRIOR_MASTER			= 7;
	public	const	int 	ACHIEVEMENT_WITCH_MASTER			= 8;
	public	const	int 	ACHIEVEMENT_WIZARD_MASTER			= 9;
	public	const	int 	ACHIEVEMENT_MASTER_OF_TROPHIES		= 10;
	
	public	const	int 	ACHIEVEMENT_LUCKY_10				= 11;
	public	const	int 	ACHIEVEMENT_LUCKY_50				= 12;
	public	const	int 	ACHIEVEMENT_LUCKY_100				= 13;

	public	const	int 	ACHIEVEMENT_FIRST_BINGO				= 14;
	public	const	int 	ACHIEVEMENT_BINGO_5					= 15;
	public	const	int 	ACHIEVEMENT_BINGO_CONSEC_2			= 16;
	
	public	const	int 	MIN_CREATED_ROOM					= 1;
						
	public	const	int 	ACHIEVEMENT_MEDAL_BRONZE			= 17;
	public	const	int 	ACHIEVEMENT_MEDAL_SILVER			= 18;
	public	const	int 	ACHIEVEMENT_MEDAL_GOLD				= 19;

	public	const	int 	MIN_EMPTY_SLOTS						= 4;					
	public	const	int 	NEW_ROOM_ID							= -12345;					

	
	
	public	const	int 	ACHIEVEMENT_COMMITED_PLAYER			= 20;
	public	const	int 	ACHIEVEMENT_COMMITED_PLAYER_15		= 21;
	public	const	int 	ACHIEVEMENT_COMMITED_PLAYER_20		= 22;
	
	public	const	int 	ACHIEVEMENT_BINGO_10				= 23;
	public	const	int 	ACHIEVEMENT_BINGO_30				= 24;
	public	const	int 	ACHIEVEMENT_BINGO_50				= 25;
	public	const	int 	ACHIEVEMENT_BINGO_CONSEC_5			= 26;

	/// <summary>
	/// Each member takes its value from an ACHIEVEMENT_ constant, so casting a member to int gives
	/// the achievement ID: for example, (int)il8nLuckySeat is 16. Achievement IDs 1 to 3 have no
	/// member here.
	/// </summary>
	public	enum	m_eAchievement
	{
		il8nTrophyCollector			= ACHIEVEMENT_JOKER_MASTER,
		il8nPhototrophyCollector	= ACHIEVEMENT_KING_MASTER,
		il8nBootsCollector			= ACHIEVEMENT_PRINCESS_MASTER,
		il8nAbstractCollector		= ACHIEVEMENT_WARRIOR_MASTER,
		il8nAvatarCollector			= ACHIEVEMENT_WITCH_MASTER,
		il8nPokerCollector			= ACHIEVEMENT_WIZARD_MASTER,
		il8nTrophyKeeper			= ACHIEVEMENT_MASTER_OF_TROPHIES,
		il8nHighroller				= ACHIEVEMENT_LUCKY_10,
		il8nLuckyGambler			= ACHIEVEMENT_LUCKY_50,
		il8nSlotMachineMaster		= ACHIEVEMENT_LUCKY_100,
		il8nLuckycharm				= ACHIEVEMENT_FIRST_BINGO,
		il8nBingoProfessional		= ACHIEVEMENT_BINGO_5,
		il8nLuckySeat				= ACHIEVEMENT_BINGO_CONSEC_2,
		il8nBingoStarter			= ACHIEVEMENT_MEDAL_BRONZE,
		il8nBingoMiner				= ACHIEVEMENT_MEDAL_SILVER,
		il8nBingoTitan				= ACHIEVEMENT_MEDAL_GOLD,
		il8n6864la36				= ACHIEVEMENT_COMMITED_PLAYER,
		il8n6862l90b				= ACHIEVEMENT_COMMITED_PLAYER_15,
		il8n686213e6				= ACHIEVEMENT_COMMITED_PLAYER_20,
		il8nBingoExpert				= ACHIEVEMENT_BINGO_10,
		il8nBingomaniac				= ACHIEVEMENT_BINGO_30,
		il8nBingoGod				= ACHIEVEMENT_BINGO_50,
		il8nUnbeatable				= ACHIEVEMENT_BINGO_CONSEC_5
	}
	
	/// <summary>
	/// 500 is outside both the achievement IDs (1 to 26) and the trophy range.
	/// </summary>
	public	enum	m_eBonusIDs
	{
		il8nFreeGame				= 500
	}
	
	/// <summary>
	/// The suffix numbers are not ordered by size: BINGO_1 is 5, BINGO_2 is 2 and BINGO_6 is 5
	/// again. Do not assume that a larger suffix means a higher threshold.
	/// </summary>
	public	const	int 	ACHIEVEMENT_AMOUNT_WON_SLOTMACHINE_1	= 10;
	public	const	int 	ACHIEVEMENT_AMOUNT_WON_SLOTMACHINE_2    = 50;
	public	const	int 	ACHIEVEMENT_AMOUNT_WON_SLOTMACHINE_3    = 100;
	
	public	const	int 	ACHIEVEMENT_AMOUNT_WON_BINGO_1    = 5;
	public	const	int 	ACHIEVEMENT_AMOUNT_WON_BINGO_2    = 2;
	public	const	int 	ACHIEVEMENT_AMOUNT_WON_BINGO_3    = 10;
	public	const	int 	ACHIEVEMENT_AMOUNT_WON_BINGO_4    = 30;
	public	const	int 	ACHIEVEMENT_AMOUNT_WON_BINGO_5    = 50;
	public	const	int 	ACHIEVEMENT_AMOUNT_WON_BINGO_6    = 5;
	
	/// <summary>
	/// The medal point thresholds do rise with the suffix: 150, 500, 800.
	/// </summary>
	public	const	int 	ACHIEVEMENT_AMOUNT_POINTS_MEDAL_1	= 150;
	public	const	int 	ACHIEVEMENT_AMOUNT_POINTS_MEDAL_2	= 500;
	public	const	int 	ACHIEVEMENT_AMOUNT_POINTS_MEDAL_3	= 800;
	
	public	const	int 	ACHIEVEMENT_AMOUNT_PLAY_1     = 10;
	public	const	int 	ACHIEVEMENT_AMOUNT_PLAY_2     = 15;
	public	const	int 	ACHIEVEMENT_AMOUNT_PLAY_3     = 20;

	public	const	int		SERVER_TIME_INFO_KEY		= 1;

	/// <summary>
	/// Player.UserData reads these same keys as literal strings rather than through these
	/// constants, so a renamed key has to be changed in both places. The sfid key is not read
	/// there.
	/// </summary>
	public	const	string	JSON_USERINFO_NAME			= "name";
	public	const	string	JSON_USERINFO_IMAGE			= "avatarUrl";
	public	const	string	JSON_USERINFO_ID			= "id";
	public	const	string	JSON_USERINFO_SFID			= "sfid";
	public	const	string	JSON_USERINFO_POINTS		= "gamePoints";
	public	const	string	JSON_USERINFO_ISGUEST		= "guest";
	public	const	string	JSON_USERINFO_GOLD			= "bingoGold";
	
	
	/// <summary>
	/// The five set IDs are consecutive from 1000 and follow ROOM_LEVEL Newbie to Master (0 to 4),
	/// so the set ID equals the level plus 1000. GENERAL sits apart at 1.
	/// </summary>
	public	const	int		GAME_SET_NEWBIE 			= 1000;
	public	const	int		GAME_SET_BEGINNER 			= 1001;
	public	const	int		GAME_SET_ADVANCED 			= 1002;
	public	const	int		GAME_SET_EXPERT 			= 1003;
	public	const	int		GAME_SET_MASTER 			= 1004;
	public	const	int		GAME_SET_GENERAL 			= 1;
	
	//Webserivces will have sets of calls per category...
	public	const	int		WS_CATEGORY_ROOM_INFO		= 0;
	/// <summary>
	/// WebServiceCallManager uses its category argument as an index into a 10-slot array, so any
	/// category passed there must stay between 0 and 9.
	/// </summary>
	public	const	int		WS_CATEGORY_ROOM_COOKIE		= 1;
	public	const	int		WS_CATEGORY_FRIEND_LIST		= 2;
	public	const	int		FRIEND_LIST_UPDATE_INTERVAL = 10;
	
	
	//Setup rooms!...
	public	static	Room[]	RoomSetting	= new Room[]
	{
		new Room(500,1000,100),
		new Room(1000,3000,200),
		new Room(3000,6000,500),
		new Room(5000,10000,1000),
		new Room(10000,20000,1000)
	};	
	
	/// <summary>
	/// Chat messages get a duration between these two bounds, MIN 5 and MAX 8.
	/// </summary>
	public	const	float	CHAT_MESSAGE_MAX_DURATION	= 8.0f;
	public	const	float	CHAT_MESSAGE_MIN_DURATION	= 5.0f;
	
	public	const	float	SELECT_OPTION_WAIT_TIME		= 10;
	public	const	float	SUMMARY_WAIT_TIME			= 5;

	
	
	/// <summary>
	/// A card is CARD_DIMENSION by CARD_DIMENSION, which is 25 cells, and a round can draw up to 75
	/// balls.
	/// </summary>
	public	const	int		MAX_DRAWN_BALLS				= 75;
	public	const	int		MAX_CARDS					= 5;
	public	const	int		CARD_DIMENSION				= 5;
	
	
	
	/// <summary>
	/// The two negative codes are timeout and user cancel, while running out of gold is the
	/// positive 100; code that checks for errors by sign alone would mix these up.
	/// </summary>
	public	const	int		SHOP_ERROR_TIME_OUT			= -995;
	public	const	int		SHOP_ERROR_USER_CANCEL		= -999;
	public	const	int		SHOP_ERROR_NO_GOLD			= 100;
	
	/// <summary>
	/// None is 5, one past Master, so it lies outside the five real levels and outside the GAME_SET
	/// mapping.
	/// </summary>
	public	enum	ROOM_LEVEL
	{
		Newbie = 0,
		Beginner,
		Advanced,
		Expert,
		Master,
		None
	}
	
	/// <summary>
	/// Members run from 0 to 7 in declaration order. Inserting a member in the middle shifts every
	/// later index.
	/// </summary>
	public	enum	SAVE_LIST
	{
		MasterSound = 0,
		SoundSFX,
		Music,
		Vibration,
		Language,
		PlayerMoneyAmount,
		PlayerBingoStarted,
		CheckMoney
	}
	
	/// <summary>
	/// Log forwards to LordaRioFacade.trace, while W writes a Unity warning through
	/// Debug.LogWarning.
	/// </summary>
	public	static	void	Log(string msg)
	{
		LordaRioFacade.trace(msg);
	}
	
	public	static	void	W(string msg)
	{
		Debug.LogWarning(msg);
	}
	
	/// <summary>
	/// Room cookies use slots 1 to 4. RoomCookieManager sizes its arrays as this count plus one and
	/// leaves index 0 empty. The whole set is uploaded as one JSON string under slot 99.
	/// </summary>
	public	const	int		GAME_ROOM_NUMBER_OF_COOKIES	= 4;
	public	const	int		GAME_ROOM_MASTER_COOKIE 	= 99;
	public	const	int		GAME_ROOM_TIME 				= 1;
	public	const	int		GAME_ROOM_HOUSE_POT 		= 2;	
	public	const	int		GAME_ROOM_GAME_STATUS 		= 3;
	public	const	int		GAME_ROOM_GAME_BALL_INDEX	= 4;
	
	//USER COOKIES
	public	const	int		UCOOKIES_COOKIES_CREATED 	= 1;
	/// <summary>
	/// User cookie IDs run from 1 to 7. Player.ResetCookies zeroes slots 2 to 7 and sets slot 1,
	/// the created flag, to "1".
	/// </summary>
	public	const	int		UCOOKIES_TIME_PLAYED 		= 2;	
	public	const	int		UCOOKIES_ROUNDS_PLAYED 		= 3;
	public	const	int		UCOOKIES_BINGOS_WON 		= 4;
	public	const	int		UCOOKIES_SLOT_MACHINE_WON 	= 5;
	public	const	int		UCOOKIES_GOLD_PLAYER 		= 6;
	public	const	int		UCOOKIES_LAST_DAILY_REWARD 	= 7;
	
	public	const	int		COUNT_DOWN_TIME 			= 30;
	public	const	int		COUNT_DOWN_MINIMUN_TIME 	= 20;
	public	const	float	TIME_TO_UPDATE_ROOM			= 65.0f;
	public	const	int		TIME_TO_UPDATE_COWNTDOWN	= 3;
	public	const	int		MIN_TIME_TO_USER_BUY		= 15;

	/// <summary>
	/// WebServiceCallManager.CanCall does not read SERVERWAIT_TIMEOUT_TIME; it uses its own local
	/// value of 5.
	/// </summary>
	public	const	float	GENERAL_TIMEOUT_TIME 		= 50.0f;
	public	const	float	SERVERWAIT_TIMEOUT_TIME		= 15.0f;
	public	const	float	SERVER_CHECK_TIME			= 5.0f;

// bonus pot value
	public	const	int		POT_BONUS_MINIMUM_USERS = 3;
	public	const	float	POT_BONUS_FACTOR = 0.25f;
}

/// <summary>
/// The three constructor arguments are a minimum, a maximum and an increment, but only the minimum
/// is stored.
/// </summary>
public class Room
{
	public	int		m_iBuyInValue;
	
	/// <summary>
	/// For Room(500,1000,100), m_iBuyInValue becomes 500, and both GetRandomBuyIn and
	/// GetHighestBuyIn then return 500.
	/// </summary>
	public Room(int iMinBuyin, int iMaxBuyin, int iIncrement)
	{
		m_iBuyInValue	= iMinBuyin;
	}
	
	public	int		GetRandomBuyIn()
	{
		return m_iBuyInValue;
	}	
	
	public	int		GetHighestBuyIn()
	{
		return m_iBuyInValue;
	}
}
