/*
 * Runs the board logic of a 7x7 matching game over the shared arrays in GameSetting and persists
 * them through PlayerPrefs. LoadData, CreateData and SaveCurrentData move the whole state between
 * PlayerPrefs and GameSetting, and SetTableValue writes and saves a single cell. After cells
 * change, LoadEmptyCells rebuilds the empty-cell list that IsFull reads. FindLines collects runs
 * of four or more equal pieces, and CalculateScore turns removed cells into points using
 * lines.Count. FindNears flood-fills the empty cells reachable from a cell so that IsCanGo can
 * reject unreachable targets.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameManager : Singleton<GameManager> {
	public List<GameSetting.ElemType> nextFruits = new List<GameSetting.ElemType> ();
	/// <summary>
	/// Holds the getIndex board index of every empty cell, and is only correct if LoadEmptyCells
	/// has run since the last board change.
	/// </summary>
	public List<int> emptyCells = new List<int>();
	public List<Line> lines = new List<Line>();
	/// <summary>
	/// Flood-fill marks per [col, row]: 1 is a reachable empty cell, 2 is an unreachable empty
	/// cell, and 0 is anything else.
	/// </summary>
	public int [,] checkNear = new int[7,7];

	/// <summary>
	/// Loads the data.
	/// </summary>
	public void LoadData()
	{
		// Missing keys fall back to the defaults shown. Board and up-next keys have no default, so
		// an absent save reads as 0, which is an empty board.
		GameSetting.curLevel = PlayerPrefs.GetInt ("Cur 7x7 Level", 1);
		GameSetting.curScore = PlayerPrefs.GetInt ("Cur 7x7 Score", 0);
		GameSetting.curLines = PlayerPrefs.GetInt ("Cur 7x7 Lines", 0);
		GameSetting.curCombo = PlayerPrefs.GetInt ("Cur 7x7 Combo", 1);
		GameSetting.isPlaying = PlayerPrefs.GetInt ("Cur 7x7 Playing", 0);
		GameSetting.curStatus = PlayerPrefs.GetInt ("Cur 7x7 Status", 0);
		GameSetting.bestCombo = PlayerPrefs.GetInt ("Cur 7x7 Best Combo", 1);
		GameSetting.curBombCount = PlayerPrefs.GetInt ("Cur 7x7 Bomb", 3);
		GameSetting.curUndoCount = PlayerPrefs.GetInt ("Cur 7x7 Undo", 3);

		for (int col = 0; col < 7; col++) {
			for(int row = 0; row < 7; row++){
				GameSetting.curTable[col, row] = PlayerPrefs.GetInt("Cell_" + col.ToString() + "_" + row.ToString());
			}
		}

		for (int idx = 0; idx < 6; idx++) {
			GameSetting.curUpNexts [idx] = PlayerPrefs.GetInt ("Cell_UpNext_" + idx.ToString ());
		}
	}

	/// <summary>
	/// Creates the data.
	/// </summary>
	public void CreateData()
	{
		// Starts a fresh game: it resets every value, marks a game as playing, and writes
		// everything to PlayerPrefs before a single Save.
		GameSetting.curLevel = 1;
		PlayerPrefs.SetInt ("Cur 7x7 Level", GameSetting.curLevel);

		GameSetting.curScore = 0;
		PlayerPrefs.SetInt ("Cur 7x7 Score", GameSetting.curScore);
		
		GameSetting.curLines = 0;
		PlayerPrefs.SetInt ("Cur 7x7 Lines", GameSetting.curLines);
		
		GameSetting.curCombo = 1;
		PlayerPrefs.SetInt ("Cur 7x7 Combo", GameSetting.curCombo);
		
		GameSetting.isPlaying = 1;
		PlayerPrefs.SetInt ("Cur 7x7 Playing", GameSetting.isPlaying);
		
		GameSetting.curStatus = 0;
		PlayerPrefs.SetInt ("Cur 7x7 Status", GameSetting.curStatus);
		
		GameSetting.bestCombo = 1;
		PlayerPrefs.SetInt ("Cur 7x7 Best Combo", GameSetting.bestCombo);

		GameSetting.curBombCount = 3;
		PlayerPrefs.SetInt ("Cur 7x7 Bomb", GameSetting.curBombCount);

		GameSetting.curUndoCount = 3;
		PlayerPrefs.SetInt ("Cur 7x7 Undo", GameSetting.curUndoCount);

		GameSetting.EmptyTable ();
		for (int col = 0; col < 7; col++) {
			for(int row = 0; row < 7; row++){
				PlayerPrefs.SetInt("Cell_" + col.ToString() + "_" + row.ToString(), GameSetting.curTable[col, row]);
			}
		}

		GameSetting.EmptyUpNexts ();
		for (int idx = 0; idx < 6; idx++) {
			PlayerPrefs.SetInt ("Cell_UpNext_" + idx.ToString (), GameSetting.curUpNexts [idx]);
		}

		PlayerPrefs.Save ();
	}

	public void SaveCurrentData()
	{
		PlayerPrefs.SetInt ("Cur 7x7 Level", GameSetting.curLevel);
		PlayerPrefs.SetInt ("Cur 7x7 Score", GameSetting.curScore);
		PlayerPrefs.SetInt ("Cur 7x7 Lines", GameSetting.curLines);
		PlayerPrefs.SetInt ("Cur 7x7 Combo", GameSetting.curCombo);
		PlayerPrefs.SetInt ("Cur 7x7 Playing", GameSetting.isPlaying);
		PlayerPrefs.SetInt ("Cur 7x7 Status", GameSetting.curStatus);
		PlayerPrefs.SetInt ("Cur 7x7 Best Combo", GameSetting.bestCombo);
		PlayerPrefs.SetInt ("Cur 7x7 Bomb", GameSetting.curBombCount);
		PlayerPrefs.SetInt ("Cur 7x7 Undo", GameSetting.curUndoCount);

		for (int col = 0; col < 7; col++) {
			for(int row = 0; row < 7; row++){
				PlayerPrefs.SetInt("Cell_" + col.ToString() + "_" + row.ToString(), GameSetting.curTable[col, row]);
			}
		}		
		for (int idx = 0; idx < 6; idx++) {
			PlayerPrefs.SetInt ("Cell_UpNext_" + idx.ToString (), GameSetting.curUpNexts [idx]);
		}
		PlayerPrefs.Save ();
	}

	public void SetTableValue(int col, int row, int value){
		// The cell is written and saved at once, so each call costs a full PlayerPrefs.Save.
		GameSetting.curTable[col, row] = value; 
		PlayerPrefs.SetInt("Cell_" + col.ToString() + "_" + row.ToString(), GameSetting.curTable[col, row]);
		PlayerPrefs.Save ();
	}

	public bool HavePlayingGame(){
		// Reads the stored flag rather than the in-memory one, and overwrites
		// GameSetting.isPlaying with it.
		GameSetting.isPlaying = PlayerPrefs.GetInt ("Cur 7x7 Playing", 0);
		if (GameSetting.isPlaying == 1) {	//there is playing game
			return true;
		} else {
			return false;
		}
	}

	public void GenerateUpNext(){
		// Fills the first GetNextUpCount slots and leaves the rest at 0; for example, level 2
		// fills slots 0 to 3.
		int nextCount = GameSetting.GetNextUpCount (GameSetting.curLevel);
		GameSetting.EmptyUpNexts ();
		for (int nIndex = 0; nIndex < nextCount; nIndex++) {
			int randId = Random.Range(0, 100);
			// randId is 0..99 and 100 is a multiple of 5, so each piece type 1..5 comes up equally
			// often.
			GameSetting.curUpNexts[nIndex] = randId % 5 + 1;
		}
	}

	public void LoadEmptyCells()
	{
		emptyCells.Clear ();
		for(int col = 0; col < 7; col++){
			for(int row = 0; row < 7; row++){
				if(GameSetting.curTable[col, row] == 0){
					emptyCells.Add(getIndex(col, row));
				}
			}
		}
	}

	public void AssignCell(int col, int row, GameSetting.ElemType type)
	{
		// Persists the cell, then rebuilds emptyCells so that IsFull reflects the change.
		this.SetTableValue (col, row, (int)type);
		LoadEmptyCells ();
	}

	public void UnAssignCell(int col, int row)
	{
		this.SetTableValue (col, row, 0);
		LoadEmptyCells ();
	}
		
	public bool IsFull(){
		if (emptyCells.Count == 0) {
			return true;
		} else {
			return false;
		}
	}

	/// <summary>
	/// Replaces lines with every run found in rows, columns and both diagonals. A cell that lies in
	/// two crossing runs appears in both Line entries.
	/// </summary>
	public void FindLines()
	{
		lines.Clear ();

		this.MatchRow ();
		this.MatchCol ();
		this.MatchDiagonal1 ();
		this.MatchDiagonal2 ();
	}

	/// <summary>
	/// Scans each row left to right. saveValue is the piece of the current run, which starts at
	/// column saveLine, and count is the run length minus one, so count &gt;= 3 means four or more
	/// equal pieces. Empty cells never start a run. For row values 0,2,2,2,2,1,0 the run starts at
	/// column 1 and count reaches 3 at column 4; the 1 at column 5 then records columns 1 to 4.
	/// </summary>
	public void MatchRow()
	{
		int i, j;
		int count = 0;
		int saveValue = 0;
		int saveLine = 0;
		int endX = 0;

		for (i = 0; i < 7; i ++) {
			count = 0;
			saveValue = GameSetting.curTable [0, i];
			saveLine = 0;
			endX = 0;

			for(j = 1; j < 7; j++){
				if(saveValue == 0){
					saveValue = GameSetting.curTable[j, i];
					count = 0;
					saveLine = j;
					endX = j;
				} else if (saveValue == GameSetting.curTable[j, i]){
					count++;
					endX++;
				} else if(saveValue != GameSetting.curTable[j, i]){
					if(saveLine != endX && count >= 3){
						Line line = new Line();
						for(int k = 0; k <=count; k++){
							line.cells.Add(getIndex(saveLine + k, i));
						}
						lines.Add(line);
					}
					saveValue = GameSetting.curTable[j, i];
					count = 0;
					saveLine = j;
					endX = j;
				}
			}
			// A run that reaches the last column has no differing cell after it, so it is checked
			// again here.
			if(saveLine != endX && count >= 3){
				Line line = new Line();
				for(int k = 0; k <=count; k++){
					line.cells.Add(getIndex(saveLine + k, i));
				}
				lines.Add(line);
			}
			count = 0;
			saveLine = 0;
			endX = 0;
		}
	}

	/// <summary>
	/// Same scan as MatchRow, walking each column from row 0 upward.
	/// </summary>
	public void MatchCol(){
		int i, j;
		int count = 0;
		int saveValue = 0;
		int saveLine = 0;
		int endX = 0;

		for (j = 0; j < 7; j ++) {
			count = 0;
			saveValue = GameSetting.curTable [j, 0];
			saveLine = 0;
			endX = 0;
			
			for(i = 1; i < 7; i++){
				if(saveValue == 0){
					saveValue = GameSetting.curTable[j, i];
					count = 0;
					saveLine = i;
					endX = i;
				} else if (saveValue == GameSetting.curTable[j, i]){
					count++;
					endX++;
				} else if(saveValue != GameSetting.curTable[j, i]){
					if(saveLine != endX && count >= 3){
						Line line = new Line();
						for(int k = 0; k <=count; k++){
							line.cells.Add(getIndex(j, saveLine + k));
						}
						lines.Add(line);
					}
					saveValue = GameSetting.curTable[j, i];
					count = 0;
					saveLine = i;
					endX = i;
				}
			}
			if(saveLine != endX && count >= 3){
				Line line = new Line();
				for(int k = 0; k <=count; k++){
					line.cells.Add(getIndex(j, saveLine + k));
				}
				lines.Add(line);
			}
			count = 0;
			saveLine = 0;
			endX = 0;
		}
	}

	/// <summary>
	/// Walks each diagonal on which col + row is constant. Each walk starts from a cell on row 0 or
	/// column 6 and steps col - 1, row + 1 until it leaves the board; the 13 starts cover every
	/// such diagonal.
	/// </summary>
	public void MatchDiagonal1(){
		int[] startX = new int[] {0, 1, 2, 3, 4, 5, 6, 6, 6, 6, 6, 6, 6};
		int[] startY = new int[] {0, 0, 0, 0, 0, 0, 0, 1, 2, 3, 4, 5, 6};
		int cy, cx;
		int count = 0;
		int saveValue;
		int endDiagonal;

		int cellValue;

		for (int i = 0; i < 13; i++) {
			saveValue = GameSetting.curTable[startX[i], startY[i]];
			cx = startX[i];
			cy = startY[i];
			endDiagonal = cx;
			count = 0;

			while (true) {
				cx--;
				cy++;
				if(cx < 0 || cy > 6 || cx > 6 || cy < 0){
					break;
				}

				cellValue = GameSetting.curTable[cx, cy];
				if(saveValue == 0){
					saveValue = GameSetting.curTable[cx, cy];
					endDiagonal = cx;
					count = 0;
				} else if (cellValue == saveValue) {
					count++;
				} else if(cellValue != saveValue) {
					if(count >= 3){
						Line line = new Line();
						int X = endDiagonal;
						// endDiagonal is the run's first column; since col + row is constant, its
						// row is startX + startY - endDiagonal. For example, start (6,0) with a
						// run from column 4 gives row 2, so the cells are (4,2), (3,3) and so on.
						int Y = startX[i] - endDiagonal + startY[i];
						for(int k = 0; k <= count; k ++){
							line.cells.Add(getIndex(X - k, Y + k));
						}
						lines.Add(line);
					}
					saveValue = GameSetting.curTable[cx, cy];
					endDiagonal = cx;
					count = 0;
				}
			}
			if(count >= 3){
				Line line = new Line();
				int X = endDiagonal;
				int Y = startX[i] - endDiagonal + startY[i];
				for(int k = 0; k <= count; k ++){
					line.cells.Add(getIndex(X - k, Y + k));
				}
				lines.Add(line);
			}
		}
	}

	/// <summary>
	/// Mirrors MatchDiagonal1 on diagonals where col - row is constant, starting from row 0 or
	/// column 0 and stepping col + 1, row + 1.
	/// </summary>
	public void MatchDiagonal2() {
		int[] startX = new int[] {6, 5, 4, 3, 2, 1, 0, 0, 0, 0, 0, 0, 0};
		int[] startY = new int[] {0, 0, 0, 0, 0, 0, 0, 1, 2, 3, 4, 5, 6};
		int cy, cx;
		int count = 0;
		int saveValue;
		int endDiagonal;
		
		int cellValue;

		for (int i = 0; i < 13; i++) {
			saveValue = GameSetting.curTable[startX[i], startY[i]];
			cx = startX[i];
			cy = startY[i];
			endDiagonal = cx;
			count = 0;
			
			while (true) {
				cx++;
				cy++;
				if(cx < 0 || cy > 6 || cx > 6 || cy < 0){
					break;
				}
				
				cellValue = GameSetting.curTable[cx, cy];
				if(saveValue == 0){
					saveValue = GameSetting.curTable[cx, cy];
					endDiagonal = cx;
					count = 0;
				} else if (cellValue == saveValue) {
					count++;
				} else if(cellValue != saveValue) {
					if(count >= 3){
						Line line = new Line();
						int X = endDiagonal;
						// With col - row constant, the run's first row is endDiagonal - startX +
						// startY. For example, start (2,0) with a run from column 3 gives row 1.
						int Y = endDiagonal - startX[i] + startY[i];
						for(int k = 0; k <= count; k ++){
							line.cells.Add(getIndex(X + k, Y + k));
						}
						lines.Add(line);
					}
					saveValue = GameSetting.curTable[cx, cy];
					endDiagonal = cx;
					count = 0;
				}
			}
			
			if(count >= 3){
				Line line = new Line();
				int X = endDiagonal;
				int Y = endDiagonal - startX[i] + startY[i];
				for(int k = 0; k <= count; k ++){
					line.cells.Add(getIndex(X + k, Y + k));
				}
				lines.Add(line);
			}
		}
	}

	public int getIndex(int col, int row)
	{
		// Row-major index in 0..48: (3,2) gives 17, and idx % 7 and idx / 7 recover col and row.
		return col + row * 7;
	}
	
	/// <summary>
	/// Points are level × 5 per removed cell × current combo; for example, level 2, 5 cells and
	/// combo 3 give 150, and the combo then becomes 4. A move that removes nothing resets the combo
	/// to 1. lines.Count is added to curLines, so FindLines must have run for this removal first.
	/// </summary>
	public int CalculateScore(int removeCellCount)
	{
		int score = 0;
		if (removeCellCount <= 0) {
			GameSetting.curCombo = 1;
		} else{
			score = GameSetting.curLevel * (removeCellCount * 5) * GameSetting.curCombo;
			GameSetting.curCombo += 1;
			GameSetting.curLines += lines.Count;
		}

		if (GameSetting.bestCombo < GameSetting.curCombo) {
			GameSetting.bestCombo = GameSetting.curCombo;
		}
		GameSetting.curScore += score;

		return score;
	}

	public void ResetCheckNear()
	{
		for (int col = 0; col < 7; col++) {
			for(int row = 0; row < 7; row++){
				checkNear[col, row] = 0;
			}
		}
	}

	/// <summary>
	/// Breadth-first flood fill over empty cells through the four orthogonal neighbours.
	/// extendNewPos serves as the queue, and checkNear stops a cell from being added twice.
	/// Afterwards every empty cell that was not reached is marked 2. The start cell is marked only
	/// if it is empty and gets reached back through a neighbour.
	/// </summary>
	public void FindNears(int col, int row)
	{
		this.ResetCheckNear ();
		List<int> extendNewPos = new List<int> ();
		this.ExtendPoint (extendNewPos, col, row);

		Debug.Log ("selected col = " + col.ToString () + ", row = " + row.ToString ());

		while (extendNewPos.Count > 0) {
			int idx = extendNewPos [0];
			extendNewPos.RemoveAt (0);
			int toCol = idx % 7;
			int toRow = idx / 7;
			
			this.ExtendPoint (extendNewPos, toCol, toRow);
		}
		
		for (int col2 = 0; col2 < 7; col2++) {
			for(int row2 = 0; row2 < 7; row2++){
				if(GameSetting.curTable[col2, row2] == 0 && checkNear[col2, row2] != 1){
					checkNear[col2, row2] = 2;
				}
			}
		}
	}

	public List<int> ExtendPoint(List<int> extPoint, int col, int row)
	{
		if (col + 1 < 7) {
			if(GameSetting.curTable[col + 1, row] == 0 && checkNear[col + 1, row] != 1){
				extPoint.Add(this.getIndex(col + 1, row));
				checkNear[col + 1, row] = 1;
			}
		}

		if (col - 1 >= 0) {
			if(GameSetting.curTable[col - 1, row] == 0 && checkNear[col - 1, row] != 1){
				extPoint.Add(this.getIndex(col - 1, row));
				checkNear[col - 1, row] = 1;
			}
		}
		
		if (row + 1 < 7) {
			if(GameSetting.curTable[col, row + 1] == 0 && checkNear[col, row + 1] != 1){
				extPoint.Add(this.getIndex(col, row + 1));
				checkNear[col, row + 1] = 1;
			}
		}
		
		if (row - 1 >= 0) {
			if(GameSetting.curTable[col, row - 1] == 0 && checkNear[col, row - 1] != 1){
				extPoint.Add(this.getIndex(col, row - 1));
				checkNear[col, row - 1] = 1;
			}
		}

		return extPoint;
	}


	/// <summary>
	/// Relies on the marks from the last FindNears. It returns false off the board or for an
	/// unreachable empty cell, and true for anything else, occupied cells included.
	/// </summary>
	public bool IsCanGo(int col, int row)
	{
		if (col < 0 || row < 0 || col >= 7 || row >= 7) {
			return false;
		}

		if (checkNear [col, row] == 2) {
			return false;
		}

		if (checkNear [col, row] == 1) {
			return true;
		}

		return true;
	}

	/// <summary>
	/// Changes only the in-memory board, and only when the target is empty. Unlike AssignCell, it
	/// neither saves to PlayerPrefs nor rebuilds emptyCells.
	/// </summary>
	public bool MoveCell(int col, int row, int newcol, int newrow, GameSetting.ElemType type)
	{
		if (GameSetting.curTable [newcol, newrow] == 0) {
			GameSetting.curTable [newcol, newrow] = (int)type;
			GameSetting.curTable [col, row] = 0;
			return true;
		}
		return false;
	}

	public void AddBomb(int count){
		// Every change to the bomb count saves the whole state at once.
		GameSetting.curBombCount += count;
		SaveCurrentData ();
	}

	public void UseBomb(){
		GameSetting.curBombCount--;
		if (GameSetting.curBombCount == 0) {
			GameSetting.curBombCount = 0;
		}
		SaveCurrentData ();
	}

	public bool CanUseBomb(){
		return GameSetting.curBombCount > 0;
	}

	public void ShowLeaderboard()
	{
		StartCoroutine (ShowScoreWin ());
	}

	IEnumerator ShowScoreWin()
	{
		Singleton<GameManager>.Instance.LoadData ();
		yield return new WaitForSeconds(1f);
		yield return null;
	}

	public class Line{
		public List<int> cells = new List<int>();
	}
}
