/*
 * Implements a power-up that daubs one random eligible number on the current card with a flying
 * animation. OnClick picks a coordinate with SelectRandomNumber; if it is valid, a clone of
 * m_AnimationObject flies to the number and the use completes, otherwise the power-up deactivates.
 * When a flight ends, OnAnimationComplete finds the matching entry in m_vAnimatingObjects and
 * OnReachDestination marks the number Daubed, fades and destroys the clone and refreshes the bingo
 * button.
 */
using System;
using System.Collections;
using UnityEngine;

public class SingleDaub : PowerUpBase
{
    /// <summary>
    /// Holds AffectedNumber entries for flights in progress, so a number already targeted is not
    /// picked again; Init creates the list, so Init must run before OnClick.
    /// </summary>
    protected ArrayList m_vAnimatingObjects;

    public GameObject m_AnimationObject = null;
    protected Vector3 m_vInitialPosition;

    protected void Awake()
    {
        m_vInitialPosition = transform.position;
        // Flights start from this power-up's world position at z = -1.
        m_vInitialPosition.z = -1.0f;

        if (m_AnimationObject)
            m_AnimationObject.active = false;
    }

    #region Public Methods

    protected override void OnClick()
    {
        base.OnClick();

        Active();

        PlayerCardBase currentCard = GamePlayMenu.GetInstance().playerCardController.m_CurrentCardSet.m_Card;
        Point coord = SelectRandomNumber(currentCard);

        if (BingoGameUtility.IsValidCoord(coord))
        {          
            PlayerCardNumber number = currentCard.GetNumberView(coord);
            AnimateObjectGoingToTarget(number);

            CompleteUse();
        }
        else
        {
            Deactive();
        }
    }

    public override void Init()
    {
        base.Init();

        m_AnimationObject.active = false;
        m_vAnimatingObjects = new ArrayList();
    }

    #endregion

    #region Private Methods

    protected Point SelectRandomNumber(PlayerCardBase playerCardBase)
    {
        const int iMaxRowCol = 5;
        const int MaxSize = 25;
        
        BallData[][] vData = playerCardBase.m_BallGroupData.m_vBallData;
        // Sized for a 5x5 card; eligible coordinates are packed at the front and iCount tells how
        // many are filled.
        Point[] vNormalNumbers = new Point[MaxSize];
        int iCount = 0;

        for (int i = 0; i < iMaxRowCol; ++i)
        {
            for (int k = 0; k < iMaxRowCol; ++k)
            {
                BallData data = vData[i][k];
                PlayerCardNumber number = playerCardBase.GetNumberView(data.m_Coord);

                if (IsNumberDaubable(number))
                {
                    vNormalNumbers[iCount] = data.m_Coord;
                    ++iCount;
                }
            }
        }

        // (-1, -1) is returned when no number qualifies; OnClick passes the result to IsValidCoord
        // before using it.
        Point randomCoord = new Point(-1, -1);
        if (iCount > 0)
        {
            // The integer Random.Range excludes its upper bound, so the index runs from 0 to
            // iCount - 1.
            int iSelectedIndex = UnityEngine.Random.Range(0, iCount);
            randomCoord = vNormalNumbers[iSelectedIndex];
        }

        return randomCoord;
    }

    protected bool IsNumberDaubable(PlayerCardNumber number)
    {
        // Only Normal and Bonus numbers qualify, and only when no flight in progress already
        // targets them.
        switch (number.GetState())
        {
            case BallData.STATES.Normal:
            case BallData.STATES.Bonus:                
                foreach (AffectedNumber an in m_vAnimatingObjects)
                {
                    if (an.number == number)
                        return false;
                }

                break;

            default:
                return false;
        }
        return true;
    }

    protected void AnimateObjectGoingToTarget(PlayerCardNumber number)
    {
        GameObject animationObject = (GameObject)GameObject.Instantiate(m_AnimationObject);
        AddObject(animationObject);

        AffectedNumber affectedNumber = new AffectedNumber(number, animationObject);
        m_vAnimatingObjects.Add(affectedNumber);

        animationObject.transform.parent = number.m_ParentCard.transform;
        animationObject.transform.position = m_vInitialPosition;

        // Each flight lasts a random 1 to 2.5 seconds, so several flights launched together land
        // at different times.
        float duration = UnityEngine.Random.Range(1f, 2.5f);
        Vector3 vDestinationPosition = PlayerCardBase.GetViewPosition(number.m_Coord);
        vDestinationPosition.z = -1f;

        AnimatePosition.Do(animationObject, EZAnimation.ANIM_MODE.To, vDestinationPosition,
            new EZAnimation.Interpolator(EZAnimation.cubicOut), duration, 0f, null, OnAnimationComplete);
    }

    protected void OnAnimationComplete(EZAnimation anim)
    {
        // Landings are ignored while this power-up's object is inactive.
        if (gameObject.active)
        {
            GameObject targetObject = (GameObject)anim.GetSubject();

            foreach (AffectedNumber an in m_vAnimatingObjects)
            {
                if (an.bonusObject == targetObject)
                {
                    OnReachDestination(an);
                    break;
                }
            }
        }
    }
    
    protected void OnReachDestination(AffectedNumber an)
    {
        // A NullReferenceException anywhere in these steps is caught and ignored, leaving the
        // remaining steps undone.
        try
        {
            an.number.m_ParentCard.SetBallState(an.number.m_Coord, BallData.STATES.Daubed);
            FadeSprite.Do(an.bonusObject.GetComponentInChildren<UIButton>().spriteMesh.sprite, EZAnimation.ANIM_MODE.To, new Color(1f, 1f, 1f, 0f), new EZAnimation.Interpolator(EZAnimation.linear), 0.25f, 0f, null, null);

            m_vAnimatingObjects.Remove(an);
            PowerUpBase.gamePlayMenu.UpdateBingoButtonState();
            // The clone is destroyed one second later, after its 0.25-second fade.
            UnityEngine.GameObject.Destroy(an.bonusObject, 1f);
        }
        catch (NullReferenceException)
        {
        }
    }
    
    #endregion
}
