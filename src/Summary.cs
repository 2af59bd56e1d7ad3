using UnityEngine;
using System.Collections;
using System.Collections.Generic; // This allus you to use generics and lists

/// <summary>
/// Panel that lists up to Defs.MAX_WINNERS winners and counts down. It credits the local player's
/// share if they won, then returns to GamePlayMenu.
/// </summary>
public class Summary : BingoMenuBase
{
    /// <summary>
    /// Only the first Summary to start becomes the instance. The static helpers dereference it, so
    /// they throw before that.
    /// </summary>
    private static Summary m_Instance;
    public BingoPlayerBase m_GameRoomPlayerSample;
    public ParticleEmitter m_WinnerParticle;
    private ParticleEmitter m_CurrentParticle;
    public UIButton m_ContinueButton;

    /******************************************/
    /* Referencias de los cuadros de texto */
    /******************************************/
    /*! este es el contenedor que agrupa los 3 cuadros de texto para ganadores (minus 3), este contenedor se expande dependiendo de la cantidad de ganadores agregados */
    public UIContainer m_InfoContainer;

    /// <summary>
    /// Width of one winner slot in local units, measured in Start.
    /// </summary>
    protected float m_fViewSizeX; // wieviele Pixel jeder Informationsslot breit ist

    /*! Texto que indica el tiempo restante */
    public SpriteText m_LabelCountDown;
    /*! texto que indica la cantidad de premio  */
    public SpriteText m_LabelPot;
    /*! Texto que indica los bonus que tiene */
    public SpriteText m_LabelBonus;
    /*! Texto que indica cantidad total */
    public SpriteText m_LabelTotal;

    private string m_sCountdownText;
    private string m_sPotText;
    private string m_sBonusText;
    private string m_sTotalText;
    /******************************************/

    /*! lista de ganadores, esto es util marcarlos dependiendo de la cantidad de monedas con dicho lugar */
    protected List<BingoPlayerBase> m_lGameRoomPlayer = new List<BingoPlayerBase>(); // Holds all the players in one gameroom
    protected List<GameRoomPlayerData> m_lPlayerData = new List<GameRoomPlayerData>(); // Information about the players


    protected float m_fViewSpacingX = 1.35f;

    /*!Este método te retorna la instancia unica de esta estructura; dado que la misma es una estructura que debería estar siempre en el juego, it probably doesn´t matter cuál está asignado.
     */
    public static Summary GetInstance()
    {
        return m_Instance; // gibt jeweils das Single ton
    }

    public static int AddNewWinner(GameRoomPlayerData player)
    {
        return m_Instance.AddWinner(player);
    }

    /*!este es un método de conveniencia para solo pasarle lo mínimo necesario para abrir esta pantalla.
     */
    public static void Open()
    {
        m_Instance.OpenPanel();
    }

    public static void ClearGui()
    {
        m_Instance.Clear();
    }
    public override void InitLabels()
    {
        base.InitLabels();
		m_sCountdownText = Lokaki.GetText(60);
        m_sPotText = Lokaki.GetText(61);
        m_sBonusText = Lokaki.GetText(62);
        m_sTotalText = Lokaki.GetText(63);
    }

    /*!este método solo asigna la instancia única y captura el tamaño de los ganadores, ya que distintos ganadores tienen distintos tamaños de textos. 
     */
    protected override void Start()
    {
        base.Start();

        if (m_Instance == null)
        {
            m_Instance = this;
        }

        if (m_GameRoomPlayerSample != null)
        {
            UIButton objButtonTemp = m_GameRoomPlayerSample.GetComponentInChildren<UIButton>();
            // The sample button width times its x scale, plus m_fViewSpacingX. A width of 4 at
            // scale 1 gives 5.35.
            m_fViewSizeX = objButtonTemp.GetSize().x * objButtonTemp.transform.localScale.x;
            m_fViewSizeX += m_fViewSpacingX;
        }
        else
        {
            Debug.LogWarning("missing component reference in Summary: m_GameRoomPlayerSample");
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // Removes any emitter copy left from a previous showing.
        SetEmitParticle(false);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        // Disabling drops winners, their views and the countdown, so the next opening starts
        // empty.
        Clear();
    }

    public void Clear()
    {
        SetEmitParticle(false);

        if (m_lPlayerData != null)
        {
            m_lPlayerData.Clear();
        }

        if (m_lGameRoomPlayer != null)
        {
            foreach (BingoPlayerBase player in m_lGameRoomPlayer)
            {
                if (player != null)
                {
                    Destroy(player.gameObject);
                }
            }
            m_lGameRoomPlayer.Clear();
        }

        // Stops CountDown so NextPanel is not called after a clear.
        StopAllCoroutines();
    }

    protected override void OnWake()
    {
        base.OnWake();

        UpdateMoneyInfo(0, 0);

        m_InfoContainer.UpdatePosition();

        // CountDown first calls UpdateComponents, which credits the winnings, and then counts from
        // 10.
        StartCoroutine(CountDown(Mathf.RoundToInt(10.0f)));
    }

    /*! Este comportamiento es levemente decendente a la clase BingoMenuBase y se diferencia porque solo se debería
     * mostar si existen ganadores.
     * 
     * */
    public override void OpenPanel()
    {
        // Opening needs at least one winner added through AddNewWinner; otherwise it logs and
        // stays closed.
        if (m_lPlayerData.Count <= 0)
        {
            Debug.LogWarning("Summary panel needs a Player Data and a Room Data! please use OpenPanel(...)");
            return;
        }
        base.OpenPanel();
    }

    protected override void AfterEnable(UIPanelBase panel, EZTransition trans)
    {
        base.AfterEnable(panel, trans);
        // Clears the template's particles before a copy is instantiated from it.
        m_WinnerParticle.ClearParticles();
        SetEmitParticle(true);

    }

    /*! este método útil para actualizar la información antes de ser mostrada en pantalla */
    protected void UpdateComponents()
    {

        if (GamePlayMenu.GetInstance().GetRoomData() == null)
        {
            return;
        }

        // The pot is requested with the fraction 1 - Defs.FIRST_ROW_AMOUNT.
        float fPot = (GamePlayMenu.GetInstance().GetRoomData().GetCurrentPotPercentage(1.0f - Defs.FIRST_ROW_AMOUNT));

        int iBonus = 0;

        UpdateMoneyInfo((int)fPot, iBonus);


        // The pot is split evenly and each share is rounded up: 1000 among 3 winners gives 334
        // each.
        int iWinnerCount = m_lPlayerData.Count;

        // El jugador existe, así que necesita una actualización 
        int iMoneyAmount = Mathf.CeilToInt(fPot / iWinnerCount);


        m_InfoContainer.UpdatePosition();

        bool bIsInMatch = false;
        // Indexes m_lGameRoomPlayer by the m_lPlayerData count. AddWinner adds to both lists and
        // Clear empties both, so their lengths match.
        for (int ctr = 0; ctr < iWinnerCount; ctr++)
        {
            BingoPlayerBase gameRoomPlayer = m_lGameRoomPlayer[ctr];
            // The score is sent and the money earned once per matching view. PlayerExist keeps
            // each iPlayerId to one entry.
            if (gameRoomPlayer != null && gameRoomPlayer.m_data.iPlayerId == Player.m_data.iPlayerId)
            {
                LordaRioFacade.SendScore(iMoneyAmount);

                AchievementManager.GetSelf().CheckBingoAchievement();
                Player.m_data.EarnMoney(iMoneyAmount);
                bIsInMatch = true;
            }
        }

        // user lost
        if(!bIsInMatch)
        {
            AchievementManager.GetSelf().OnLostBingo();
        }

        GeneralTest.GetSelf().OnSummaryCalled();
    }

    public void UpdateMoneyInfo(int iPot, int iBonus)
    {
        string sMoneyInfo = string.Empty;

        // Pot and bonus labels are hidden; only the total of both is shown.
        m_LabelBonus.gameObject.active = false;
        m_LabelPot.gameObject.active = false;


        sMoneyInfo = m_sTotalText.Replace("<money>", UtilityScript.CurrencyFormat(iPot + iBonus));

        m_LabelTotal.Text = sMoneyInfo;
    }

    public void NextPanel()
    {
        GamePlayMenu.GetInstance().OpenPanel();
    }

    /// <summary>
    /// Enabling first destroys the current copy, so at most one emitter copy exists. The copy is
    /// parented to this panel at (0, 2.3, -1).
    /// </summary>
    protected void SetEmitParticle(bool bEnable)
    {
        if (bEnable)
        {
            SetEmitParticle(false);
            m_CurrentParticle = (ParticleEmitter)Object.Instantiate(m_WinnerParticle);

            m_CurrentParticle.transform.parent = gameObject.transform;
            m_CurrentParticle.transform.localPosition = new Vector3(0.0f, 2.3f, -1.0f);
        }
        else
        {
            // Unity's null check is true for a destroyed object, so calling this again after a
            // destroy does nothing.
            if (m_CurrentParticle != null)
            {
                Destroy(m_CurrentParticle.gameObject);
            }
        }
    }

    /*! Este método hace un conteo de segundos, por defecto 10, pero pueden pasárselo otro valor, el mismo se irá mostrando en el Componente Text de la clase */
    protected IEnumerator CountDown(int iSeconds)
    {
        UpdateComponents();
        // Counts down to 0 inclusive, so 10 shows 11 values, about 11 seconds before NextPanel.
        for (int ctr = iSeconds; ctr >= 0; ctr--)
        {
            m_LabelCountDown.Text = m_sCountdownText.Replace("<countdown>", "" + ctr);

            yield return new WaitForSeconds(1); // wait for 1 seconds
        }

        NextPanel();
    }
    /*!Este método te añade a un ganador, hasta un máximo de 3 franjas.
     * \param player un objeto con información del jugador.
     */
    protected int AddWinner(GameRoomPlayerData player)
    {
        // Returns -1 when refused, otherwise the new winner's index.
        if (!MayAddWinner(player))
        {
            return -1;
        }
        m_lPlayerData.Add(player);

        // Each winner gets a copy of the sample parented to this panel; Clear destroys these
        // copies.
        BingoPlayerBase gameRoomPlayer = (BingoPlayerBase)Object.Instantiate(m_GameRoomPlayerSample);
        gameRoomPlayer.SetPlayerData(player);
        gameRoomPlayer.transform.parent = gameObject.transform;

        m_lGameRoomPlayer.Add(gameRoomPlayer);

        UpdateWinnerViewPositions(false);

        return m_lPlayerData.Count - 1;
    }
    /*! Este método filtra si hay lugar para más ganadores y además detecta si el usuario ya ha sido marcado como ganador. */
    public bool MayAddWinner(GameRoomPlayerData player)
    {
        if (player == null)
        {
            return false;
        }
        if (m_lPlayerData.Count >= Defs.MAX_WINNERS)
        {
            return false;
        }
        if (PlayerExist(player))
        {
            return false;
        }
        return true;
    }

    /*! Este método te da un true o false si el jugador ya ha sido marcado como ganador, comparando su IdUnico de MySQl lo cual es muy preciso
     * 
     */
    protected bool PlayerExist(GameRoomPlayerData player)
    {
        foreach (GameRoomPlayerData player_ in m_lPlayerData)
        {
            if (player_ != null)
            {
                if (player_.iPlayerId == player.iPlayerId)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /*! Este método actualiza la posición de las cajas de los ganadores */
    protected void UpdateWinnerViewPositions(bool bAnimate)
    {
        int x = 0;
        int iWinnerCount = m_lGameRoomPlayer.Count;

        // x counts only non-null views, so missing views leave no gaps in the row.
        foreach (BingoPlayerBase gameRoomPlayer in m_lGameRoomPlayer)
        {
            if (gameRoomPlayer != null)
            {
                Vector3 vPos = GetWinnerViewPosition(x, iWinnerCount);
                if (bAnimate)
                {
                    gameRoomPlayer.transform.localPosition = vPos;
                }
                else
                {
                    gameRoomPlayer.transform.localPosition = vPos;
                }
                x++;
            }
        }
    }

    /*!Este método te da las posiciones de las cajas, no solo la posición de forma independiente, si no en relación a los demás cuadros.
     */
    protected Vector3 GetWinnerViewPosition(int x, int iTotal)
    {
        Vector3 v = Vector3.zero;
        v.x = m_fViewSizeX * x;
        v.x -= (iTotal - 1) * m_fViewSizeX * 0.5f;
        v.z = -0.4f;

        return v;
    }
}
