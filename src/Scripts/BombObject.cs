/*
 * Wraps a bomb sprite whose animator has an IsExplode flag. CreateBombObject instantiates the bomb
 * prefab from Resources at a given position and scale. MoveBomb repositions it, and FireBomb sets
 * the flag and destroys the object half a second later so the explosion can play.
 */
using UnityEngine;
using System.Collections;

public class BombObject : MonoBehaviour {
	public Animator bombAnimator;

	void Start () {
		bombAnimator.SetBool ("IsExplode", false);
	}
	
	void Update () {
	
	}

	public void FireBomb(){
		StartCoroutine (DestroyBomb ());
	}

	IEnumerator DestroyBomb(){
		bombAnimator.SetBool ("IsExplode", true);
		yield return new WaitForSeconds (0.5f);
		DestroyObject (gameObject);
	}

	public void MoveBomb(Vector3 vector){
		gameObject.transform.position = vector;
	}

	public static BombObject CreateBombObject(Vector3 initPos, Vector3 scale){
		BombObject bomb = null;

		GameObject bombPrefab = Instantiate(Resources.Load("Prefab/BombPrefab")) as GameObject;
		if(bombPrefab != null){
			bombPrefab.transform.position = initPos;
			bombPrefab.transform.localScale = scale;
			bombPrefab.transform.localRotation = Quaternion.identity;
			bomb = bombPrefab.GetComponent<BombObject>();
		}
		return bomb;
	}

	public void EnableButton(){
	}
}
