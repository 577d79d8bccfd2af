// The host's part that Unity does for the game, on the stand-in engine in stubs/UnityEngine: the scene as the game's scene
// holds it, its assets (blank placeholders), the frame loop and the player's touches, read from standard input.
using System;
using UnityEngine;

public static class GameScene {
	// 720x1280 pixels, 100 pixels a world unit; a cell is 100 pixels, col 0 from x 10, row 0 from y 140 (y counts up).
	const float FrameStep = 1f / 60f;

	public static void Build () {
		GameObject bombPrefab = new GameObject ("BombPrefab");
		bombPrefab.AddComponent<BombObject> ().bombAnimator = bombPrefab.AddComponent<Animator> ();
		bombPrefab.AddComponent<SpriteRenderer> ();
		Host.AddAsset ("Prefab/BombPrefab", bombPrefab);
		for (GameSetting.ElemType type = GameSetting.ElemType.sun; type <= GameSetting.ElemType.strawberry; type++) {
			Host.AddAsset ("Images/" + type, new Sprite { name = type.ToString () });
		}
		Host.AddAsset ("Images/checkmark", new Sprite { name = "checkmark" });
		for (int idx = 0; idx < 6; idx++) {
			Host.AddAsset ("Sounds/Background" + idx, new AudioClip { name = "Background" + idx });
			Host.AddAsset ("Sounds/Effect" + idx, new AudioClip { name = "Effect" + idx });
		}

		Camera camera = new GameObject ("Main Camera").AddComponent<Camera> ();
		camera.orthographicSize = 6.4f;
		camera.transform.position = new Vector3 (0f, 0f, -10f);

		// PlayTouchController maps a touch to (world + (3.5, 5)) floored: cell (col, row) is drawn at world (col - 3, row - 4.5).
		GameObject table = new GameObject ("Table");
		table.transform.position = new Vector3 (-3f, -4.5f, 0f);
		BoxCollider2D tableCollider = table.AddComponent<BoxCollider2D> ();
		tableCollider.offset = new Vector2 (3f, 3f);
		tableCollider.size = new Vector2 (7f, 7f);
		GameObject upNext = new GameObject ("UpNext");
		upNext.transform.position = new Vector3 (-2.5f, 3.5f, 0f);

		PlayerManager player = new GameObject ("PlayerManager").AddComponent<PlayerManager> ();
		player.cellTable = table.transform;
		player.upNextTable = upNext.transform;

		GameObject bomb = new GameObject ("BombButton");
		bomb.transform.position = new Vector3 (-2.5f, -5.8f, 0f);
		BombButton bombButton = bomb.AddComponent<BombButton> ();
		bombButton.bombRenderer = bomb.AddComponent<SpriteRenderer> ();
		bombButton.bombCount = Child (bomb, "BombCount").AddComponent<TextMesh> ();

		PlayTouchController touch = new GameObject ("PlayTouchController").AddComponent<PlayTouchController> ();
		touch.tableColliderObj = tableCollider;
		touch.bombColliderObj = bomb.AddComponent<BoxCollider2D> ();

		Button ("UndoButton", 0f, camera, player, "OnUndoButton");
		Button ("NewGameButton", 2.5f, camera, player, "OnNewGameButton");
		Run (new Vector3 (), false, false);
	}

	static GameObject Child (GameObject parent, string name) {
		GameObject child = new GameObject (name);
		child.transform.parent = parent.transform;
		return child;
	}

	static void Button (string name, float x, Camera camera, PlayerManager player, string handlerName) {
		GameObject obj = new GameObject (name);
		obj.transform.position = new Vector3 (x, -5.8f, 0f);
		obj.AddComponent<BoxCollider2D> ();
		CustomButton button = obj.AddComponent<CustomButton> ();
		button.backSprite = obj.AddComponent<SpriteRenderer> ();
		button.selSprite = Child (obj, name + "Pressed").AddComponent<SpriteRenderer> ();
		button.buttonCamera = camera;
		button.buttonUpHandler = player.gameObject;
		button.upHandlerName = handlerName;
	}

	// One touch ("down", "move" or "up") at a screen pixel, then enough frames for the animations to end.
	public static void Touch (string phase, float x, float y) {
		Run (new Vector3 (x, y, 0f), phase == "down", phase == "up");
	}

	static void Run (Vector3 at, bool down, bool up) {
		Host.Frame (FrameStep, at, down, up);
		for (int frame = 0; frame < 150; frame++) {
			Host.Frame (FrameStep, at);
		}
	}

	// The table as its cells show it (row 6 on top), then the game's figures and the up-next fruits.
	public static string Show () {
		const string letters = ".SADGB";
		PlayerManager player = PlayerManager.Instance;
		bool[,] marked = new bool[7, 7];
		foreach (GameObject mark in player.checkMarks) {
			marked [(int)mark.transform.localPosition.x, (int)mark.transform.localPosition.y] = true;
		}
		string text = "  0123456\n";
		for (int row = 6; row >= 0; row--) {
			text += row + " ";
			for (int col = 0; col < 7; col++) {
				GameCell cell = player.SelectCell (col, row);
				text += cell != null ? letters [(int)cell.cellType] : marked [col, row] ? '+' : '.';
			}
			text += "\n";
		}
		text += "score " + GameSetting.curScore + "  level " + GameSetting.curLevel + "  lines " + GameSetting.curLines + "  combo " + GameSetting.curCombo
			+ "  bombs " + GameSetting.curBombCount + "  undos " + GameSetting.curUndoCount + "  " + player.playStatus + "\nnext ";
		foreach (MiniCell mini in player.miniCells) {
			text += letters [(int)mini.cellType];
		}
		return text + "\n";
	}

	public static void Main (string[] args) {
		Host.PrefsFile = "colorfruits.prefs";
		Build ();
		Console.Write (Show ());
		string line;
		while ((line = Console.ReadLine ()) != null) {
			string[] words = line.Split (' ', StringSplitOptions.RemoveEmptyEntries);
			float x, y;
			if (words.Length == 3 && float.TryParse (words [1], out x) && float.TryParse (words [2], out y)) {
				Touch (words [0], x, y);
				Console.Write (Show ());
			} else {
				Console.WriteLine ("a touch is: down|move|up X Y");
			}
		}
	}
}
