using UnityEngine;

public class BombButton : MonoBehaviour {
	public TextMesh bombCount;
	public SpriteRenderer bombRenderer;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if(bombCount != null){
			bombCount.text = GameSetting.curBombCount.ToString ();
		}

		if(bombRenderer != null){
			// Zero or negative counts show the icon at half alpha as the empty state.
			if(GameSetting.curBombCount <= 0){
				bombRenderer.color = new Color(1f,1f,1f,0.5f);
			}else{
				bombRenderer.color = new Color(1f,1f,1f,1f);
			}
		}
	}	
}
