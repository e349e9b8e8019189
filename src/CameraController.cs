/*
 * Each frame, turns left-mouse input into game actions by raycasting the cursor into the 2D world.
 * A press sends the hit to a Bomb click or to a grenade, dynamite or life click, picked by
 * matching the hit object's name against prefab names. While the static dragging holds a drag, the
 * dragged UI follows the cursor and gets the hovered bomb through onDrag; release passes that bomb
 * to onEndDrag and clears the drag.
 */
using UnityEngine;
using UnityEngine.UI;

public class CameraController : MonoBehaviour {
    public static Dragging dragging;
    Vector2 pos;
    RaycastHit2D hitInfo;
    Bomb bomb;

    void Start () {
    }
    void Update () {
        // With no press and no drag, the raycast is skipped, so pos, hitInfo and bomb keep the
        // values from the last raycast; a zero direction hits whatever collider lies under the
        // point.
        if (Input.GetMouseButtonDown(0) || dragging != null) {
            pos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            hitInfo = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(pos), Vector2.zero);
            if (hitInfo) {
                bomb = hitInfo.transform.gameObject.GetComponent<Bomb>();
            } else {
                bomb = null;
            }
        }
        // A Bomb component takes priority; otherwise the object's name must equal a prefab name
        // exactly.
        if (Input.GetMouseButtonDown(0)){

            if (hitInfo) {
                if (bomb != null) {
                    Game.instance.bombClick(bomb, null);
                } else if (hitInfo.transform.gameObject.name == Main.instance.game.grenadePrefab.name) {
                    Main.instance.game.grenadeClick();
                } else if (hitInfo.transform.gameObject.name == Main.instance.game.dinamitePrefab.name) {
                    Main.instance.game.dinamiteClick();
                } else if (hitInfo.transform.gameObject.name == Main.instance.game.lifePrefab.name) {
                    Main.instance.game.lifeClick();
                }
            }
        } else if (Input.GetMouseButtonUp(0)){
            // The bomb under the cursor at release (or null) is the drop target; clearing
            // afterwards stops later frames from moving the UI.
            if (dragging != null) {
                dragging.onEndDrag(dragging, bomb);
                dragging = null;
            }
        }
        // pos is fresh here because the raycast above always runs while dragging.
        if (dragging != null) {
            Vector2 newPos = Camera.main.ScreenToWorldPoint(pos);
            dragging.ui.position = newPos;
            dragging.onDrag(dragging, bomb);
        }
    }
}
