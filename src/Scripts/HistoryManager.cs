/*
 * Keeps undo snapshots of the game state held in GameSetting. SaveHistory copies level, score,
 * lines, combos, the board and the up-next slots into a new item at the front of the list.
 * UndoHistory copies the front item back, spends one undo credit and drops that item, so snapshots
 * are restored newest first. Bomb and undo counts are not part of a snapshot.
 */
using System.Collections.Generic;

public class HistoryManager
{
    public class HistoryItem
    {
        public int curLevel = 1;
        public int curStatus;
        public int[,] curTable = new int[7, 7];
        public int[] curUpNexts = new int[6];
        public int curLines;
        public int curScore;
        public int curCombo = 1;
        public int bestCombo = 1;
    }

    public List<HistoryItem> histories = new List<HistoryItem>();

    private static HistoryManager instance = null;

    /// <summary>
    /// Creates the shared instance on the first call, with an empty history.
    /// </summary>
    public static HistoryManager Instance()
    {
        if (instance == null)
        {
            instance = new HistoryManager();
            instance.InitHistory();
        }
        return instance;
    }
    public void InitHistory()
    {
        histories.Clear();
    }

    public void SaveHistory()
    {
        HistoryItem h = new HistoryItem();

        h.curLevel = GameSetting.curLevel;
        // The status restored by an undo is always MoveFruit, whatever status was current when the
        // snapshot was saved.
        h.curStatus = (int)PlayerManager.GamePlayStatus.MoveFruit;
        h.curLines = GameSetting.curLines;
        h.curScore = GameSetting.curScore;
        h.curCombo = GameSetting.curCombo;
        h.bestCombo = GameSetting.bestCombo;

        for (int col = 0; col < 7; col++)
        {
            for (int row = 0; row < 7; row++)
            {
                // Element-wise copies keep the snapshot independent of later board changes.
                h.curTable[col, row] = GameSetting.curTable[col, row];
            }
        }

        for (int idx = 0; idx < 6; idx++)
        {
            h.curUpNexts[idx] = GameSetting.curUpNexts[idx];
        }
        histories.Insert(0, h);

    }

    public bool UndoHistory()
    {
        if (histories.Count <= 0)
        {
            return false;
        }

        // Returns false and leaves the state untouched when no snapshot is stored or no undo
        // credits remain.
        if (GameSetting.curUndoCount <= 0)
        {
            return false;
        }

        HistoryItem h = histories[0];

        GameSetting.curLevel = h.curLevel;
        GameSetting.curStatus = h.curStatus;

        GameSetting.curLines = h.curLines;
        GameSetting.curScore = h.curScore;
        GameSetting.curCombo = h.curCombo;
        GameSetting.bestCombo = h.bestCombo;

        for (int col = 0; col < 7; col++)
        {
            for (int row = 0; row < 7; row++)
            {
                GameSetting.curTable[col, row] = h.curTable[col, row];
            }
        }

        for (int idx = 0; idx < 6; idx++)
        {
            GameSetting.curUpNexts[idx] = h.curUpNexts[idx];
        }

        GameSetting.curUndoCount--;
        if (GameSetting.curUndoCount <= 0)
        {
            GameSetting.curUndoCount = 0;
        }

        histories.RemoveAt(0);

        return true;
    }
}
