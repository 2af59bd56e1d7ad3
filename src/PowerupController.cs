/*
 * Holds power-up components in an array and exposes a flag and a reference for the power-up in
 * use; when Unity calls Start, the component destroys its own game object, and Init returns null
 * rather than a coroutine.
 */
using UnityEngine;
using System.Collections;

public class PowerupController : BingoGameComponentBase
{
    public PowerUpBase[] m_vPowerUps = null;
    private bool m_bHasPowerupInUse = false;
    public PowerupTutorial powerupTutorial = null;
    private PowerUpBase m_pPowerupInUse = null;

    #region Properties

    public bool bHasPowerupInUse
    {
        get
        {
            return m_bHasPowerupInUse;
        }
    }

    /// <summary>
    /// The enum value is cast to an int and used as the array index, so m_vPowerUps must be ordered
    /// like Defs.POWER_UP.
    /// </summary>
    public PowerUpBase this[Defs.POWER_UP powerup]
    {
        get
        {
            return m_vPowerUps[(int)powerup];
        }
    }

    public PowerUpBase m_PowerupInUse
    {
        set { }
        get
        {
            return m_pPowerupInUse;
        }
    }

    #endregion

    #region Public Methods

    protected void Start()
    {
        Destroy(gameObject);
    }

    public override IEnumerator Init()
    {
        return null;
    }

    public void UpdatePowerupsAmount()
    {
    }

    public void DestroyObjects()
    {
    }

    public void InitPowerups()
    {
    }
    #endregion
}
