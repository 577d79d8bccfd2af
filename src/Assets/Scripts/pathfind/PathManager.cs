/*
 * Finds a shortest four-way path across the 7 by 7 board, stepping only onto cells whose
 * GameSetting.curTable value is 0, using Dijkstra's method with unit step costs. FindPathArray
 * resets the static arrays, repeatedly takes the nearest open node with ExtractMin and relaxes its
 * neighbours with ExpandNode. It then walks the previous links back from the end.
 */
using UnityEngine;
using System.Collections.Generic;

public class PathManager {
	public static int[] distances;
	public static int[] previouses;
	public static List<int> nodeArray = new List<int>();
	public static List<int> closedArray = new List<int>();

	public static readonly int INF_DIST = 1000;

	public static void InitPath(int cols, int rows) {
		distances = new int[cols*rows];
		previouses = new int[cols*rows];

		for (int i = 0; i < cols*rows; i ++) {
			distances[i] = INF_DIST;
			previouses[i] = -1;
		}
	}

	public static int getIndex(int col, int row) {
		// Fixed width of 7: column 3, row 2 gives 17, and ExpandNode recovers them with % 7 and /
		// 7.
		return col + row * 7;
	}

	public static int[] FindPathArray(int startcol, int startrow, int endcol, int endrow) {
		int minIndex = 0;
		Debug.Log (startcol.ToString () + "," + startrow.ToString () + "," + endcol.ToString () + "," + endrow.ToString ());
		if (getIndex (startcol, startrow) == getIndex (endcol, endrow))
			return null;
		InitPath (7, 7);
		distances[getIndex(startcol, startrow)] = 0;
		closedArray.Clear ();
		nodeArray.Clear ();
		for (int col = 0; col < 7; col ++) {
			for (int row = 0; row < 7; row ++) {
				nodeArray.Add (getIndex(col, row));
			}
		}

		while (nodeArray.Count > 0) {
			minIndex = ExtractMin ();
			Debug.Log ("Extract min = " + minIndex.ToString ());
			if (minIndex == -1)
				break;
			closedArray.Add (minIndex);
			if (minIndex == getIndex (endcol, endrow))
				break;
			ExpandNode (minIndex);
		}
		// The path leaves out the start and ends with the end cell. For start (0,0) and end (2,0)
		// on an open row, previouses[2] = 1 and previouses[1] = 0, giving [1, 2]. It is null if
		// the end was never reached.
		int start = getIndex(endcol, endrow);
		List<int> path = new List<int> ();
		if (previouses [start] == -1)
			return null;
		path.Insert (0, start);
		while (previouses[start] != -1 && previouses [start] != getIndex (startcol, startrow)) {
			start = previouses [start];
			path.Insert (0, start);
			Debug.Log ("path = " + start.ToString ());
		}
		return path.ToArray ();
    }

	public static int ExtractMin() {
		// Starting above INF_DIST lets unreached cells still be extracted, so -1 only comes once
		// no open node is left. Ties go to the earliest entry, which is column-major order.
		int min = INF_DIST + 1;
		int index = -1;
		foreach (int i in nodeArray) {
			if (!IsInClosedArray(i) && min > distances[i]) {
				min = distances[i];
				index = i;
			}
		}
		if (index != -1)
			RemoveFromNode (index);
		return index;
	}

	public static bool IsInClosedArray(int nodeIndex) {
		foreach (int n in closedArray) {
			if (n == nodeIndex)
				return true;
		}
		return false;
	}

	public static void RemoveFromNode(int nodeIndex) {
		for (int i = 0; i < nodeArray.Count; i ++) {
			if (nodeArray [i] == nodeIndex) {
            	nodeArray.RemoveAt (i);
				return;
			}
		}
    }

    public static void ExpandNode(int index) {
		int col = index % 7;
		int row = index / 7;

		// Only neighbours holding 0 are relaxed, so the end cell must be 0 to be reached.
		if (col - 1 >= 0 && GameSetting.curTable[col-1, row] == 0) {
			if (distances [getIndex (col - 1, row)] > distances [getIndex (col, row)] + 1) {
				distances [getIndex (col - 1, row)] = distances [getIndex(col, row)] + 1;
				previouses [getIndex (col - 1, row)] = index;
			}
		}
		if (col + 1 < 7 && GameSetting.curTable[col+1, row] == 0) {
			if (distances [getIndex (col + 1, row)] > distances [getIndex (col, row)] + 1) {
				distances [getIndex (col + 1, row)] = distances [getIndex(col, row)] + 1;
				previouses [getIndex (col + 1, row)] = index;
			}
		}
		if (row - 1 >= 0 && GameSetting.curTable[col, row-1] == 0) {
			if (distances [getIndex (col, row - 1)] > distances [getIndex (col, row)] + 1) {
				distances [getIndex (col, row - 1)] = distances [getIndex(col, row)] + 1;
				previouses [getIndex (col, row - 1)] = index;
			}
		}
		if (row + 1 < 7 && GameSetting.curTable[col, row+1] == 0) {
			if (distances [getIndex (col, row + 1)] > distances [getIndex (col, row)] + 1) {
				distances [getIndex (col, row + 1)] = distances [getIndex(col, row)] + 1;
				previouses [getIndex (col, row + 1)] = index;
			}
		}
    }

}
