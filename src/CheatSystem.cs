/*
 * Draws an in-game debug panel with Unity's immediate-mode GUI. When EnableDebug is set, a tester
 * can use it to grant money, inject fake friend, room, player and game messages, trigger
 * achievements and set up automated tests. OnGUI toggles the panel with a small button and walks
 * the lazily built CheatMenuItem list from GetItem, where each entry is bound to one Show..._Gui
 * method that draws its buttons in the column it is given. Faked server data is built as JSON text
 * and passed straight to callback components found by name under the "Connector" and
 * "GamePlayMenu" objects, which are cached after the first lookup. The static members pSelf,
 * QuitIfIndex, SetText and BlinkText let other code reach the instance stored by Start. Point and
 * BallData are small holders for grid coordinates and card cells.
 */
#define USE_LORDARIO_SDK
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// Start must have run on an instance in the scene before the static helpers can act; BlinkText and
/// QuitIfIndex simply return while pSelf is still null.
/// </summary>
public class CheatSystem : MonoBehaviour
{
    /// <summary>
    /// Text element that SetText and BlinkText write into; its renderer is switched on to show a
    /// message and off again by DisableTEST, and BlinkText shows nothing while it is null.
    /// </summary>
    public SpriteText TESTButton;
    /// <summary>
    /// Flipped by the "!" button; while false, OnGUI draws only that button and the cache label.
    /// </summary>
    private bool ShowCheatOption = false;
    /// <summary>
    /// When false, OnGUI returns before drawing anything and BlinkText does nothing, so this one
    /// flag hides all visible debug output.
    /// </summary>
    public bool EnableDebug = true;
    public bool ShowCookie = true;
    /// <summary>
    /// Message number that QuitIfIndex compares against; static so callers can use it without a
    /// reference to the instance. The Quitter page describes values 1 to 12 and shows "none" for
    /// any other value, including the starting 0.
    /// </summary>
    public static int m_iQuitterIndex = 0;
    /// <summary>
    /// Switch for QuitIfIndex; the last button on the Quitter page flips it.
    /// </summary>
    public bool m_bQuitterEnable = true;
    /// <summary>
    /// Preset number chosen on the Test page; only 1 to 5 have their own flag set and label.
    /// </summary>
    public int m_iTestId = 0;
    /// <summary>
    /// True once EnableTest has written the current preset into GeneralTest; the +/- buttons clear
    /// it again so the label shows that the new id has not been applied.
    /// </summary>
    public bool m_bTestEnabled = false;

    /// <summary>
    /// Set in Start, so if several instances exist, the last one started is the one the static
    /// helpers use.
    /// </summary>
    public static CheatSystem pSelf = null;
    void Start()
    {
        pSelf = this;
    }

    /// <summary>
    /// Filled on the first GetItem call; OnGUI indexes this field directly, which works because the
    /// loop condition calls GetItem before the first access.
    /// </summary>
    public CheatMenuItem[] pCheatItem = null;
    /// <summary>
    /// The array order here sets the order in which OnGUI draws the pages and the index i it passes
    /// to each item's OnGui.
    /// </summary>
    public CheatMenuItem[] GetItem()
    {
        if (pCheatItem == null)
        {
            pCheatItem = new CheatMenuItem[]
            {
                    new CheatMenuItem("Player", 0, new CheatMenuItem.ShowMeDelegate(ShowCheatPlayer_Gui)),
                    new CheatMenuItem("Test", 0, new CheatMenuItem.ShowMeDelegate(ShowTest_Gui)),
                    new CheatMenuItem("GameRoom", 0, new CheatMenuItem.ShowMeDelegate(ShowCheatRoom_GUI)),
                    new CheatMenuItem("Quitter!", 0, new CheatMenuItem.ShowMeDelegate(ShowQuitter_Gui)),
                    new CheatMenuItem("GamePlay", 0, new CheatMenuItem.ShowMeDelegate(ShowCheatGamePlay_GUI)),
                    new CheatMenuItem("Timeout", 0, new CheatMenuItem.ShowMeDelegate(ShowTimeout_GUI)),
                    new CheatMenuItem("USerHandl", 0, new CheatMenuItem.ShowMeDelegate(ShowUserHandler_GUI)),
                    new CheatMenuItem("Achievement", 0, new CheatMenuItem.ShowMeDelegate(ShowAchievement_GUI)),
                    new CheatMenuItem("SDK", 0, new CheatMenuItem.ShowMeDelegate(ShowCheatSdk_GUI)),
            };
        }
        return pCheatItem;
    }

    /// <summary>
    /// Unity can call OnGUI several times per frame for different events, so each button reacts
    /// only on the event where the click actually happens.
    /// </summary>
    private void OnGUI()
    {
        if (EnableDebug == false)
            return;
        // The toggle sits at x 0 and at the shared vertical start CheatMenuItem.iStartPosition, 50
        // by 50 pixels.
        if (GUI.Button(new Rect(0, CheatMenuItem.iStartPosition, 50, 50), "!"))
        {
            this.ShowCheatOption = !this.ShowCheatOption;
        }
        // The cache summary from UtilityWWW.PrintCache is drawn even while the panel is closed.
        GUI.Label(new Rect(0, 300, 600, 30), UtilityWWW.PrintCache());

        if (ShowCheatOption == false)
            return;

        // When an item's OnGui returns true, every other non-null item has bEnabled cleared, so
        // pressing one page's header leaves only that page enabled.
        for (int i = 0; i < GetItem().Length; i++)
        {
            if (GetItem()[i] != null)
                if (pCheatItem[i].OnGui(i))
                {
                    //keep single mode
                    for (int j = 0; j < GetItem().Length; j++)
                    {
                        if ((i != j) && (GetItem()[j] != null))
                            GetItem()[j].bEnabled = false;
                    }
                }
        }
        // Shown only when player data exists and its Token flag is true.
        if (Player.m_data != null)
        {
            if (Player.m_data.Token == true)
                GUI.Label(new Rect(0, 300, 300, 30), "I'm TOKEN!!!");
        }
    }

    public void TestCallback()
    {
        Debug.Log("TestCallback");
    }

    /// <summary>
    /// Every button takes iPos++, so buttons stack down one column in source order and inserting
    /// one shifts all below it; the gold buttons need Player.m_data to be set.
    /// </summary>
    private void ShowCheatPlayer_Gui(int iColumn)
    {
        int iPos = 0;
        if (CheatMenuItem.CreateButton("+10k Gold", iPos++, iColumn))
            Player.m_data.EarnMoney(10000);
        if (CheatMenuItem.CreateButton("-10k Gold", iPos++, iColumn))
            Player.m_data.SpendMoney(10000);
        if (CheatMenuItem.CreateButton("ReqPlayerCookies", iPos++, iColumn))
            Player.RequestUserCookies();
        if (CheatMenuItem.CreateButton("ResetPlayerCookies", iPos++, iColumn))
            Player.ResetCookies();
        if (CheatMenuItem.CreateButton("ResetReward", iPos++, iColumn))
        {
            LordaRioFacade.SetUserData(7, "0");
        }

        if (CheatMenuItem.CreateButton("CheckCookies", iPos++, iColumn))
            Player.CheckCookies();

        // Builds a list of 20 fake friends and hands it to the friend-list callback as if the
        // server had answered; entries 0 to 2 carry numeric ids and the rest use "-1".
        if (CheatMenuItem.CreateButton("FakeFriend", iPos++, iColumn))
        {
            string sPayload = string.Empty;
            sPayload += "{\"data\":[";
            //0
            sPayload += "{\"nick\":\"Test Friend 00\",\"id\":\"161228\",\"online\":true,\"avatarUrl\":\"http://graph.facebook.com/100000000000000/picture\"}"; 
            //1
            sPayload += "{\"nick\":\"Test Friend 01\",\"id\":\"308551\",\"online\":false,\"avatarUrl\":\"http://graph.facebook.com/100000000000001/picture\"}";
            //2
            sPayload += "{\"nick\":\"tester2\",\"id\":\"574098\",\"online\":true,\"avatarUrl\":\"http://webui.social.lordario.com/images/user_undef.png\"}"; 
            //3
            sPayload += "{\"nick\":\"Test Friend 03\",\"id\":\"-1\",\"online\":false,\"avatarUrl\":\"http://graph.facebook.com/100000000000003/picture\"}"; 
            //4
            sPayload += "{\"nick\":\"Test Friend 04\",\"id\":\"-1\",\"online\":false,\"avatarUrl\":\"http://graph.facebook.com/100000000000004/picture\"}";
            //5
            sPayload += "{\"nick\":\"Test Friend 05\",\"id\":\"-1\",\"online\":false,\"avatarUrl\":\"http://graph.facebook.com/100000000000005/picture\"}"; 
            //6
            sPayload += "{\"nick\":\"Test Friend 06\",\"id\":\"-1\",\"online\":false,\"avatarUrl\":\"http://graph.facebook.com/100000000000006/picture\"}";
            //7
            sPayload += "{\"nick\":\"Test Friend 07\",\"id\":\"-1\",\"online\":false,\"avatarUrl\":\"http://graph.facebook.com/100000000000007/picture\"}"; 
            //8
            sPayload += "{\"nick\":\"Test Friend 08\",\"id\":\"-1\",\"online\":false,\"avatarUrl\":\"http://graph.facebook.com/100000000000008/picture\"}";
            //9
            sPayload += "{\"nick\":\"Test Friend 09\",\"id\":\"-1\",\"online\":false,\"avatarUrl\":\"http://graph.facebook.com/100000000000009/picture\"}"; 
            //10
            sPayload += "{\"nick\":\"Test Friend 10\",\"id\":\"-1\",\"online\":false,\"avatarUrl\":\"http://graph.facebook.com/100000000000010/picture\"}";
            //11
            sPayload += "{\"nick\":\"Test Friend 11\",\"id\":\"-1\",\"online\":false,\"avatarUrl\":\"http://graph.facebook.com/100000000000011/picture\"}"; 
            //12
            sPayload += "{\"nick\":\"Test Friend 12\",\"id\":\"-1\",\"online\":false,\"avatarUrl\":\"http://graph.facebook.com/100000000000012/picture\"}";
            //13
            sPayload += "{\"nick\":\"Test Friend 13\",\"id\":\"-1\",\"online\":false,\"avatarUrl\":\"http://graph.facebook.com/100000000000013/picture\"}"; 
            //14
            sPayload += "{\"nick\":\"Test Friend 14\",\"id\":\"-1\",\"online\":false,\"avatarUrl\":\"http://graph.facebook.com/100000000000014/picture\"}";
            //15
            sPayload += "{\"nick\":\"Test Friend 15\",\"id\":\"-1\",\"online\":false,\"avatarUrl\":\"http://graph.facebook.com/100000000000015/picture\"}"; 
            //16
            sPayload += "{\"nick\":\"Test Friend 16\",\"id\":\"-1\",\"online\":false,\"avatarUrl\":\"http://graph.facebook.com/100000000000016/picture\"}";
            //17
            sPayload += "{\"nick\":\"Test Friend 17\",\"id\":\"-1\",\"online\":false,\"avatarUrl\":\"http://graph.facebook.com/100000000000017/picture\"}"; 
            //18
            sPayload += "{\"nick\":\"Test Friend 18\",\"id\":\"-1\",\"online\":false,\"avatarUrl\":\"http://graph.facebook.com/100000000000018/picture\"}"; 
            //19
            sPayload += "{\"nick\":\"Test Friend 19\",\"id\":\"-1\",\"online\":false,\"avatarUrl\":\"http://graph.facebook.com/100000000000019/picture\"}";
            // The Replace below adds commas only where one object ends and the next begins, so
            // "[{a}{b}]" becomes "[{a},{b}]" and the opening bracket and closing brace get none.
            sPayload += "]}";
            sPayload = sPayload.Replace("}{", "},{");   // the entries above have no separators
            
            // The callback runs at once, inside this GUI event, and not on a later frame.
            GetLordaRioHandleCallback().onRequestFriendListCompleted(sPayload);
        }
    }
    //RANDOM ROOM FILL//
    private int GetPlus(int iLeve)
    {
        // Gives the base of the fake room ids for a level, from Newbie 1000 up to Master 5000 in
        // steps of 1000, and any level outside the switch keeps 1000. CreateRooms and FillPlayer
        // both add 706 plus the loop index, so Expert room j gets id 4706 + j, and the two
        // formulas must stay in step for player lists to land in the listed rooms.
        int iRet = 1000;
        switch ((Defs.ROOM_LEVEL)iLeve)
        {
            case Defs.ROOM_LEVEL.Newbie:
                iRet = 1000;
                break;
            case Defs.ROOM_LEVEL.Beginner:
                iRet = 2000;
                break;
            case Defs.ROOM_LEVEL.Advanced:
                iRet = 3000;
                break;
            case Defs.ROOM_LEVEL.Expert:
                iRet = 4000;
                break;
            case Defs.ROOM_LEVEL.Master:
                iRet = 5000;
                break;
        }
        return iRet;
    }
    /// <summary>
    /// Returns iNumber room objects, each starting with a comma, so the caller can append the
    /// result right after the lobby entry; zero or a negative count gives an empty string. At
    /// Newbie with iNumber 2 the rooms get sfId 1706 and 1707 and names "my room [00500]" and "my
    /// room [00501]".
    /// </summary>
    private string CreateRooms(int iNumber)
    {
        string sFormat = string.Empty;

        // Read once before the loop, so every generated room belongs to the level currently shown
        // by the room script.
        int iLevel = (int)GetRoomHandleCallback().m_GameRoomScript.CurrentLevel;
        for (int i = 0; i < iNumber; i++)
        {
            sFormat = sFormat + ",{\"userCount\":1,\"isLobby\":false,\"sfId\":" + (GetPlus(iLevel) + 706 + i) + ",\"gameSetId\":" + (1000 + iLevel) + ",\"name\":\"my room [00" + (i + 500) + "]\"}";
        }
        return sFormat;
    }
    /// <summary>
    /// For each of iNumber rooms, sends a player list of random entries from sList as that room's
    /// info, using the same roomId formula as CreateRooms. It yields one frame between rooms, so
    /// each list arrives on its own frame.
    /// </summary>
    IEnumerator FillPlayer(int iNumber)
    {
        string[] sList = new string[] { sJsonP1, sJsonP2, sJsonP3, sJsonP4, sJsonP5, sJsonP6, sJsonP7, sJsonP8, sJsonP9, sJsonP10, sJsonP11 };
        for (int j = 0; j < iNumber; j++)
        {
            // The integer Random.Range excludes its upper bound, so each room gets 1 to 5 players.
            int iNum = UnityEngine.Random.Range(1, 6);
            string sBuff = string.Empty;
            for (int i = 0; i < iNum; i++)
            {
                // Entries are drawn independently, so the same fake player can appear more than
                // once in one room.
                sBuff += sList[UnityEngine.Random.Range(0, sList.Length)] + ",";
            }
            // The trailing "null" absorbs the comma after the last pick, so two picks give
            // "[p3,p7,null]".
            GetRoomHandleCallback().OnRoomInfoReceived("{\"data\":[" + sBuff + "null],\"roomId\":" + (GetPlus((int)GetRoomHandleCallback().m_GameRoomScript.CurrentLevel) + 706 + j) + "}");

            yield return null;
        }
    }
    /// <summary>
    /// Uses m_iMax as it is when the button is pressed.
    /// </summary>
    public void FillPlayerTest()
    {
        StartCoroutine(FillPlayer(m_iMax));
    }
    /// <summary>
    /// Sends the lobby (sfId 103) plus the generated rooms, waits 1.5 seconds, then fills players
    /// for the same rooms. The count is copied to iRooms first, so pressing +/- during the wait
    /// does not change the number of player lists.
    /// </summary>
    protected IEnumerator FillRooms()
    {
        int iRooms = m_iMax;

        string sRooms = CreateRooms(iRooms);
        // The list ends with ",null", in the same way that FillPlayer closes its player array.
        GetRoomHandleCallback().OnRoomListUpdate("{\"data\":[{\"userCount\":1,\"isLobby\":true,\"sfId\":103,\"name\":\"Lobby\"}" + sRooms + ",null]}");

        yield return new WaitForSeconds(1.5f);

        yield return StartCoroutine(FillPlayer(iRooms));
    }

    /// <summary>
    /// These initializers run when the component is created, so BotSpawner names and images 0 to 10
    /// are read once at that point. sfid values run from 100 to 110 and ids from 253280 to 253290
    /// in step.
    /// </summary>
    string sJsonP1 = "{\"sfid\":100,\"id\":\"253280\",\"avatarUrl\":\"" + BotSpawner.GetImage(0) + "\",\"name\":\"" + BotSpawner.GetName(0) + "\"}";
    string sJsonP2 = "{\"sfid\":101,\"id\":\"253281\",\"avatarUrl\":\"" + BotSpawner.GetImage(1) + "\",\"name\":\"" + BotSpawner.GetName(1) + "\"}";
    string sJsonP3 = "{\"sfid\":102,\"id\":\"253282\",\"avatarUrl\":\"" + BotSpawner.GetImage(2) + "\",\"name\":\"" + BotSpawner.GetName(2) + "\"}";
    string sJsonP4 = "{\"sfid\":103,\"id\":\"253283\",\"avatarUrl\":\"" + BotSpawner.GetImage(3) + "\",\"name\":\"" + BotSpawner.GetName(3) + "\"}";
    string sJsonP5 = "{\"sfid\":104,\"id\":\"253284\",\"avatarUrl\":\"" + BotSpawner.GetImage(4) + "\",\"name\":\"" + BotSpawner.GetName(4) + "\"}";
    string sJsonP6 = "{\"sfid\":105,\"id\":\"253285\",\"avatarUrl\":\"" + BotSpawner.GetImage(5) + "\",\"name\":\"" + BotSpawner.GetName(5) + "\"}";
    string sJsonP7 = "{\"sfid\":106,\"id\":\"253286\",\"avatarUrl\":\"" + BotSpawner.GetImage(6) + "\",\"name\":\"" + BotSpawner.GetName(6) + "\"}";
    string sJsonP8 = "{\"sfid\":107,\"id\":\"253287\",\"avatarUrl\":\"" + BotSpawner.GetImage(7) + "\",\"name\":\"" + BotSpawner.GetName(7) + "\"}";
    string sJsonP9 = "{\"sfid\":108,\"id\":\"253288\",\"avatarUrl\":\"" + BotSpawner.GetImage(8) + "\",\"name\":\"" + BotSpawner.GetName(8) + "\"}";
    string sJsonP10 = "{\"sfid\":109,\"id\":\"253289\",\"avatarUrl\":\"" + BotSpawner.GetImage(9) + "\",\"name\":\"" + BotSpawner.GetName(9) + "\"}";
    string sJsonP11 = "{\"sfid\":110,\"id\":\"253290\",\"avatarUrl\":\"" + BotSpawner.GetImage(10) + "\",\"name\":\"" + BotSpawner.GetName(10) + "\"}";

    /// <summary>
    /// Count used by both fill buttons; it starts at 3 and the +/- buttons change it by one without
    /// limit, and at zero or below both fills generate nothing.
    /// </summary>
    int m_iMax = 3;

    /// <summary>
    /// Besides drawing buttons, each run of this page tops the player up by 100000 when the balance
    /// is below 100000, clears PlayNowStatus and sets m_bRoomUpdate.
    /// </summary>
    public void ShowCheatRoom_GUI(int iColumn)
    {
        if (Player.m_data.iMoney < 100000)
        {
            Player.m_data.EarnMoney(100000);
        }

        GetRoomHandleCallback().m_GameRoomScript.PlayNowStatus = false;
        GetRoomHandleCallback().m_bRoomUpdate = true;
        int iPos = 0;

        if (CheatMenuItem.CreateButton("+", iPos++, iColumn))
        {
            m_iMax++;
        }
        if (CheatMenuItem.CreateButton("-", iPos++, iColumn))
        {
            m_iMax--;
        }

        if (CheatMenuItem.CreateButton("FillRoom(" + m_iMax + ")", iPos++, iColumn))
        {
            StartCoroutine(FillRooms());
        }
        if (CheatMenuItem.CreateButton("FillPlayer(" + m_iMax + ")", iPos++, iColumn))
        {
            FillPlayerTest();
        }
    }

    /// <summary>
    /// The "+10" and "-10" buttons use iPos - 1 and the next column, which places each one beside
    /// the single-step button just drawn. The index has no bounds.
    /// </summary>
    private void ShowQuitter_Gui(int iColumn)
    {
        int iPos = 0;
        if (CheatMenuItem.CreateButton("Index +", iPos++, iColumn))
        {
            m_iQuitterIndex++;
        }
        if (CheatMenuItem.CreateButton("Index +10", iPos - 1, iColumn + 1))
        {
            m_iQuitterIndex += 10;
        }
        if (CheatMenuItem.CreateButton("Index -", iPos++, iColumn))
        {
            m_iQuitterIndex--;
        }
        if (CheatMenuItem.CreateButton("Index -10", iPos - 1, iColumn + 1))
        {
            m_iQuitterIndex -= 10;
        }
        GUI.Label(CheatMenuItem.GetRectText(iColumn, iPos++), "Index: " + m_iQuitterIndex);

        string sDescription = "none";
        switch (m_iQuitterIndex)
        {
            case 1: sDescription = "Message RU Ready?"; break;
            case 2: sDescription = "Bingo Line Message"; break;
            case 3: sDescription = "Bingo Bingo Message"; break;
            case 4: sDescription = "Chat Message"; break;
            case 5: sDescription = "Card Data Message"; break;
            case 6: sDescription = "Send Curr. ball Message"; break;
            case 7: sDescription = "Token Update HousePOT Message"; break;
            case 8: sDescription = "Open Summary Message"; break;
            case 9: sDescription = "Bingo Time Finish Message"; break;
            case 10: sDescription = "Token Not Message"; break;
            case 11: sDescription = "Ball List Message"; break;
            case 12: sDescription = "Start Sync"; break;
            default: sDescription = "none"; break;
        }

        GUI.Label(CheatMenuItem.GetRectText(iColumn, iPos++), sDescription);
        // The caption is the flag's own text, "True" or "False", and pressing it flips the flag.
        if (CheatMenuItem.CreateButton(m_bQuitterEnable + string.Empty, iPos++, iColumn))
        {
            m_bQuitterEnable = !m_bQuitterEnable;
        }
    }

    /// <summary>
    /// Meant to be called from other code with that code's own message number; when enabled and the
    /// number equals the selected index, it starts QuitProcess on the stored instance.
    /// </summary>
    public static void QuitIfIndex(int iIndex)
    {
        if (pSelf == null || pSelf.m_bQuitterEnable == false)
            return;
        if (m_iQuitterIndex == iIndex)
        {
            pSelf.StartCoroutine(pSelf.QuitProcess());
        }
    }
    /// <summary>
    /// Waits 0.1 seconds, then confirms exit through the gameplay menu found by GetGameMultipl.
    /// </summary>
    public IEnumerator QuitProcess()
    {
        yield return new WaitForSeconds(0.1f);
        GetGameMultipl().m_GamePlayMenu.OnConfirmExit();
    }

    //GAME
    private void ShowCheatGamePlay_GUI(int iColumn)
    {
        // Switches the draw interval between 4 and 2; any value other than exactly 4 counts as
        // accelerated, so the next press sets it to 4.
        int iPos = 0;
        string sCaption = (Defs.NORMAL_DRAW_INTERVAL == 4f) ? "Accelerate!" : "Desaccelerate!";
        if (CheatMenuItem.CreateButton(sCaption, iPos++, iColumn))
        {
            if (Defs.NORMAL_DRAW_INTERVAL == 4f)
            {
                Defs.NORMAL_DRAW_INTERVAL = 2f;
            }
            else
            {
                Defs.NORMAL_DRAW_INTERVAL = 4f;
            }
        }
        if (CheatMenuItem.CreateButton("UserJoin", iPos++, iColumn))
        {
            // Join and leave both feed the same fake user (sfid 120054, id 253280) to the user
            // callbacks.
            GetUserHandle().OnUserJoinRoom("{\"sfid\":120054,\"id\":\"253280\",\"avatarUrl\":\"http://webui.social.lordario.com//user_image_data.php?sn_id=0&user_id=253280\",\"name\":\"tester\"}");
        }
        if (CheatMenuItem.CreateButton("UserLeft", iPos++, iColumn))
        {
            GetUserHandle().OnUserLeftRoom("{\"sfid\":120054,\"id\":\"253280\",\"avatarUrl\":\"http://webui.social.lordario.com/user_image_data.php?sn_id=0&user_id=253280\",\"name\":\"tester\"}");
        }
        if (CheatMenuItem.CreateButton("RefreshUsers", iPos++, iColumn))
        {
            LordaRioFacade.RequestRoomInfo(LordaRioFacade.GetCurrentRoomId());
        }
        if (CheatMenuItem.CreateButton("SendCards", iPos++, iColumn))
        {
            // Each card is a JSON string nested inside the outer JSON, which is why its quotes are
            // escaped; two cards carry 25 numbers each, and card2 to card4 are "null". The cards
            // are filled for player 253280.
            string sData = "{\"card0\":\"{\\\"ballData\\\":[4, 18, 31, 46, 61, 7, 21, 36, 51, 62, 11, 25, 42, 52, 70, 14, 27, 43, 53, 71, 15, 30, 45, 60, 74]}\", \"card1\":\"{\\\"ballData\\\":[3, 18, 31, 47, 63, 4, 19, 32, 50, 66, 6, 22, 38, 51, 68, 9, 28, 42, 55, 70, 11, 30, 43, 57, 71]}\", \"card2\":\"null\", \"card3\":\"null\", \"card4\":\"null\"}";
            JsonObjectHelper hel = new JsonObjectHelper(sData);
            GetGameMultipl().FillCardsFromJson(hel, 253280);
        }
        if (CheatMenuItem.CreateButton("UserBingoBingo", iPos++, iColumn))
        {
            // Message type 2 with bingoMode 0 is sent here, and UserBingoLine sends mode 1, both
            // as if from user 253280.
            Hashtable hash_bingo = GetDebugHashTable(253280, 2, "{\"bingoMode\":" + 0 + "}");
            GetUserHandle().OnGameMessageReceived(MiniJSON.JsonEncode(hash_bingo));
        }
        if (CheatMenuItem.CreateButton("UserBingoLine", iPos++, iColumn))
        {
            Hashtable hash_bingo = GetDebugHashTable(253280, 2, "{\"bingoMode\":" + 1 + "}");
            GetUserHandle().OnGameMessageReceived(MiniJSON.JsonEncode(hash_bingo));
        }

        // Resets the row and moves one column right, so the following buttons form a second column
        // beside the first.
        iPos = 0;
        iColumn = iColumn + 1;
        if (CheatMenuItem.CreateButton("PlBingoBingo", iPos++, iColumn))
        {
            BingoGameComponentBase.gamePlayMenu.OnFirstBingo(Player.m_data.iPlayerId, true);
        }
        if (CheatMenuItem.CreateButton("PlBingoLine", iPos++, iColumn))
        {
            BingoGameComponentBase.gamePlayMenu.OnBingoCalled(Player.m_data.iPlayerId, true);
        }
        if (CheatMenuItem.CreateButton("AllBingoBingo", iPos++, iColumn))
        {
            // Walks all MAX_PLAYER seats and skips empty (null) ones, so every seated player sends
            // one fake bingo message.
            for (int i = 0; i < Defs.MAX_PLAYER; i++)
            {
                GameRoomPlayerData data = BingoGameComponentBase.gamePlayMenu.GetRoomData().vPlayers[i];
                if (data != null)
                {
                    Hashtable hash_bingo = GetDebugHashTable(data.iPlayerId, 2, "{\"bingoMode\":" + 0 + "}");
                    GetUserHandle().OnGameMessageReceived(MiniJSON.JsonEncode(hash_bingo));
                }
            }
        }
        if (CheatMenuItem.CreateButton("AllBingoLine", iPos++, iColumn))
        {
            for (int i = 0; i < Defs.MAX_PLAYER; i++)
            {
                GameRoomPlayerData data = BingoGameComponentBase.gamePlayMenu.GetRoomData().vPlayers[i];
                if (data != null)
                {
                    Hashtable hash_bingo = GetDebugHashTable(data.iPlayerId, 2, "{\"bingoMode\":" + 1 + "}");
                    GetUserHandle().OnGameMessageReceived(MiniJSON.JsonEncode(hash_bingo));
                }
            }
        }
        if (CheatMenuItem.CreateButton("JoinFail", iPos++, iColumn))
        {
            // Reports a failed join with an empty payload.
            GetUserHandle().OnPlayerJoinGameFailed(string.Empty);
        }
    }

    private void ShowCheatSdk_GUI(int iColumn)
    {
        int iPos = 0;

        if (CheatMenuItem.CreateButton("Send Hello", iPos++, iColumn))
        {
            LordaRioFacade.SendGameMessage("#DEBUG# Hell World!!");
        }

        if (CheatMenuItem.CreateButton("Meth1", iPos++, iColumn))
        {
            LordaRioFacade.Method1();
        }
        if (CheatMenuItem.CreateButton("Meth2", iPos++, iColumn))
        {
            LordaRioFacade.Method2();
        }
        if (CheatMenuItem.CreateButton("Meth3", iPos++, iColumn))
        {
            LordaRioFacade.Method3();
        }

        if (CheatMenuItem.CreateButton("UpdateTrophy", iPos++, iColumn))
        {
            // Finds the trophy menu by object name each time and refreshes its display.
            TrophiesMenu menu = GameObject.Find("TrophiesRoom").GetComponentInChildren<TrophiesMenu>();
            menu.UpdateInfo();
        }
    }

    /// <summary>
    /// The +/- buttons change the preset id and clear the applied flag; EnableTest writes five
    /// GeneralTest flags for the chosen id. Ids 1 to 5 all turn on room transitions: 1 adds nothing
    /// else, 2 adds room creation and always exiting, 3 adds creation and always calling bingo, 4
    /// adds creation only, 5 adds creation and exiting after bingo. Any other id clears all five
    /// flags.
    /// </summary>
    private void ShowTest_Gui(int iColumn)
    {
        int iPos = 0;
        //number
        if (CheatMenuItem.CreateButton("+", iPos++, iColumn))
        {
            this.m_iTestId++;
            this.m_bTestEnabled = false;
        }
        if (CheatMenuItem.CreateButton("-", iPos++, iColumn))
        {
            this.m_iTestId--;
            this.m_bTestEnabled = false;
        }

        if (CheatMenuItem.CreateButton("EnableTest(" + this.m_iTestId + ")", iPos++, iColumn))
        {
            GeneralTest scr = GeneralTest.GetSelf();

            if (this.m_iTestId == 1)
            {
                scr.m_bCreateRoom = false;
                scr.m_bAlwaysExitFromGame = false;
                scr.m_bAlwaysCallBingo = false;
                scr.m_bRoomTransitions = true;
                scr.m_bExitAfterBingo = false;
            }
            else if (this.m_iTestId == 2)
            {
                scr.m_bCreateRoom = true;
                scr.m_bAlwaysExitFromGame = true;
                scr.m_bAlwaysCallBingo = false;
                scr.m_bRoomTransitions = true;
                scr.m_bExitAfterBingo = false;
            }
            else if (this.m_iTestId == 3)
            {
                scr.m_bCreateRoom = true;
                scr.m_bAlwaysExitFromGame = false;
                scr.m_bAlwaysCallBingo = true;
                scr.m_bRoomTransitions = true;
                scr.m_bExitAfterBingo = false;
            }
            else if (this.m_iTestId == 4)
            {
                scr.m_bCreateRoom = true;
                scr.m_bAlwaysExitFromGame = false;
                scr.m_bAlwaysCallBingo = false;
                scr.m_bRoomTransitions = true;
                scr.m_bExitAfterBingo = false;
            }
            else if (this.m_iTestId == 5)
            {
                scr.m_bCreateRoom = true;
                scr.m_bAlwaysExitFromGame = false;
                scr.m_bAlwaysCallBingo = false;
                scr.m_bRoomTransitions = true;
                scr.m_bExitAfterBingo = true;
            }
            else
            {
                scr.m_bCreateRoom = false;
                scr.m_bAlwaysExitFromGame = false;
                scr.m_bAlwaysCallBingo = false;
                scr.m_bRoomTransitions = false;
                scr.m_bExitAfterBingo = false;
            }
            this.m_bTestEnabled = true;
        }

        // Label for the current id; any id outside 1 to 5 shows "not enabled..".
        string sName = "not enabled..";

        if (this.m_iTestId == 1)
        {
            sName = "only request rooms";
        }
        else if (this.m_iTestId == 2)
        {
            sName = "Create room and exit from there";
        }
        else if (this.m_iTestId == 3)
        {
            sName = "wait bingo, call it, stay in room";
        }
        else if (this.m_iTestId == 4)
        {
            sName = "wait someone to call bingo, stay room ";
        }
        else if (this.m_iTestId == 5)
        {
            sName = "call bingo and exit";
        }

        string sBuff = sName;
        // Appends whether the preset was applied, for example "call bingo and exit  setted[True]".
        sBuff += "  setted[" + this.m_bTestEnabled + "]";


        GUI.Label(CheatMenuItem.GetRectText(iColumn, iPos++), sBuff);
    }

    private void ShowAchievement_GUI(int iColumn)
    {
        int iPos = 0;

        // Each button grants items through achieve; the grouped buttons grant four consecutive
        // ids, such as 110 to 113.
        if (CheatMenuItem.CreateButton("JOKER", iPos++, iColumn))
        {
            achieve(103);
        }
        if (CheatMenuItem.CreateButton("KING", iPos++, iColumn))
        {
            achieve(110);
            achieve(111);
            achieve(112);
            achieve(113);
        }
        if (CheatMenuItem.CreateButton("PRINCESS", iPos++, iColumn))
        {
            achieve(120);
            achieve(121);
            achieve(122);
            achieve(123);
        }
        if (CheatMenuItem.CreateButton("WARRIOR", iPos++, iColumn))
        {
            achieve(130);
            achieve(131);
            achieve(132);
            achieve(133);
        }
        if (CheatMenuItem.CreateButton("WITCH", iPos++, iColumn))
        {
            achieve(140);
            achieve(141);
            achieve(142);
            achieve(143);
        }
        if (CheatMenuItem.CreateButton("WIZART", iPos++, iColumn))
        {
            achieve(150);
            achieve(151);
            achieve(152);
            achieve(153);
        }
        if (CheatMenuItem.CreateButton("AchieveGui", iPos++, iColumn))
        {
            // Shows the achievement-completed display with the text " + 10" and a picture address,
            // without granting any item.
            Achievement.AddCompleted(" + 10", "http://profile.ak.fbcdn.net/hprofile-ak-snc4/00000_0000000000_0000_q.jpg");
        }
    }
    /// <summary>
    /// Adds one unit of the item through the facade first and then asks AchievementManager to check
    /// achievements for the same id and count.
    /// </summary>
    private void achieve(int iItem)
    {
        LordaRioFacade.AddItemToPlayerInventoryById(iItem, 1);
        AchievementManager.GetSelf().CheckItemAchievement(iItem, 1);
    }

    private void ShowTimeout_GUI(int iColumn)
    {
        int iPos = 0;
        if (CheatMenuItem.CreateButton("StartTimeout", iPos++, iColumn))
        {
            // TestCallback only writes "TestCallback" to the log, which makes the timeout firing
            // visible.
            TimeoutSystem.StartTimeout(TestCallback);
        }
        if (CheatMenuItem.CreateButton("StopTimeout", iPos++, iColumn))
        {
            TimeoutSystem.StopTimeout();
        }
        if (CheatMenuItem.CreateButton("StopTimeout", iPos++, iColumn))
        {
            TimeoutSystem.ShowTimeout(null);
        }

    }

    private void ShowUserHandler_GUI(int iColumn)
    {
        int iPos = 0;
        if (CheatMenuItem.CreateButton("MainMenu?", iPos++, iColumn))
        {
        }
        // Blinks "HEEEL" for one second, but only while LoginScreen.IsWake is true and EnableDebug
        // is set.
        if (CheatMenuItem.CreateButton("Login wake?", iPos++, iColumn))
        {
            if (LoginScreen.IsWake())
            {
                BlinkText("HEEEL");  
            }
        }

        if (CheatMenuItem.CreateButton("LoginSuccess", iPos++, iColumn))
        {
            LoginScreen.LoginSuccess();
        }
    }

    /// <summary>
    /// Shows the text with no timed hide; unlike BlinkText it expects pSelf and TESTButton to be
    /// set already.
    /// </summary>
    public static void SetText(string sText)
    {
        pSelf.TESTButton.renderer.enabled = true;
        pSelf.TESTButton.Text = sText;
    }
    /// <summary>
    /// Each call schedules its own DisableTEST one second later, so text from a later call can be
    /// hidden early by an earlier call's pending timer.
    /// </summary>
    public static void BlinkText(string sText)
    {
        if (pSelf == null || pSelf.EnableDebug == false)
        {
            return;
        }
        if (pSelf.TESTButton != null)
        {
            pSelf.TESTButton.renderer.enabled = true;
            pSelf.TESTButton.Text = sText;
            pSelf.Invoke("DisableTEST", 1.0f);
        }
    
    }
    /// <summary>
    /// Called through Invoke by its name as a string, so renaming it stops the blink from hiding.
    /// </summary>
    public void DisableTEST()
    {
        if (pSelf.TESTButton != null)
        {
            pSelf.TESTButton.renderer.enabled = false;
        }
    }
    /// <summary>
    /// Instance entry point that shows the given text through BlinkText.
    /// </summary>
    public void BlinkMessageReceived(string sLenght)
    {
        BlinkText(sLenght);
    }

    /// <summary>
    /// Builds the message envelope of userId, type and data; data is already JSON text, so once
    /// MiniJSON encodes the table it appears as an escaped string.
    /// </summary>
    Hashtable GetDebugHashTable(int iUserId, int iType, string sData)
    {
        Hashtable hash_bingo = new Hashtable();
        hash_bingo["userId"] = iUserId;
        hash_bingo["type"] = iType;
        hash_bingo["data"] = sData;
        return hash_bingo;
    }

    /// <summary>
    /// Searched once and then cached. GameObject.Find only finds active objects, and a destroyed
    /// component compares equal to null in Unity, so the lookup runs again after the cached one is
    /// destroyed.
    /// </summary>
    UserHandleCallback GetUserHandle()
    {
        if (pUserHandleCallback == null)
        {
            pUserHandleCallback = GameObject.Find("Connector").GetComponentInChildren<UserHandleCallback>();
        }
        return pUserHandleCallback;
    }
    GameMultiplayerScript GetGameMultipl()
    {
        if (pGameMultiplayerScript == null)
        {
            pGameMultiplayerScript = GameObject.Find("GamePlayMenu").GetComponentInChildren<GameMultiplayerScript>();

        }
        return pGameMultiplayerScript;
    }
    RoomHandleCallback GetRoomHandleCallback()
    {
        if (pRoomHandleCallback == null)
        {
            pRoomHandleCallback = GameObject.Find("Connector").GetComponentInChildren<RoomHandleCallback>();

        }
        return pRoomHandleCallback;
    }
    LordaRioHandleCallback GetLordaRioHandleCallback()
    {
        if (pLordaRioHandleCallback == null)
        {
            pLordaRioHandleCallback = GameObject.Find("Connector").GetComponentInChildren<LordaRioHandleCallback>();
        }
        return pLordaRioHandleCallback;
    }

    /// <summary>
    /// Caches for the lookup methods above; each is filled on first use.
    /// </summary>
    UserHandleCallback pUserHandleCallback;
    GameMultiplayerScript pGameMultiplayerScript;
    RoomHandleCallback pRoomHandleCallback;
    LordaRioHandleCallback pLordaRioHandleCallback;

}

/// <summary>
/// Grid coordinate where x is the column and y is the row, with y growing downward because Up is
/// (0,-1); adding a direction moves one cell, so (2,3) + Up gives (2,2).
/// </summary>
public struct Point
{
    public int x;
    public int y;

    public Point(int x, int y)
    {
        this.x = x; this.y = y;
    }

    public static Point Up = new Point(0, -1);
    public static Point Right = new Point(1, 0);
    public static Point Down = new Point(0, 1);
    public static Point Left = new Point(-1, 0);

    /// <summary>
    /// Alias for y, so row and y always read and write the same value.
    /// </summary>
    public int row
    {
        get { return y; }
        set { y = value; }
    }

    /// <summary>
    /// Alias for x.
    /// </summary>
    public int col
    {
        get { return x; }
        set { x = value; }
    }

    public override string ToString()
    {
        // Formats as "(x,y)", for example "(2,3)".
        return string.Format("({0},{1})", x, y);
    }

    public static Point operator +(Point p1, Point p2)
    {
        return new Point(p1.x + p2.x, p1.y + p2.y);
    }

    public static Point operator -(Point p1, Point p2)
    {
        return new Point(p1.x - p2.x, p1.y - p2.y);
    }
}


/// <summary>
/// One cell of a card: its number, its marking state and its grid position.
/// </summary>
public class BallData
{
    public enum STATES { Normal, Bonus, Marked, Daubed, Correct, LordaRio, MarkedBonus };

    private int m_iValue;
    public STATES m_State;
    public Point m_Coord = new Point(0, 0);

    public BallData()
    {
        m_Coord = new Point(0, 0);
        m_iValue = 0;
        m_State = STATES.Normal;
    }

    /// <summary>
    /// Virtual so subclasses can change it, but GetValue reads the backing field directly and does
    /// not see such an override.
    /// </summary>
    public virtual int iValue
    {
        get { return m_iValue; }
        set { m_iValue = value; }
    }

    public string GetValue()
    {
        // Pads to at least two digits: 7 gives "07" and 75 stays "75".
        return string.Format("{0:00}", m_iValue);
    }

    public bool IsCorrect()
    {
        return IsCorrect(m_State);
    }

    /// <summary>
    /// Only MarkedBonus, Correct and LordaRio count as correct; every other state, including Marked
    /// and Daubed, returns false.
    /// </summary>
    static public bool IsCorrect(STATES state)
    {
        switch (state)
        {
            case STATES.MarkedBonus:
            case STATES.Correct:
            case STATES.LordaRio: return true;
        }
        return false;
    }
}
