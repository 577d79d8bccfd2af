using UnityEngine;

/// <summary>
/// Holds the static game state shared by every script: level, score, lines, combos, bomb and undo
/// counts, and six up-next slots. It also holds the 7x7 board of ElemType values, indexed [col,
/// row] with 0 for empty, and the per-level rules.
/// </summary>
public class GameSetting {
	public static readonly int MAX_LEVEL = 6;
	public static readonly string SHARE_URL = "https://play.google.com/store/apps/details?id=com.puzzle.colorfruits";
	public static readonly string LIKE_PAGEID = "YOUR_FACEBOOK_PAGE_ID";

	public enum ElemType{
		empty = 0,
		sun,
		apple,
		drop,
		gourd,
		strawberry,
	}

	public static int curLevel = 1;
	public static int curStatus = 0;
	public static int curLines = 0;
	public static int curScore = 0;
	public static int curCombo = 1;
	public static int bestCombo = 1;
	public static int curBombCount = 3;
	public static int curUndoCount = 3;

	public static int[,] curTable = new int[7, 7];
	public static int[] curUpNexts = new int[6];

	public static int isPlaying = 0;

	public static void EmptyTable(){
		for (int col = 0; col < 7; col++) {
			for(int row = 0; row < 7; row++){
				curTable[col, row] = 0;
			}
		}
	}

	public static void EmptyUpNexts(){
		for (int idx = 0; idx < 6; idx++) {
			curUpNexts[idx] = 0;
		}
	}

	/// <summary>
	/// Level 1 gives 3, level 2 gives 4, level 3 gives 5, and level 4 or higher gives 6; levels
	/// below 1 fall back to 3.
	/// </summary>
	public static int GetNextUpCount(int level){
		int nextUpCount = 3;
		switch (level) {
		case 1:
			nextUpCount = 3;
			break;
		case 2:
			nextUpCount = 4;
			break;
		case 3:
			nextUpCount = 5;
			break;
		case 4:
		case 5:
		case 6:
			nextUpCount = 6;
			break;
		}
		if (level >= MAX_LEVEL) {
			nextUpCount = 6;
		}
		return nextUpCount;
	}

	/// <summary>
	/// The result is zero-based: level 1 maps to 0, and every level from MAX_LEVEL up maps to 5.
	/// </summary>
	public static int GetBackgroundSounds(int level){
		if (level >= MAX_LEVEL) {
			return MAX_LEVEL - 1;
		}
		return level - 1;
	}

	public static int GetGoalLines(int level){
		return 50;
	}
}
