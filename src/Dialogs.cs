/*
 * Controls the game's modal panels. At Start each scene GameObject is wrapped in a Dialog, and a
 * static instance is published for other scripts. openedDialogs keeps opened dialogs in opening
 * order, so closeCurrentDialog closes the most recently opened one. isShowing asks every wrapper
 * whether it is visible, and Game uses it to pause clicks and the step timer. Show methods fill in
 * texts, store button callbacks and open the dialog, handing any close callback to the wrapper.
 * The wait-for-opponent dialog cycles through tip texts on a 10-second coroutine for as long as it
 * stays visible.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Dialogs : MonoBehaviour {
	
	public GameObject exitDialog;
	public UnityEngine.UI.Text exitDialogText;	
	public UnityEngine.UI.Text exitDialogExitText;
	/// <summary>
	/// Replaced on each showExitDialog call and invoked by the exit dialog's OK button handler.
	/// </summary>
	public Callback.Simple exitDialogOkCallback;

	public GameObject winDialog;
	public UnityEngine.UI.Text winDialogCaption;
	public GameObject winDialogMultiplayerCaption;
	public UnityEngine.UI.Text winDialogBtnRateAndTellFriendsCaption;

	public GameObject loseDialog;
	public GameObject loseBtnTryAgain;
	/// <summary>
	/// Replaced on each showLoseDialog call and invoked by the try-again button handler.
	/// </summary>
	public Callback.Simple loseBtnTryAgainCallback;

	public GameObject alertDialog;
	public UnityEngine.UI.Text alertDialogCaption;
	public UnityEngine.UI.Text alertDialogButtonCaption;

	public GameObject waitOpponentDialog;
	public UnityEngine.UI.Text waitOpponentDialogText;
	
	public GameObject buyMoneyDialog;

	public GameObject shopDialog;

	public GameObject ratingDialog;

	public GameObject needMoreMoneyDialog;

	private Dialog _exitDialog;
	private Dialog _winDialog;
	private Dialog _loseDialog;
	private Dialog _alertDialog;
	private Dialog _waitOpponentDialog;
	private Dialog _buyMoneyDialog;
	private Dialog _shopDialog;
	private Dialog _ratingDialog;
	private Dialog _needMoreMoneyDialog;

	/// <summary>
	/// dialogs holds every wrapper and is what isShowing scans; openedDialogs holds only the open
	/// ones, the last being the topmost.
	/// </summary>
	private List<Dialog> dialogs = new List<Dialog>();
	private List<Dialog> openedDialogs = new List<Dialog>();

	/// <summary>
	/// Assigned in Start, so scripts that read it before this component's Start see null.
	/// </summary>
	public static Dialogs instance;
	
	void Start () {
		instance = this;
		dialogs.Add(_exitDialog = new Dialog(exitDialog));
		dialogs.Add(_winDialog = new Dialog(winDialog));
		dialogs.Add(_loseDialog = new Dialog(loseDialog));
		dialogs.Add(_alertDialog = new Dialog(alertDialog));
		dialogs.Add(_waitOpponentDialog = new Dialog(waitOpponentDialog));
		dialogs.Add(_buyMoneyDialog = new Dialog(buyMoneyDialog));
		dialogs.Add(_shopDialog = new Dialog(shopDialog));
		dialogs.Add(_ratingDialog = new Dialog(ratingDialog));
		dialogs.Add(_needMoreMoneyDialog = new Dialog(needMoreMoneyDialog));

		// The tip list must be filled before waitOpponentDialog_show, which indexes it.
		initWaitOpponentDialogTexts();
	}

	private void initWaitOpponentDialogTexts() {
		waitOpponentDialogTexts.Add("Совет:\nЕсли рядом находятся минимум две одноцветные бомбы, то их можно взорвать! Старайтесь взрывать как можно большие скопления одноцветных бомб.");
		waitOpponentDialogTexts.Add("Совет:\nДля использования аптечки просто перетащите её на поле с бомбами - это принесёт вам +14 дополнительных единиц жизни.");
		waitOpponentDialogTexts.Add("Совет:\nПеретащите динамит на поле и он взорвёт для вас 9 бомб любого цвета. Чем больше бомб вы взорвёте, тем ближе ваша победа!");
	}

	/// <summary>
	/// Returns true at the first wrapper that reports visible, and false when none does.
	/// </summary>
	public bool isShowing() {
		foreach(Dialog item in dialogs) {
			if(item.isShow()) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// With doCloseCallback false the dialog closes without firing the close callback given at
	/// opening. Game's try-again handlers rely on this so the start-screen callback does not run.
	/// </summary>
	public void closeCurrentDialog(bool doCloseCallback = true) {
		if(openedDialogs.Count > 0) {
			closeDialog(openedDialogs[openedDialogs.Count-1], doCloseCallback);
		}
	}

	/// <summary>
	/// closeCallback goes to the wrapper, which fires it on close unless closing is told not to.
	/// </summary>
	private void openDialog(Dialog dialog, Callback.Simple closeCallback = null) {
		// A dialog opened again while open moves to the top of the list.
		openedDialogs.Remove(dialog);
		openedDialogs.Add(dialog);
		dialog.show(closeCallback);
	}

	/// <summary>
	/// List.Remove on a dialog that is not in the list does nothing, so closing an already closed
	/// dialog is harmless here.
	/// </summary>
	private void closeDialog(Dialog dialog, bool doCloseCallback = true) {
		openedDialogs.Remove(dialog);
		dialog.close(doCloseCallback);
	}

	public void waitOpponentDialog_show(Callback.Simple waitOpponentDailog_cancelCallback) {
		waitOpponentDialogTextRandomize();
		openDialog(_waitOpponentDialog, waitOpponentDailog_cancelCallback);
		// The coroutine reschedules itself every 10 seconds until the dialog is no longer showing; one
		// still waiting from an earlier show stops.
		StopAllCoroutines();
		StartCoroutine(_waitOpponentDialogTextRandomize());
	}

	private List<string> waitOpponentDialogTexts = new List<string>();
	private int waitOpponentDialogTextsIndex;

	private void waitOpponentDialogTextRandomize() {
		// Random start tip in 0..Count-1, so two shows in a row can open on different tips.
		waitOpponentDialogTextsIndex = Random.Range(0, waitOpponentDialogTexts.Count);
		waitOpponentDialogText.text = waitOpponentDialogTexts[waitOpponentDialogTextsIndex];
	}

	private void waitOpponentDialogTextNext() {
		// Wraps to the first tip: with 3 tips, index 2 advances to 0.
		waitOpponentDialogTextsIndex = waitOpponentDialogTextsIndex < waitOpponentDialogTexts.Count - 1 ? waitOpponentDialogTextsIndex + 1 : 0;
		waitOpponentDialogText.text = waitOpponentDialogTexts[waitOpponentDialogTextsIndex];
	}

	/// <summary>
	/// Waits 10 s, then advances and reschedules only if the dialog is still visible; once it is
	/// hidden the chain ends.
	/// </summary>
	IEnumerator _waitOpponentDialogTextRandomize() {
		yield return new WaitForSeconds(10);
		if(_waitOpponentDialog.isShow()) {
			waitOpponentDialogTextNext();
			StartCoroutine(_waitOpponentDialogTextRandomize());
		}
	}

	public void waitOpponentDialog_hide() {
		// Closes without firing the cancel callback given at show, so closing from code does not
		// act like a user cancel.
		closeDialog(_waitOpponentDialog, false);
	}

	public void showExitDialog(string text, string exitText, Callback.Simple exitDailog_okCallback) {
		exitDialogText.text = text;
		exitDialogExitText.text = exitText;

		openDialog(_exitDialog);
		exitDialogOkCallback = exitDailog_okCallback;
	}

	public void exitDialogOkClick() {
		exitDialogOkCallback();
	}

	public void alert(string message, string buttonCaption = "oк") {
		openDialog(_alertDialog);

		alertDialogCaption.text = message;
		alertDialogButtonCaption.text = buttonCaption;
	}

	public void showWinDialog(bool isMultiplayer, bool isRate, Callback.Simple closeCallback) {
		openDialog(_winDialog, closeCallback);
		
		winDialogMultiplayerCaption.SetActive(isMultiplayer);
		// The button caption depends on isRate, which Game reads from Storage.
		winDialogBtnRateAndTellFriendsCaption.text = isRate ? "Показать друзьям!" : "Поставить 5 баллов =)";
	}
	
	public void showLoseDialog(Callback.Simple tryAgainCallback, Callback.Simple closeCallback) {
		openDialog(_loseDialog, closeCallback);
		this.loseBtnTryAgainCallback = tryAgainCallback;
	}
	
	public void loseBtnTryAgainClick() {
		loseBtnTryAgainCallback();
	}
	
	public void showBuyMoneyDialog() {
		openDialog(_buyMoneyDialog);
	}
	
	public void showShopDialog(Callback.Simple closeCallback) {
		openDialog(_shopDialog, closeCallback);
	}

	public void showRatingDialog() {
		openDialog(_ratingDialog);
	}

	public void showNeedMoreMoneyDialog() {
		openDialog(_needMoreMoneyDialog);
	}
}
