/*
 * Demonstrates each winning line on a grid of toggle buttons, lighting one line at a time. Start
 * clones the sample button into a CARD_DIMENSION square and destroys the sample. StartTutorial
 * clears the grid and begins a loop in which NextSequence unmarks the previous line, marks the
 * next entry of BingoChecker.m_vBingoPossibilities and schedules itself again after m_fInterval.
 */
using System;
using UnityEngine;

public class SequenceTutorial : MonoBehaviour
{
    const float m_fInterval = 1f;
    public Transform SlotParent;
    public UIStateToggleBtn SlotSample;
    public UIStateToggleBtn[][] m_vSlot;

    private int m_iCurrentSequence = 0;

    protected void Start()
    {
        Vector2 vDistance = new Vector2(0.225f, 0.225f);
        m_vSlot = new UIStateToggleBtn[Defs.CARD_DIMENSION][];
        for (int r = 0; r < Defs.CARD_DIMENSION; ++r)
        {
            m_vSlot[r] = new UIStateToggleBtn[Defs.CARD_DIMENSION];
            for (int c = 0; c < Defs.CARD_DIMENSION; ++c)
            {
                UIStateToggleBtn slot = (UIStateToggleBtn)GameObject.Instantiate(SlotSample);
                slot.transform.parent = SlotParent;
                // Positions are centred on index 2: with 0.225 spacing, column 0 sits at x = -0.45
                // and column 4 at 0.45, and rows go downward as r grows.
                Vector3 position = new Vector3((c - 2) * vDistance.x, (r - 2) * -vDistance.y);

                slot.transform.localPosition = position;

                m_vSlot[r][c] = slot;
                slot.SetToggleState(0);
            }
        }

        UnityEngine.Object.Destroy(SlotSample.gameObject);
    }

    public void StartTutorial()
    {
        StopTutorial();
        ClearSequence();       
        NextSequence();
    }

    public void StopTutorial()
    {
        CancelInvoke("NextSequence");
    }

    private void ClearSequence()
    {
        m_iCurrentSequence = -1;

        for (int r = 0; r < Defs.CARD_DIMENSION; ++r)
        {
            for (int c = 0; c < Defs.CARD_DIMENSION; ++c)
            {
                m_vSlot[r][c].SetToggleState(0);
            }
        }
    }

    private void NextSequence()
    {
        if (m_iCurrentSequence >= 0)
        {
            SetSequenceMarked(m_iCurrentSequence, false);
        }

        // Wraps to the first line after the last, so the demonstration repeats until StopTutorial
        // cancels the pending call.
        m_iCurrentSequence = (m_iCurrentSequence + 1) % BingoChecker.m_vBingoPossibilities.Length;

        SetSequenceMarked(m_iCurrentSequence, true);

        Invoke("NextSequence", m_fInterval);
    }

    private void SetSequenceMarked(int iSequence, bool bMarked)
    {
        Point[] vCoords = BingoChecker.m_vBingoPossibilities[iSequence].m_vCoords;

        int iNewState = bMarked ? 1 : 0;

        foreach (Point point in vCoords)
        {
            m_vSlot[point.row][point.col].SetState(iNewState);
        }
    }
}
