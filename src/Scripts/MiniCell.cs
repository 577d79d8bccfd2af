using UnityEngine;

public class MiniCell : MonoBehaviour {	
	public GameSetting.ElemType cellType;
	public int col;
	public int row;
	public SpriteRenderer itemRenderer;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Off-board coordinates are ignored; grid coordinates become the local position, one unit per
	/// cell.
	/// </summary>
	public void UpdateCell()
	{
		if (col < 0 || row < 0 || col >= 7 || row >= 7) {
			return;
		}
		
		transform.localPosition = new Vector3(col, row, 0f);
		
		itemRenderer.sprite = Resources.Load("Images/" + cellType.ToString(), typeof(Sprite)) as Sprite;
	}
}
