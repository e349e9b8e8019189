/*
 * Wraps a GameObject as a dialog: show activates it and stores an optional callback, and close
 * deactivates it and runs that callback.
 */
using UnityEngine;

public class Dialog {
    Callback.Simple onCloseCallback;
    GameObject dialog;   
    public Dialog (GameObject dialog) {
        this.dialog = dialog;
    }
    public void show (Callback.Simple onCloseCallback = null) {
        this.onCloseCallback = onCloseCallback;
        dialog.SetActive(true);
    }
    public void close (bool doCloseCallback = true) {
        dialog.SetActive(false);
        // The callback is not cleared, so closing twice runs it twice.
        if (onCloseCallback != null && doCloseCallback) {
            onCloseCallback();
        }
    }
    public bool isShow () {
        return dialog.activeSelf;
    }
}
