/*
 * Shows one piece on the 7x7 board at local position (col, row), with the sprite named after
 * cellType. On creation it pops in from double size. It grows to 1.2 while selected, and when
 * removed it grows to double size before destroying itself.
 */
using UnityEngine;
using System.Collections;

public class GameCell : MonoBehaviour {

	public GameSetting.ElemType cellType;

	public CellStatus status = CellStatus.normal;

	public int col;
	public int row;
	public SpriteRenderer itemRenderer;

	public enum CellStatus{
		normal = 0,
		randomfree = 1,
		destroy = 2,
	}

	// Use this for initialization
	void Start () {
		StartCoroutine (Burn ());
	}

	IEnumerator Burn(){
		UpdateCell ();
		
		float scale = 2f;
		// The scale drops by 0.1 per frame, which takes about eleven frames from 2 to 1; it is
		// then set to exactly 1 to absorb float drift.
		while(scale>=1f){
			transform.localScale = new Vector3(scale, scale, 1f);
			yield return null;
			scale -= 0.1f;
		}
		transform.localScale = new Vector3 (1f, 1f, 1f);
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void UpdateCell(){
		if (col < 0 || row < 0 || col >= 7 || row >= 7) {
			return;
		}

		transform.localPosition = new Vector3(col, row, 0f);

		itemRenderer.sprite = Resources.Load("Images/" + cellType.ToString(), typeof(Sprite)) as Sprite;
	}

	public void Select(){
		transform.localScale = new Vector3 (1.2f, 1.2f, 1f);
	}

	public void DeSelect(){
		transform.localScale = Vector3.one;
	}

	public void RemoveCell(){
		StartCoroutine (RemoveCellCoroutine ());
	}

	public IEnumerator RemoveCellCoroutine(){
		float scale = 1;
		while(scale <= 2f){
			transform.localScale = new Vector3(scale, scale, 1f);
			yield return null;
			scale += 0.05f;
		}
		yield return null;
		DestroyObject (gameObject);
	}
}
