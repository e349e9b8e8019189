/*
 * Holds one drag in progress: the dragged UI transform, an item id and two callbacks.
 * CameraController moves ui and calls onDrag each frame, then onEndDrag on release.
 */
using UnityEngine.UI;
using UnityEngine;
using System.Collections.Generic;

public class Dragging {
    public delegate void DragCallback(Dragging dragging, Bomb bomb);
    private Bomb prevBomb;
    private List<Bomb> prevBombs;
    public Transform ui;
    public int id;
    public DragCallback onDrag;
    public DragCallback onEndDrag;

    public Dragging (Transform ui, int id, DragCallback onDrag, DragCallback onEndDrag) {
        this.ui = ui;
        this.id = id;
        this.onDrag = onDragShopItem;
        this.onEndDrag = onEndDrag;
    }
    void onDragShopItem(Dragging dragging, Bomb bomb) {
        if (bomb != null) {
            // Same bomb while its buzz still plays: return, so the animation is not restarted
            // every frame.
            if (prevBomb == bomb && bomb.isBzzAnimating) {
                return;
            }
            // Bombs affected by item id are recomputed only when the hovered bomb changes;
            // otherwise the cached list is reused.
            List<Bomb> bombBoomers = prevBomb != bomb ? bomb.getShopItemBoomBomb(id) : prevBombs;
            for (int i = 0; i < bombBoomers.Count; ++i) {
                bombBoomers[i].bzzAnimate();
            }
            prevBombs = bombBoomers; prevBomb = bomb;
        }
    }
    public void destroy () {
        onEndDrag(this, null);
    }
    /// <summary>
    /// Runs onEndDrag with no target; this method does not set CameraController.dragging to null.
    /// </summary>
    public static void currentDraggingEndDrag () {
        if (CameraController.dragging != null) {
            CameraController.dragging.destroy();
        }
    }
};
