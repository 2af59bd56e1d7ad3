using UnityEngine;
using System.Collections;


#region EnemyCard
// Description:
// A card that ignores the marking events.
// Class Diagram:
// 
//  PlayerCardBase >--> CardNumberBase >--> CardNumberBall

public class EnemyCard : PlayerCardBase
{
    /// <summary>
    /// Enemy cards never react to marks, so no feedback runs for them.
    /// </summary>
    protected override void OnValidMarked(PlayerCardNumber number, BallData.STATES previousState)
    {
        // Do nothing, upon player marking...
    }
    protected override void OnStateChanged(PlayerCardNumber number, BallData.STATES previousState, BallData.STATES newState)
    {
    }
}
#endregion



#region EnemyPlayerCardController
// Description:
// This class controls a enemy card (not the player's one). 
// It works partially over the base class, but specific methods are re-defined if necessary due to game particularities.
// 
//

public class EnemyPlayerCardController : CardControllerBase
{
    /// <summary>
    /// Disabled mini cards are pushed 0.3 back on z; enabled ones sit at z 0.
    /// </summary>
    public override void SetCardEnabled(int iIndex, bool bEnable)
    {
        base.SetCardEnabled(iIndex, bEnable);
        Vector3 vPos = m_vPlayerCard[iIndex].m_MiniCard.transform.localPosition;
        if (bEnable == true)
            vPos.z = 0;
        else
            vPos.z = 0.3f;
        m_vPlayerCard[iIndex].m_MiniCard.transform.localPosition = vPos;
    }

    protected override void SetMiniCardVisible(GameObject go, bool bVisible)
    {
        // Hides by moving the mini card to x -50 rather than deactivating it, so it stays active.
        Vector3 vPos = go.transform.localPosition;

        if (bVisible)
            vPos.x = 0;
        else
            vPos.x = -50.0f;
        go.transform.localPosition = vPos;
    }
}
#endregion

#region UserCardInfo
// Description:
// This simple struct handles each opponent's bingo card information.
// It saves the player identifier in the remote data, if empty, it means that the bingo card is not being used yet.
// And also saves how much money it has been bet.
public struct UserCardInfo
{
    // User Id in the remote data.
    // If empty, it means that the bingo card is not being used yet. 
    public int UserId;
    public int Bet;

    public void AddBet(int iValue)
    {
        Bet += iValue;
    }

    public void Reset()
    {
        // -1 marks the card as unused. A default struct has UserId 0, so Reset must run before the
        // struct is used.
        UserId = -1;
        Bet = 0;
    }

    #region NL

    public string ToJson()
    {
        Hashtable hash = new Hashtable();
        // The keys userId and bet name the fields of the encoded JSON object.
        hash["userId"] = UserId;
        hash["bet"] = Bet;
        return MiniJSON.JsonEncode(hash);
    }

    #endregion
}
#endregion
