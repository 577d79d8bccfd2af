/*
 * Turns a sprite with a BoxCollider2D into a press-and-release button by polling the mouse every
 * frame. A press counts only if a 2D raycast at the pointer hits this object's own collider. It
 * then shows the highlight sprite and sends downHandlerName to buttonDownHandler, passing the
 * button. The matching release, wherever the pointer is, hides the highlight and sends
 * upHandlerName to buttonUpHandler.
 */
using UnityEngine;

public class CustomButton : MonoBehaviour {
	public Color pressColor = Color.white;
	public SpriteRenderer selSprite;
	public SpriteRenderer backSprite;
	
	bool isButtonDown = false;
	bool isEnabledButton = true;
	BoxCollider2D buttonCollider;
	public Camera buttonCamera;
	public GameObject buttonDownHandler;
	public string downHandlerName;
	public GameObject buttonUpHandler;
	public string upHandlerName;
	
	// Use this for initialization
	void Start () {
		buttonCollider = GetComponent<BoxCollider2D>();
		selSprite.color = pressColor;
		selSprite.gameObject.SetActive(false);
	}
	
	// Update is called once per frame
	void Update () {
		onTouchEvent();
	}
	
	public void onTouchEvent(){
		Vector3 mousePos = Input.mousePosition;
		if(Input.GetMouseButtonDown(0) && isEnabledButton){
			Ray ray = buttonCamera.ScreenPointToRay(Input.mousePosition);
			// With a zero direction, RaycastAll returns the colliders under the pointer's world
			// point, so each overlapping button sees the press in its own loop.
			RaycastHit2D[] rayHits = Physics2D.RaycastAll(ray.origin, Vector2.zero);
			
			if (rayHits == null)
			{
				return;
			}

			foreach (RaycastHit2D rayHit in rayHits)
			{
				if (rayHit.collider != null && rayHit.collider == buttonCollider)
				{
					isButtonDown = true;
					if(selSprite != null){
						selSprite.gameObject.SetActive(true);
					}
					if(buttonDownHandler != null && downHandlerName != string.Empty){
						buttonDownHandler.SendMessage(downHandlerName, this, SendMessageOptions.DontRequireReceiver);
					}
					break;
				}
			}
		} else if(Input.GetMouseButtonUp(0) && isEnabledButton && isButtonDown){
			isButtonDown = false;
			if(selSprite != null){
				selSprite.gameObject.SetActive(false);
			}
			if(buttonUpHandler != null && upHandlerName != string.Empty){
				buttonUpHandler.SendMessage(upHandlerName, this, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	public void DisableButton(){
		// While disabled, presses and releases are ignored and the back sprite is drawn at half
		// opacity.
		isEnabledButton = false;
		backSprite.color = new Color(1f,1f,1f,0.5f);
	}

	public void EnableButton(){
		isEnabledButton = true;
		backSprite.color = new Color(1f,1f,1f,1f);
	}
}
