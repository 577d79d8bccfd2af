/*
 * Tests the game through a real scene, reading the board back from GameScene.Show, and also checks
 * GameManager, PathManager and HistoryManager directly. Parallel runs are off because every test
 * shares static state: the Host scene, GameSetting and PlayerPrefs. The constructor resets that
 * state, and Resume saves a game and then rebuilds the scene on it. Touch and Press turn a cell or
 * a button into the screen pixel that the camera maps back onto it.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

public class GameTests {
	// Rows from row 6 down to row 0, letters as GameScene.Show prints them: S at (0,0), a wall of A and D at col 1, (6,6) walled in.
	static readonly string[] Walled = {
		".....A.",
		".D....D",
		".A.....",
		".D.....",
		".A.....",
		".D.....",
		"SA.....",
	};

	public GameTests () {
		Host.Clear ();
		// Each test gets a new, empty prefs file, so no saved game carries over from an earlier
		// test.
		Host.PrefsFile = Path.GetTempFileName ();
		HistoryManager.Instance ().InitHistory ();
	}

	static void SetTable (string[] rows) {
		for (int row = 0; row < 7; row++) {
			for (int col = 0; col < 7; col++) {
				// Rows are listed top first, hence rows[6 - row]. A letter's index in ".SADGB" is
				// the ElemType value that Show prints it for, and '.' gives 0, an empty cell.
				GameSetting.curTable [col, row] = ".SADGB".IndexOf (rows [6 - row] [col]);
			}
		}
	}

	// A saved game with that table and three gourds up next, then the scene started on it.
	static void Resume (PlayerManager.GamePlayStatus status, string[] rows, int lines = 0) {
		GameManager.Instance.CreateData ();
		SetTable (rows);
		GameSetting.curUpNexts [0] = GameSetting.curUpNexts [1] = GameSetting.curUpNexts [2] = (int)GameSetting.ElemType.gourd;
		GameSetting.curStatus = (int)status;
		GameSetting.curLines = lines;
		GameManager.Instance.SaveCurrentData ();
		// Clearing destroys the old PlayerManager, so Singleton's cached instance compares equal
		// to null and the rebuilt scene's one is found.
		Host.Clear ();
		GameScene.Build ();
	}

	static string[] Shown () {
		return GameScene.Show ().Split ('\n').Skip (1).Take (7).Select (line => line.Substring (2)).ToArray ();
	}

	static char At (int col, int row) {
		return Shown () [6 - row] [col];
	}

	static int Fruits () {
		return Shown ().Sum (line => line.Count (char.IsLetter));
	}

	static void Touch (string phase, int col, int row) {
		// The camera maps 0.01 world units a pixel from the screen centre (360, 640). So col 2,
		// row 0 is pixel (260, 190), world (-1, -4.5), where that cell is drawn.
		GameScene.Touch (phase, 60 + 100 * col, 190 + 100 * row);
	}

	static void Tap (int col, int row) {
		Touch ("down", col, row);
		Touch ("up", col, row);
	}

	// The bomb button is at (110, 60), undo at (360, 60), new game at (610, 60).
	static void Press (float x) {
		GameScene.Touch ("down", x, 60);
		GameScene.Touch ("up", x, 60);
	}

	[Theory]
	[InlineData (0, 0, 1, 0, 4)]
	[InlineData (3, 6, 1, 0, 4)]
	[InlineData (2, 1, 0, 1, 5)]
	[InlineData (0, 0, 1, 1, 4)]
	[InlineData (3, 3, 1, 1, 4)]
	[InlineData (6, 2, -1, 1, 4)]
	[InlineData (3, 0, -1, 1, 4)]
	[InlineData (1, 3, 1, 0, 3)]
	[InlineData (4, 2, 0, 1, 3)]
	public void FindLinesFindsFourOrMoreAlikeInEachDirection (int col, int row, int dCol, int dRow, int length) {
		GameSetting.EmptyTable ();
		// For (6, 2, -1, 1, 4) the cells are 20, 26, 32 and 38, an anti-diagonal. A length of 3
		// must give no line.
		int[] cells = Enumerable.Range (0, length).Select (k => col + k * dCol + (row + k * dRow) * 7).ToArray ();
		foreach (int idx in cells) {
			GameSetting.curTable [idx % 7, idx / 7] = (int)GameSetting.ElemType.apple;
		}
		GameManager.Instance.FindLines ();
		Assert.Equal (length >= 4 ? cells.OrderBy (idx => idx) : new int[0], GameManager.Instance.lines.SelectMany (line => line.cells).OrderBy (idx => idx));
	}

	[Fact]
	public void FindPathArrayGivesTheShortestFreePathOrNullWhenWalledIn () {
		SetTable (Walled);
		// The wall at col 1 is open only at row 6, so the path goes up col 0, across, and down col
		// 2: 6 + 2 + 6 = 14 steps, without the start. (6, 6) is shut in by (5, 6) and (6, 5).
		int[] path = PathManager.FindPathArray (0, 0, 2, 0);
		Assert.Equal (14, path.Length);
		Assert.Equal (2, path [path.Length - 1]);
		Assert.Null (PathManager.FindPathArray (0, 0, 6, 6));
	}

	[Fact]
	public void FindNearsLetsTheFruitGoOnlyWhereItCanReach () {
		SetTable (Walled);
		GameManager.Instance.FindNears (0, 0);
		Assert.True (GameManager.Instance.IsCanGo (2, 0));
		Assert.False (GameManager.Instance.IsCanGo (6, 6));
		Assert.False (GameManager.Instance.IsCanGo (7, 0));
	}

	[Fact]
	public void CalculateScoreMultipliesByLevelAndComboAndAMissResetsTheCombo () {
		GameManager.Instance.CreateData ();
		GameSetting.curLevel = 2;
		// Each score is level * cells * 5 * combo: 40, then 100, 140 in all. A best combo of 3
		// shows the combo had risen past 2 before the miss set it back to 1.
		Assert.Equal (2 * 4 * 5 * 1, GameManager.Instance.CalculateScore (4));
		Assert.Equal (2 * 5 * 5 * 2, GameManager.Instance.CalculateScore (5));
		Assert.Equal (0, GameManager.Instance.CalculateScore (0));
		Assert.Equal (1, GameSetting.curCombo);
		Assert.Equal (3, GameSetting.bestCombo);
		Assert.Equal (140, GameSetting.curScore);
	}

	[Fact]
	public void UndoHistoryTakesBackTheLastSavedStateThreeTimesAtMost () {
		GameManager.Instance.CreateData ();
		Assert.False (HistoryManager.Instance ().UndoHistory ());
		for (int score = 0; score < 5; score++) {
			GameSetting.curScore = score;
			HistoryManager.Instance ().SaveHistory ();
		}
		GameSetting.curStatus = 0;
		// Of five saved states only three undos succeed. The final curStatus of 2, not the 0 set
		// here, shows that undo restores the status too.
		for (int score = 4; score > 1; score--) {
			Assert.True (HistoryManager.Instance ().UndoHistory ());
			Assert.Equal (score, GameSetting.curScore);
		}
		Assert.False (HistoryManager.Instance ().UndoHistory ());
		Assert.Equal (2, GameSetting.curStatus);
	}

	[Fact]
	public void AFullTableEndsTheGame () {
		// Each cell gets (col + 2 * row) % 5 + 1, so no two neighbours in a row, column or
		// diagonal are alike. Emptying col 0 of the top row leaves (0, 6) as the only gap.
		string[] rows = Enumerable.Range (0, 7).Select (line => new string (Enumerable.Range (0, 7).Select (col => ".SADGB" [(col + 2 * (6 - line)) % 5 + 1]).ToArray ())).ToArray ();
		rows [0] = "." + rows [0].Substring (1);
		Resume (PlayerManager.GamePlayStatus.AddFruits, rows);
		Assert.Equal ('G', At (0, 6));
		Assert.Equal (PlayerManager.GamePlayStatus.GameOver, PlayerManager.Instance.playStatus);
		Assert.Equal (0, PlayerPrefs.GetInt ("Cur 7x7 Playing"));
	}

	[Fact]
	public void ANewGamePutsItsFirstUpNextFruitsOnTheTableAndShowsTheNextOnes () {
		GameScene.Build ();
		Assert.Equal (3, Fruits ());
		// Index 9 is the next line, after the header, the seven rows and the figures. Three fruits
		// are up next and three slots are empty.
		Assert.Matches ("^next [SADGB]{3}\\.{3}$", GameScene.Show ().Split ('\n') [9]);
	}

	[Fact]
	public void ASavedGameIsResumedAsItWas () {
		Resume (PlayerManager.GamePlayStatus.MoveFruit, Walled);
		Tap (0, 0);
		Tap (2, 0);
		string shown = GameScene.Show ();
		Host.Clear ();
		GameScene.Build ();
		Assert.Equal (shown, GameScene.Show ());
	}

	[Fact]
	public void ATapSelectsAFruitAndATapOnAReachableCellMovesItThere () {
		Resume (PlayerManager.GamePlayStatus.MoveFruit, Walled);
		Tap (0, 0);
		Assert.Equal ('+', At (2, 0));
		Assert.Equal ('.', At (6, 6));
		// The walled-in (6, 6) cannot be reached, so the table stays as it was. The later move
		// makes no line, so the three gourds come in: 9 + 3.
		Tap (6, 6);
		Assert.Equal (Walled, Shown ());
		Tap (0, 0);
		Tap (2, 0);
		Assert.Equal ('S', At (2, 0));
		Assert.Equal (9 + 3, Fruits ());
	}

	[Fact]
	public void DraggingAFruitOntoAnEmptyCellMovesIt () {
		Resume (PlayerManager.GamePlayStatus.MoveFruit, Walled);
		Touch ("down", 0, 0);
		Touch ("move", 0, 6);
		Touch ("move", 2, 0);
		Touch ("up", 2, 0);
		Assert.Equal ('S', At (2, 0));
	}

	[Fact]
	public void AMoveThatMakesALineOfFourRemovesAndScoresItAndTheGoalRaisesTheLevel () {
		Resume (PlayerManager.GamePlayStatus.MoveFruit, new[] { ".......", ".......", ".......", ".......", "...A...", ".......", "AAA...." }, 49);
		// Moving the A at (3, 2) to (3, 0) completes AAAA on row 0 for 1 * 4 * 5 * 1 = 20 points.
		// With 49 lines already counted, this reaches the level's goal.
		Tap (3, 2);
		Tap (3, 0);
		Assert.All (Shown (), line => Assert.Equal (".......", line));
		Assert.Contains ("score 20  level 2  lines 0  combo 2", GameScene.Show ());
	}

	[Fact]
	public void TheBombRemovesTheFruitItIsDroppedOnAndNoneIsPickedUpWithoutBombs () {
		Resume (PlayerManager.GamePlayStatus.MoveFruit, Walled);
		GameScene.Touch ("down", 110, 60);
		Touch ("move", 4, 4);
		// Screen y 990 is world 3.5, above the table collider, which ends at world y 2. So the
		// bomb is dropped off the table.
		Touch ("up", 4, 8);
		Assert.Equal (Walled, Shown ());
		GameScene.Touch ("down", 110, 60);
		Touch ("up", 1, 2);
		Assert.Equal ('.', At (1, 2));
		// The drop on (1, 2) used one of three bombs. With none left, no bomb is picked up and (1,
		// 3) keeps its fruit.
		Assert.Equal (2, GameSetting.curBombCount);
		GameSetting.curBombCount = 0;
		GameScene.Touch ("down", 110, 60);
		Touch ("up", 1, 3);
		Assert.Equal ('D', At (1, 3));
	}

	[Fact]
	public void UndoTakesTheLastMoveBackThreeTimesAtMost () {
		Resume (PlayerManager.GamePlayStatus.MoveFruit, Walled);
		for (int undo = 0; undo < 4; undo++) {
			Tap (0, 0);
			Tap (2, 0);
			Press (360);
		}
		// Only three undos succeed, so the fourth round's move stays, and the extra press changes
		// nothing.
		Assert.Equal ('S', At (2, 0));
		Assert.Equal (0, GameSetting.curUndoCount);
		Press (360);
		Assert.Equal ('S', At (2, 0));
	}

	[Fact]
	public void TheNewGameButtonStartsAfresh () {
		Resume (PlayerManager.GamePlayStatus.MoveFruit, Walled);
		Tap (0, 0);
		Tap (2, 0);
		Press (610);
		Assert.Equal (3, Fruits ());
		Assert.Contains ("score 0  level 1  lines 0  combo 1  bombs 3  undos 3  MoveFruit", GameScene.Show ());
	}
}
