/*
 * Turns mouse or touch input into the play phase's two actions: dragging a bomb onto a board cell
 * to blow it up, and picking a board cell and moving it to a free cell that IsCanGo allows. One
 * coroutine polls input each frame while the player manager is in MoveFruit and routes each press,
 * release or hold frame to the bomb or cell handlers. Every handler turns the pointer into a
 * column and row the same way, then reads and changes the shared selectedCell through the player
 * manager and game manager singletons.
 */
using UnityEngine;
using System.Collections;

public class PlayTouchController : MonoBehaviour {

    public BoxCollider2D tableColliderObj;
    /// <summary>
    /// A press on the bomb collider spawns a draggable bomb; a press on the table collider picks or
    /// targets a board cell.
    /// </summary>
    public BoxCollider2D bombColliderObj;

    /// <summary>
    /// Bomb being dragged; while it is non-null, release and hold frames are treated as bomb
    /// actions and a press cannot spawn another bomb.
    /// </summary>
    private BombObject movingObject;
    /// <summary>
    /// Set when a press picks up a cell and cleared on every release; hold frames only preview a
    /// move while it is true.
    /// </summary>
    private bool isCellMoving = false;
    private bool isBombMoving = false;

    // Use this for initialization
    void Start () {
        StartCoroutine(onTouchEvent());
	}
	
	// Update is called once per frame
	void Update () {
	}

    public IEnumerator onTouchEvent()
    {
        // Handles at most one of press, release or hold per frame. Any other play status skips
        // input, so MoveCell switching to MatchLines stops input handling.
        while (true)
        {
            if (PlayerManager.Instance.playStatus == PlayerManager.GamePlayStatus.MoveFruit)
            {
                if (Input.GetMouseButtonDown(0))
                {
                    if (movingObject == null && IsTouchedCollider(bombColliderObj))
                    {
                        movingObject = PlayerManager.Instance.CreateBombObject(bombColliderObj.transform.position, new Vector3(0.7f, 0.7f, 1));
                    }
                    else if (IsTouchedCollider(tableColliderObj))
                    {
                        SelectTableCell();
                    }
                }
                else if (Input.GetMouseButtonUp(0))
                {
                    if (movingObject != null)
                    {
                        // Yielding the nested coroutine pauses this loop until the drop finishes:
                        // one frame on a reset, 0.6 seconds after an explosion.
                        yield return StartCoroutine(FinishBombMoving());
                    }
                    else if (PlayerManager.Instance.selectedCell != null)
                    {
                        FinishCellMoving();
                    }
                }
                else
                {
                    if (movingObject != null)
                    {
                        Vector3 pos = Input.mousePosition;
                        pos = Camera.main.ScreenToWorldPoint(pos);
                        movingObject.MoveBomb(pos);
                    }
                    else if (PlayerManager.Instance.selectedCell != null && isCellMoving)
                    {
                        MoveCellObject();
                    }
                }
            }
            yield return null;
        }
    }

    public IEnumerator FinishBombMoving() {
        Vector3 pos = Input.mousePosition;
        // Shifts world coordinates so that flooring x and y gives column and row. For example,
        // world (0.2, -1.3) becomes (3.7, 3.7), which is column 3, row 3. The other handlers
        // repeat this offset.
        Vector3 tableOffset = new Vector3(3.5f, 5, -10);
        pos = Camera.main.ScreenToWorldPoint(pos);
        pos += tableOffset;
        int selcol, selrow;
        GetSelectedCell(pos, out selcol, out selrow);
        GameCell cell = PlayerManager.Instance.SelectCell(selcol, selrow);
        // If SelectCell finds no cell at the drop point, the bomb goes to ResetBombObject and the
        // board is untouched.
        if (cell == null)
        {
            PlayerManager.Instance.ResetBombObject(movingObject);
            yield return null;
        }
        else
        {
            // History is saved before the cell's object is destroyed and its board entry removed.
            HistoryManager.Instance().SaveHistory();
            Destroy(cell.gameObject);
            PlayerManager.Instance.RemoveElement(cell.col, cell.row);
            PlayerManager.Instance.ExplodeBombObject(movingObject);
            yield return new WaitForSeconds(0.6f);
        }
    }

    public void FinishCellMoving() {
        Vector3 pos = Input.mousePosition;
        Vector3 tableOffset = new Vector3(3.5f, 5, -10);
        pos = Camera.main.ScreenToWorldPoint(pos);
        pos += tableOffset;
        int selcol, selrow;
        GetSelectedCell(pos, out selcol, out selrow);
        GameCell cell = PlayerManager.Instance.SelectCell(selcol, selrow);
        // A release over an occupied cell, or with nothing selected, keeps the selection. A
        // release where SelectCell returns null tries the move, then clears the selection and
        // check marks whether or not the move was allowed.
        if (PlayerManager.Instance.selectedCell != null && cell == null)
        {
            if (Singleton<GameManager>.Instance.IsCanGo(selcol, selrow))
            {
                MoveCell(selcol, selrow);
            }
            if (PlayerManager.Instance.selectedCell != null) PlayerManager.Instance.selectedCell.DeSelect();
            PlayerManager.Instance.selectedCell = null;
            PlayerManager.Instance.UnShowCheckMark ();
        }
        isCellMoving = false;
    }

    public void SelectTableCell() {
        Vector3 pos = Input.mousePosition;
        Vector3 tableOffset = new Vector3(3.5f, 5, -10);
        pos = Camera.main.ScreenToWorldPoint(pos);
        pos += tableOffset;
        int selcol, selrow;
        GetSelectedCell(pos, out selcol, out selrow);
        Debug.Log("Selected Cell is (" + selcol.ToString() + ", " + selrow.ToString() + ") ");
        GameCell cell = PlayerManager.Instance.SelectCell(selcol, selrow);
        // Tapping the selected cell again deselects it. With nothing selected, tapping a cell
        // selects it, shows check marks from checkNear after FindNears and starts a drag. With a
        // cell selected, tapping where SelectCell finds none tries the move. Anything else, such
        // as tapping a second cell, clears the selection.
        if (PlayerManager.Instance.selectedCell != null && PlayerManager.Instance.selectedCell == cell)
        {
            PlayerManager.Instance.selectedCell.DeSelect();
            PlayerManager.Instance.selectedCell = null;
            PlayerManager.Instance.UnShowCheckMark();
            Debug.Log("1");
        }
        else if (PlayerManager.Instance.selectedCell == null && cell != null)
        {
            PlayerManager.Instance.selectedCell = cell;
            PlayerManager.Instance.selectedCell.Select();
            Singleton<GameManager>.Instance.FindNears(selcol, selrow);
            PlayerManager.Instance.ShowCheckMark(Singleton<GameManager>.Instance.checkNear);
            isCellMoving = true;
        }
        else if (PlayerManager.Instance.selectedCell != null && cell == null)
        {
            if (Singleton<GameManager>.Instance.IsCanGo(selcol, selrow))
            {
                MoveCell(selcol, selrow);
            }
            if (PlayerManager.Instance.selectedCell != null) PlayerManager.Instance.selectedCell.DeSelect();
            PlayerManager.Instance.selectedCell = null;
            PlayerManager.Instance.UnShowCheckMark();
        }
        else
        {
            if (PlayerManager.Instance.selectedCell != null) PlayerManager.Instance.selectedCell.DeSelect();
            PlayerManager.Instance.selectedCell = null;
            PlayerManager.Instance.UnShowCheckMark();
            Debug.Log("4");
        }
    }

    public void MoveCellObject()
    {
        Vector3 pos = Input.mousePosition;
        Vector3 tableOffset = new Vector3(3.5f, 5, -10);
        pos = Camera.main.ScreenToWorldPoint(pos);
        pos += tableOffset;
        int selcol, selrow;
        GetSelectedCell(pos, out selcol, out selrow);
        Debug.Log("Selected Cell is (" + selcol.ToString() + ", " + selrow.ToString() + ") ");
        GameCell cell = PlayerManager.Instance.SelectCell(selcol, selrow);
        if (PlayerManager.Instance.selectedCell != null)
        {
            // A hovered cell that IsCanGo accepts gets a preview. Any other cell drops the
            // selection, which ends the drag because onTouchEvent only calls this while a cell is
            // selected.
            if (Singleton<GameManager>.Instance.IsCanGo(selcol, selrow))
            {
                PlayerManager.Instance.DrawMovableCell(PlayerManager.Instance.selectedCell, selcol, selrow);
            }
            else
            {
                if (PlayerManager.Instance.selectedCell != null) PlayerManager.Instance.selectedCell.DeSelect();
                PlayerManager.Instance.selectedCell = null;
                PlayerManager.Instance.UnShowCheckMark();
                Debug.Log("Can't Go");
            }
        }
        else
        {
            if (PlayerManager.Instance.selectedCell != null) PlayerManager.Instance.selectedCell.DeSelect();
            PlayerManager.Instance.selectedCell = null;
            PlayerManager.Instance.UnShowCheckMark();
            Debug.Log("4");
        }
    }

    public void MoveCell(int col, int row) {
        HistoryManager.Instance().SaveHistory();
        // Effect 3 and the switch to MatchLines only follow a move that PlayerManager reports as
        // done; history is saved either way.
        if (PlayerManager.Instance.MoveCell(PlayerManager.Instance.selectedCell, col, row))
        {
            PlayerManager.Instance.PlayEffect(3);
            PlayerManager.Instance.ChangeStatus(PlayerManager.GamePlayStatus.MatchLines);
        }
    }

    public void GetSelectedCell(Vector3 pos, out int col, out int row)
    {
        // Floor keeps points left of or below the board negative, e.g. x = -0.2 gives column -1,
        // not 0. No range check is made here.
        col = (int)Mathf.Floor(pos.x);
        row = (int)Mathf.Floor(pos.y);
    }
    public bool IsTouchedCollider(BoxCollider2D target) {
        Ray camRay = Camera.main.ScreenPointToRay(Input.mousePosition);
        // A zero-direction cast from the ray origin is a point test at the pointer. Every hit is
        // checked, so a collider lying over the target does not hide it.
        RaycastHit2D[] rayHits = Physics2D.RaycastAll(camRay.origin, Vector2.zero);
        foreach (var rayHit in rayHits)
        {
            if (rayHit.collider != null && rayHit.collider == target)
                return true;
        }
        return false;
    }
}
