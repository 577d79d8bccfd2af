/*
 * Runs the 7x7 fruit game as a state machine on playStatus, with the GameCells in cells as the
 * drawn copy of GameSetting.curTable. Start makes the six up-next MiniCells, loads the saved game
 * or creates one, and LoadTable builds a GameCell for each filled entry. Update then goes from
 * StartGame to AddFruits, and after a move (MatchLines) it either removes lines or lets new fruits
 * in. After loading, each change to cells comes with the matching GameManager call. ChangeStatus
 * saves on every transition.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlayerManager : Singleton<PlayerManager> {
	public enum GamePlayStatus{
		StartGame = 0,
		AddFruits = 1,
		MoveFruit = 2,
		MatchLines = 3,
		GameOver = 4,
	}

	/// <summary>
	/// LoadTable overwrites this with the saved GameSetting.curStatus, so a resumed game starts in
	/// its saved step, not in StartGame.
	/// </summary>
	public GamePlayStatus playStatus = GamePlayStatus.StartGame;
	public GameCell selectedCell;
	public Transform cellTable;
	public Transform upNextTable;
	public MiniCell[] miniCells = new MiniCell[6];
	public List<GameObject> checkMarks = new List<GameObject> ();

	GameManager gameManager;
	/// <summary>
	/// Indexed [col, row]. The board index that GameManager and paths use is col + row * 7, so
	/// index 15 is col 1, row 2 (15 % 7, 15 / 7).
	/// </summary>
	GameCell[,] cells = new GameCell[7, 7];
	AudioSource audioSource;
	/// <summary>
	/// True while WalkCell steps a moved fruit. Update holds MatchLines until it clears, so lines
	/// are looked for only once the fruit is drawn where it landed.
	/// </summary>
	bool isCellWalking = false;

	// Use this for initialization
	void Start () {
		gameManager = GameManager.Instance;
		audioSource = gameObject.AddComponent<AudioSource> ();
		for (int idx = 0; idx < 6; idx++) {
			GameObject obj = new GameObject ("MiniCell");
			obj.transform.parent = upNextTable;
			miniCells [idx] = obj.AddComponent<MiniCell> ();
			miniCells [idx].itemRenderer = obj.AddComponent<SpriteRenderer> ();
			miniCells [idx].col = idx;
		}

		if (gameManager.HavePlayingGame ()) {
			gameManager.LoadData ();
		} else {
			gameManager.CreateData ();
		}
		LoadTable ();
		PlayBackground ();
	}

	// Update is called once per frame
	void Update () {
		if (playStatus == GamePlayStatus.StartGame) {
			gameManager.GenerateUpNext ();
			ChangeStatus (GamePlayStatus.AddFruits);
		} else if (playStatus == GamePlayStatus.AddFruits) {
			AddFruits ();
		} else if (playStatus == GamePlayStatus.MatchLines && !isCellWalking) {
			// Removed lines give the player another move with no new fruits. A move that makes no
			// line is scored with zero cells, and then fruits come in.
			if (RemoveLines () > 0) {
				ChangeStatus (GamePlayStatus.MoveFruit);
			} else {
				gameManager.CalculateScore (0);
				ChangeStatus (GamePlayStatus.AddFruits);
			}
		}
	}

	// Makes the GameCells of GameSetting.curTable and shows its up-nexts.
	void LoadTable () {
		// Marks and the selection are dropped first, so nothing keeps pointing at the cells
		// destroyed below.
		UnShowCheckMark ();
		selectedCell = null;
		for (int col = 0; col < 7; col++) {
			for (int row = 0; row < 7; row++) {
				if (cells [col, row] != null) {
					Destroy (cells [col, row].gameObject);
				}
				cells [col, row] = null;
				// Zero is an empty cell; any other value is cast to an ElemType.
				if (GameSetting.curTable [col, row] != 0) {
					CreateCell (col, row, (GameSetting.ElemType)GameSetting.curTable [col, row]);
				}
			}
		}
		ShowUpNexts ();
		playStatus = (GamePlayStatus)GameSetting.curStatus;
	}

	void CreateCell (int col, int row, GameSetting.ElemType type) {
		GameObject obj = new GameObject ("GameCell");
		obj.transform.parent = cellTable;
		GameCell cell = obj.AddComponent<GameCell> ();
		cell.itemRenderer = obj.AddComponent<SpriteRenderer> ();
		cell.cellType = type;
		cell.col = col;
		cell.row = row;
		// This fills only the drawn copy. AddFruits pairs it with AssignCell, but LoadTable needs
		// none because the table already holds the fruit.
		cells [col, row] = cell;
	}

	void ShowUpNexts () {
		for (int idx = 0; idx < 6; idx++) {
			miniCells [idx].cellType = (GameSetting.ElemType)GameSetting.curUpNexts [idx];
			miniCells [idx].UpdateCell ();
		}
	}

	// Puts each up-next fruit on a random empty cell, then draws the next ones.
	void AddFruits () {
		gameManager.LoadEmptyCells ();
		// Stops at the first up-next slot that is zero, or once the table is full.
		for (int idx = 0; idx < 6 && GameSetting.curUpNexts [idx] != 0 && !gameManager.IsFull (); idx++) {
			int cellIdx = gameManager.emptyCells [Random.Range (0, gameManager.emptyCells.Count)];
			CreateCell (cellIdx % 7, cellIdx / 7, (GameSetting.ElemType)GameSetting.curUpNexts [idx]);
			gameManager.AssignCell (cellIdx % 7, cellIdx / 7, (GameSetting.ElemType)GameSetting.curUpNexts [idx]);
		}
		// Lines that the new fruits complete are removed and scored before fullness is checked, so
		// such a placement can still leave room.
		RemoveLines ();
		gameManager.GenerateUpNext ();
		ShowUpNexts ();
		if (gameManager.IsFull ()) {
			GameSetting.isPlaying = 0;
			ChangeStatus (GamePlayStatus.GameOver);
			gameManager.ShowLeaderboard ();
		} else {
			ChangeStatus (GamePlayStatus.MoveFruit);
		}
	}

	// Removes each cell of the lines once and scores them; returns how many cells went.
	int RemoveLines () {
		gameManager.FindLines ();
		List<int> removed = new List<int> ();
		// A cell on two crossing lines is removed and counted only once. A row of four and a
		// column of four that share a cell give 7 cells.
		foreach (GameManager.Line line in gameManager.lines) {
			foreach (int idx in line.cells) {
				if (!removed.Contains (idx)) {
					removed.Add (idx);
					cells [idx % 7, idx / 7].RemoveCell ();
					cells [idx % 7, idx / 7] = null;
					gameManager.UnAssignCell (idx % 7, idx / 7);
				}
			}
		}
		if (removed.Count > 0) {
			gameManager.CalculateScore (removed.Count);
			// Reaching the level's goal resets the line count even at MAX_LEVEL, where only the
			// level and the music stay as they are.
			if (GameSetting.curLines >= GameSetting.GetGoalLines (GameSetting.curLevel)) {
				GameSetting.curLines = 0;
				if (GameSetting.curLevel < GameSetting.MAX_LEVEL) {
					GameSetting.curLevel++;
					PlayBackground ();
				}
			}
		}
		return removed.Count;
	}

	/// <summary>
	/// Saving on every transition is what lets a rebuilt scene resume in the same step.
	/// </summary>
	public void ChangeStatus (GamePlayStatus status) {
		playStatus = status;
		GameSetting.curStatus = (int)status;
		gameManager.SaveCurrentData ();
	}

	public GameCell SelectCell (int col, int row) {
		if (col < 0 || row < 0 || col >= 7 || row >= 7) {
			return null;
		}
		return cells [col, row];
	}

	// Marks the empty cells that the selected fruit can reach (checkNear 1).
	public void ShowCheckMark (int[,] checkNear) {
		UnShowCheckMark ();
		for (int col = 0; col < 7; col++) {
			for (int row = 0; row < 7; row++) {
				if (checkNear [col, row] == 1) {
					GameObject mark = new GameObject ("CheckMark");
					mark.transform.parent = cellTable;
					mark.transform.localPosition = new Vector3 (col, row, 0f);
					mark.AddComponent<SpriteRenderer> ().sprite = Resources.Load ("Images/checkmark", typeof(Sprite)) as Sprite;
					checkMarks.Add (mark);
				}
			}
		}
	}

	public void UnShowCheckMark () {
		foreach (GameObject mark in checkMarks) {
			Destroy (mark);
		}
		checkMarks.Clear ();
	}

	public void DrawMovableCell (GameCell cell, int col, int row) {
		cell.transform.localPosition = new Vector3 (col, row, 0f);
	}

	// Moves the cell along the shortest free path; false where there is none.
	public bool MoveCell (GameCell cell, int col, int row) {
		// A null path leaves everything unchanged. Otherwise the data and cells move at once and
		// only the drawing walks, so col and row already name the destination.
		int[] path = PathManager.FindPathArray (cell.col, cell.row, col, row);
		if (path == null) {
			return false;
		}
		gameManager.MoveCell (cell.col, cell.row, col, row, cell.cellType);
		cells [cell.col, cell.row] = null;
		cells [col, row] = cell;
		cell.col = col;
		cell.row = row;
		StartCoroutine (WalkCell (cell, path));
		return true;
	}

	/// <summary>
	/// Moves one path step per frame. The last entry is the destination, so the fruit ends drawn
	/// there.
	/// </summary>
	IEnumerator WalkCell (GameCell cell, int[] path) {
		isCellWalking = true;
		foreach (int idx in path) {
			cell.transform.localPosition = new Vector3 (idx % 7, idx / 7, 0f);
			yield return null;
		}
		isCellWalking = false;
	}

	void PlayBackground () {
		audioSource.clip = Resources.Load ("Sounds/Background" + GameSetting.GetBackgroundSounds (GameSetting.curLevel)) as AudioClip;
		audioSource.Play ();
	}

	public void PlayEffect (int index) {
		audioSource.PlayOneShot (Resources.Load ("Sounds/Effect" + index) as AudioClip);
	}

	public BombObject CreateBombObject (Vector3 pos, Vector3 scale) {
		if (!gameManager.CanUseBomb ()) {
			return null;
		}
		return BombObject.CreateBombObject (pos, scale);
	}

	// A bomb dropped off the table goes away unused.
	public void ResetBombObject (BombObject bomb) {
		Destroy (bomb.gameObject);
	}

	public void RemoveElement (int col, int row) {
		cells [col, row] = null;
		gameManager.UnAssignCell (col, row);
	}

	public void ExplodeBombObject (BombObject bomb) {
		gameManager.UseBomb ();
		bomb.FireBomb ();
	}

	// The undo button's handler.
	public void OnUndoButton () {
		// On false nothing was restored. Otherwise the table, up-nexts and status are rebuilt from
		// the restored GameSetting and then saved.
		if (HistoryManager.Instance ().UndoHistory ()) {
			LoadTable ();
			gameManager.SaveCurrentData ();
		}
	}

	// The new game button's handler.
	public void OnNewGameButton () {
		// History is reset after the new data so that undo cannot return to the old game. The
		// music restarts for the new level.
		gameManager.CreateData ();
		HistoryManager.Instance ().InitHistory ();
		LoadTable ();
		PlayBackground ();
	}
}
