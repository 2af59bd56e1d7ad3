/*
 * Runs the login panel. Show clears friends, the main menu, the image cache, popups and the
 * loading screen, then brings the login panel in. If the player is already logged in, it completes
 * login after a delay. StartingLogin disables the login button, and OnLoginSuccess enables it
 * again and opens the main menu. On phones the login click sends a UI command. On other platforms
 * it fills Player.UserData from a fixed JSON string and completes login at once.
 */
using UnityEngine;

public class LoginScreen : BingoMenuBase {
    public MainMenu mainMenu;
    protected static LoginScreen m_Instance;
    public UIBtnChangePanel m_LoginBtn;

    protected override void Start() {
        base.Start();
        // The static methods all use m_Instance, so they need this Start to have run first.
        m_Instance = this;
    }

    #region Class Interface
    public static void Show() {
        Player.m_Friends.Clear();
        m_Instance.mainMenu.Reset();
        UtilityWWW.ClearCache();
        PopupController.CloseAllPopups();
        LoadingScreen.Close();
        guiController.MenuManager.BringInImmediate(m_Instance.selfPanel);
        if (Player.m_bLogged)    //In case we are already logged
        {
            LoginSuccess();
        }
        GeneralTest.GetSelf().OnStarted();
    }
    #endregion

    #region MonoBehaviour

    protected override void OnWake() {
        base.OnWake();
        if (LordaRioFacade.IsUserLoggedIn()) {
            LordaRioFacade.RefreshUserData();
        }
    }

    protected override void OnDisable() {
        base.OnDisable();
    }

    public void Update() {
        if (Application.platform == RuntimePlatform.Android && Input.GetKey(KeyCode.Escape)) {
            // While a popup is current the key is ignored, so the exit question is only asked from
            // the bare screen.
            if (guiController.GetCurrentPopup() != null) {
                return;
            }

            string msg = Lokaki.GetText(130);
            PopupInputDialog.ShowYesCancel(msg, mainMenu.OnConfirmExit);
        }
    }
    #endregion

    #region Button Callbacks

    public static void StartingLogin() {
        if (m_Instance.m_LoginBtn != null) {
            m_Instance.m_LoginBtn.SetControlState(UIButton.CONTROL_STATE.DISABLED);
        }
    }

    public static bool IsWake() {
        return m_Instance.selfPanel.gameObject.active;
    }

    public static void LoginSuccess() {
        // Invoke finds the method by its name string, so renaming OnLoginSuccess would stop this
        // call. It runs one second later.
        m_Instance.Invoke("OnLoginSuccess", 1f);
    }

    public void OnLoginClick() {
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android) {
            LordaRioFacade.ExecUICommand("showDashboard", string.Empty);
        }
        else {
            // Creates the player data if it is missing, so later code reading Player.m_data has an
            // object to use.
            if (Player.m_data == null) {
                Player.m_data = new GameRoomPlayerData();
            }

            string userJson =
                "{\"sfid\":\"618013\",\"gamePoints\":90,\"avatarUrl\":\"http://avatars.example/guest.png\",\"id\":\"995462\",\"name\":\"Beer Guest\",\"guest\":true,\"bingoGold\":\"54649\"}";
            JsonObjectHelper userData = new JsonObjectHelper(userJson);

            Player.UserData = userData;

            if (mainMenu != null) {
                mainMenu.UpdateUserInfo();
            }

            OnLoginSuccess();
        }
    }

    protected void OnLoginSuccess() {
        // The button is optional, so it is checked for null, as in StartingLogin.
        if (m_Instance.m_LoginBtn != null) {
            m_Instance.m_LoginBtn.SetControlState(UIButton.CONTROL_STATE.NORMAL);
        }

        guiController.MenuManager.BringIn(mainMenu.name);
    }
    #endregion

}
