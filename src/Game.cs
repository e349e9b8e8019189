/*
 * Runs a match between two life bars over the bomb grid, against a simple local AI or a remote
 * opponent whose steps arrive through Main. Clicks go to bombClick, which asks the Grid to blow up
 * a group; the number of replacement bombs becomes damage. In single play that damage is applied
 * here after BOOM_ANIMATE_TIME; in multiplayer it is sent as a StepVO, and server replies set both
 * lives and the turn. A once-per-second coroutine counts a 7-second step timer down, then passes
 * the turn or locks clicks. Shop items (grenade, dynamite, life kit) are dragged onto the grid in
 * multiplayer only. init must run before start.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Game : MonoBehaviour {

	/// <summary>
	/// Seconds per step; endStep resets the countdown to this value.
	/// </summary>
	private const int STEP_TIME = 7;
	private const string STEP_TIME_COROUTINE = "STEP_TIME";

	public static Game instance;

	private Grid grid;
	/// <summary>
	/// isPlayerStep says whose turn it is; canClick additionally drops to false while the player's
	/// own step is being processed, so no second step is sent.
	/// </summary>
	public bool isPlayerStep;
	private TopPanel topPanel;
	
	private PlayerVO playerVO;
	private PlayerVO enemyVO;
	private int stepTimeOut;

	public bool isPlaying;
	public bool canClick;

	public bool isMultiplayer;
	
	private UserVO userVO;

	public Transform grenadePrefab;
	public Transform dinamitePrefab;
	public Transform lifePrefab;

	public UnityEngine.UI.Button[] shopItemButtons;
	/// <summary>
	/// The shop button hidden for the length of a drag; onEndDragShopItem shows it again.
	/// </summary>
	private UnityEngine.UI.Button draggingClickButton;

	public UnityEngine.UI.Image hintBG;
	public UnityEngine.UI.Text hintText;

	private bool isShowingPlayerNeedStepHint;
	/// <summary>
	/// Bombs picked once per hint showing and shaken on every later timer tick of the same turn.
	/// </summary>
	private List<Bomb> bombsPlayerNeedStepHint;

	public GameObject banner;
	public GameObject centerPanel;
	public bool isShowingSaveMessage;

	public void init(Grid grid, TopPanel topPanel) {
		instance = this;
		
		this.grid = grid;
		this.topPanel = topPanel;
		grid.init(8, 10);

		playerVO = new PlayerVO("Я", 100);
		enemyVO = new PlayerVO("Cоперник", 100);
		
		userVO = Main.instance.userVO;
		
		hideBanner();
		hideSaveMessage();
	}
	
	public void show() {
		grid.show();
	}
	
	public void hide() {
		grid.hide();
	}

	public void start(bool isMultiplayer, bool isPlayerStep, string opponentRating, string opponentName) {
		this.isMultiplayer = isMultiplayer;

		isPlaying = true;
		// Single play always opens on the player's turn; multiplayer takes the turn from the
		// caller.
		canClick = this.isPlayerStep = !isMultiplayer ? true : isPlayerStep;
		stepTimeOut = STEP_TIME;

		// Stops coroutines left from a previous match (timer, AI turn, banner delay) before the
		// new timer starts.
		StopAllCoroutines();
		
		playerVO.livePercent = 100;
		enemyVO.livePercent = 100;
		playerVO.userName = "я " + UserVO.getRating(Main.instance.userVO.multWin);

		enemyVO.userName = opponentName != string.Empty ? opponentName : "противник";
		topPanel.stepByEnemyTitle = enemyVO.userName;

		// The rating is appended after stepByEnemyTitle was set, so the turn label shows the name
		// without the rating.
		if(opponentRating != string.Empty)
			enemyVO.userName += " " + opponentRating;

		topPanel.invalidatePlayer(playerVO);
		topPanel.invalidateEnemy(enemyVO);
		topPanel.invalidateStepBy(isPlayerStep);
		StartCoroutine(onTimeUpdate());

		foreach(UnityEngine.UI.Button item in shopItemButtons) {
			// Shop items are usable only in multiplayer; beginDragShopItem enforces the same rule
			// with a hint.
			item.interactable = isMultiplayer;
		}
		
		hideHint();
		hideBanner();
		hideSaveMessage();
	}

	public int[] saveGridToArray() {
		return grid.saveToArray();
	}

	public bool loadFromArray(int[] value) {
		return grid.loadFromArray(value);
	}

	public void stop() {
		isPlaying = false;
		StopAllCoroutines();
	}
	
	/// <summary>
	/// Single-play timeout: the turn flips, and if it now belongs to the AI its coroutine starts;
	/// endStep restarts the countdown either way.
	/// </summary>
	private void onStepTimeOut() {
		isPlayerStep = !isPlayerStep;
		if(!isPlayerStep) {
			aiStep();
		}
		endStep();
	}

	public void bombClick(Bomb bomb, List<int> cacheAddedBombs) {
		if(!isPlaying || Dialogs.instance.isShowing())
			return;

		if(checkIsPlayerStep()
		   && canClick
		   && bomb.isActive) {
			
			List<int> addedBombs;
			// Only a successful blast becomes a step; the StepVO records the clicked cell, the
			// colours of the new bombs and a grid snapshot.
			if(grid.bombBoom(bomb, out addedBombs, cacheAddedBombs)) {
				StepVO stepVO = new StepVO(StepVO.TYPE_BOOM, bomb.xIndex, bomb.yIndex, addedBombs, grid.saveToArray());
				onStepPlayer(addedBombs, stepVO);
			}
		}
	}

	private bool checkIsPlayerStep() {
		if(!isPlayerStep) {
			showHint("Ход соперника");
			// Invoke calls hideHint by name after 3 seconds.
			Invoke("hideHint", 3);
		}

		return isPlayerStep;
	}

	private void onStepPlayer(List<int> addedBombs, StepVO stepVO) {
		// Single play restores canClick at the end of the AI's turn; multiplayer restores it in
		// the server reply.
		canClick = false;
		if(!isMultiplayer) {
			StartCoroutine(onAnimatePlayerBoomBomb(addedBombs.Count));
		} else {
			Main.instance.sendMultiplayerStep(stepVO);
		}
	}

	public void onMultiplayerStepComplete(CommandStep command) {
		// After its own step the player keeps the turn only when the server status is
		// STATUS_IN_GAME_GO.
		canClick = isPlayerStep = command.status == UserVO.STATUS_IN_GAME_GO;
		StartCoroutine(onAnimateMultiplayerBoomBomb(command, command.status == UserVO.STATUS_WIN));
	}
	
	private void multiplayerEndLevel() {
		stop();
		// Higher life wins; a tie shows the lose dialog.
		if(playerVO.livePercent > enemyVO.livePercent) {
			Dialogs.instance.showWinDialog(isMultiplayer, Storage.isRate, onDialogOkClick);
		} else {
			Dialogs.instance.showLoseDialog(onMultiiplayerLoseDialogTryAgainClick, onDialogOkClick);
		}

		Main.instance.getUserProfileById();
	}

	public void multiplayerWin() {
		// Setting the enemy's life to 0 makes the comparison in multiplayerEndLevel choose the win
		// dialog.
		enemyVO.livePercent = 0;
		multiplayerEndLevel();
	}

	public void multiplayerExit() {
		stop();
		onDialogOkClick();
	}

	private void onMultiiplayerLoseDialogTryAgainClick() {
		Dialogs.instance.closeCurrentDialog(false);
		Main.instance.showStartScreen();
		Main.instance.startMultiplayerGameClick();
	}

	private void onSingleLoseDialogTryAgainClick() {
		Dialogs.instance.closeCurrentDialog(false);
		Main.instance.startGame();
	}

	private void onDialogOkClick() {
		StartCoroutine(_onDialogOkClick());
	}

	IEnumerator _onDialogOkClick() {
		showSaveMessage();
		showBanner();
		// The save message and banner stay for 8 seconds before the profile refresh and return to
		// the start screen.
		yield return new WaitForSeconds(8);
		hideBanner();
		hideSaveMessage();
		Main.instance.getUserProfileById();
		Main.instance.showStartScreen();
	}
	
	IEnumerator onAnimateMultiplayerBoomBomb(CommandStep command, bool isEndLevel) {
		yield return new WaitForSeconds(Bomb.BOOM_ANIMATE_TIME);

		playerVO.livePercent = command.percent;
		enemyVO.livePercent = command.opponentPercent;

		topPanel.invalidatePlayer(playerVO);
		topPanel.invalidateEnemy(enemyVO);

		topPanel.invalidateStepBy(isPlayerStep);

		if(!isEndLevel) {
			endStep();
		} else {
			print("WIN!!!");
			multiplayerEndLevel();
		}
	}

	public void onMultiplayerStepTimeout(bool isPlayerStep, string serverGridStr) {
		this.isPlayerStep = isPlayerStep;
		canClick = isPlayerStep;
		endStep();

		// Both grids are compared as serialised strings; on a mismatch the server's grid replaces
		// the local one and is redrawn.
		if(!Utils.intArrayToStr(grid.saveToArray()).Equals(serverGridStr)) {
			showHint("Ой, случайная флуктуация!");
			grid.hide();
			grid.loadFromArray(Utils.strToIntArray(serverGridStr));
			grid.show();
		}
	}
	
	public void onMultiplayerOpponentStep(ReciveOpponentStepVO command) {
		StartCoroutine(_onMultiplayerOpponentStep(command, command.status == UserVO.STATUS_LOSE));
	}

	IEnumerator _onMultiplayerOpponentStep(ReciveOpponentStepVO command, bool isEndLevel) {
		List<int> addedBombs;

		// The click is replayed with the server's new colours so both grids refill alike. Grenade
		// and dynamite steps blow up the listed cells, and a life step changes no cells.
		if(command.stepVO.type == StepVO.TYPE_BOOM) {//обычный взрыв
			Bomb b = grid.getBomb(command.stepVO.bombX, command.stepVO.bombY);
			grid.bombBoom(b, out addedBombs, command.stepVO.newBombsColorIndex);
		} else if(command.stepVO.type == StepVO.TYPE_GRENADE || command.stepVO.type == StepVO.TYPE_DINAMITE) {
			List<Bomb> bombs = new List<Bomb>();
			foreach(IntVector2 item in command.stepVO.boomBombsXY) {
				bombs.Add(grid.getBomb(item.x, item.y));
			}
			grid.boomBombs(bombs, out addedBombs, command.stepVO.newBombsColorIndex);
		}

		if(command.stepVO.type != StepVO.TYPE_BOOM) {
			if(command.stepVO.type == StepVO.TYPE_INC_LIFE) {
				Utils.vibrate();
			}
			
			// shopItemButtons must be ordered by item type id starting at 1, the same mapping
			// beginDragShopItem uses.
			iTween.ShakeRotation(shopItemButtons[command.stepVO.type - 1].gameObject
			                     , iTween.Hash("z", 10, "time", 1f, "easeType", "linear"));
		}

		yield return new WaitForSeconds(Bomb.BOOM_ANIMATE_TIME);
		
		playerVO.livePercent = command.percent;
		enemyVO.livePercent = command.opponentPercent;

		topPanel.invalidatePlayer(playerVO);
		topPanel.invalidateEnemy(enemyVO);

		topPanel.invalidateStepBy(isPlayerStep);
		
		// The opponent's step hands the turn back to the player.
		isPlayerStep = true;
		canClick = true;
		
		if(!isEndLevel) {
			endStep();
		} else {
			print("LOSE!!!");
			multiplayerEndLevel();
		}
	}

	/// <summary>
	/// One percent of enemy life per replacement bomb: a 5-bomb blast takes 100 to 95, and the
	/// result is clamped at 0.
	/// </summary>
	IEnumerator onAnimatePlayerBoomBomb(int decLife) {
		yield return new WaitForSeconds(Bomb.BOOM_ANIMATE_TIME);
		
		enemyVO.livePercent -= decLife;
		if(enemyVO.livePercent < 0)
			enemyVO.livePercent = 0;
		topPanel.invalidateEnemy(enemyVO);

		// checkEndLevel returns true while both players are alive, so the AI turn starts only if
		// the game goes on.
		if(checkEndLevel()) {
			if(!isMultiplayer) {
				aiStep();
			}

			isPlayerStep = false;
			endStep();
		}
	}

	private void endStep() {
		stepTimeOut = STEP_TIME;
		topPanel.invalidateTime(stepTimeOut);
		topPanel.invalidateStepBy(isPlayerStep);
		hideHint();
	}

	private void aiStep() {
		StartCoroutine(onAIStep());
	}

	/// <summary>
	/// Returns true while both lives are above zero. Otherwise it stops play, shows the win dialog
	/// if the player has more life and the lose dialog if not (a tie loses), and returns false.
	/// </summary>
	private bool checkEndLevel() {
		if(playerVO.livePercent <= 0 || enemyVO.livePercent <= 0) {
			isPlaying = false;
			if(playerVO.livePercent > enemyVO.livePercent) {
				Dialogs.instance.showWinDialog(isMultiplayer, Storage.isRate, Main.instance.showStartScreen);
			} else {
				Dialogs.instance.showLoseDialog(onSingleLoseDialogTryAgainClick, Main.instance.showStartScreen);
			}
			return false;
		}
		return true;
	}

	IEnumerator onAIStep() {
		// The AI waits 2 seconds before it acts.
		yield return new WaitForSeconds(2);//ai думает

		List<Bomb> bombs = grid.findBombsWithMaxOneColorBombs();
		// The AI picks at random among the grid's candidates. With none it does nothing, and the
		// step timer later hands the turn back.
		if(bombs.Count > 0) {
			int resIdx = Random.Range(0, bombs.Count);
			Bomb bomb = bombs[resIdx];
			List<int> addedBombs;
			grid.bombBoom(bomb, out addedBombs);

			yield return new WaitForSeconds(Bomb.BOOM_ANIMATE_TIME);

			// The same damage rule as the player's: one percent per replacement bomb, clamped at
			// 0.
			playerVO.livePercent -= addedBombs.Count;
			if(playerVO.livePercent < 0)
				playerVO.livePercent = 0;
			topPanel.invalidatePlayer(playerVO);
			
			isPlayerStep = true;
			canClick = true;

			endStep();
			checkEndLevel();
		} else {
			print("onAIStep.bombs.Count==0");
		}
	}

	public void grenadeClick() {
		beginDragShopItem(grenadePrefab, StepVO.TYPE_GRENADE, userVO.itemGrenade);
	}

	public void dinamiteClick() {
		beginDragShopItem(dinamitePrefab, StepVO.TYPE_DINAMITE, userVO.itemDinamite);
	}

	public void lifeClick() {
		beginDragShopItem(lifePrefab, StepVO.TYPE_INC_LIFE, userVO.itemIncLife);
	}

	private void beginDragShopItem(Transform prefab, int id, int count) {
		// Checks run in order: turn, game running, multiplayer, then stock; each failure shows a
		// hint and starts no drag.
		if(!checkIsPlayerStep() || !isPlaying)
			return;
		
		if(!isMultiplayer) {
			showHint("Это для игры с человеком");
			return;
		}

		if(count <= 0) {
			showHint("Можно получить на складе!");
			Invoke("hideHint", 3);
			return;
		}

		showHint("Перетащите на поле!");

		// Hides the clicked button so the item seems to leave it; onEndDragShopItem gets the bomb
		// it was dropped on, or null.
		draggingClickButton = shopItemButtons[id - 1];
		draggingClickButton.gameObject.SetActive(false);

		Transform item = Instantiate(prefab, new Vector2(), dinamitePrefab.rotation) as Transform;
		item.parent = transform;
		Dragging dragging = new Dragging(item, id, null, onEndDragShopItem);
		CameraController.dragging = dragging;
	}

	private void onEndDragShopItem(Dragging dragging, Bomb bomb) {
		Destroy(dragging.ui.transform.gameObject);
		CameraController.dragging = null;

		draggingClickButton.gameObject.SetActive(true);

		hideHint();

		// A drop off the grid uses no item and sends no step.
		if(bomb != null) {
			List<Bomb> boomBombs = new List<Bomb>();
			List<int> addedBombs = new List<int>();
			if(dragging.id != StepVO.TYPE_INC_LIFE) {
				boomBombs = bomb.getShopItemBoomBomb(dragging.id);
				grid.boomBombs(boomBombs, out addedBombs, null);
				if(dragging.id == StepVO.TYPE_GRENADE) {
					userVO.itemGrenade--;
				} else if(dragging.id == StepVO.TYPE_DINAMITE) {
					userVO.itemDinamite--;
				}
			} else {
				// The life kit adds 14 percent to the player's life and blows up no cells, so
				// addedBombs stays empty and the step deals no damage.
				playerVO.livePercent += 14;
				topPanel.invalidatePlayer(playerVO);

				userVO.itemIncLife--;
				Utils.vibrate();
			}

			userVO.change();

			StepVO stepVO = new StepVO(dragging.id
				, bomb.xIndex
				, bomb.yIndex
				, addedBombs, grid.saveToArray());
			// Hit cells are stored as a string; for the life kit an empty list is used.
			stepVO.boomXY = StepVO.getStrBombsPos(boomBombs);

			onStepPlayer(addedBombs, stepVO);
		}
	}

	/// <summary>
	/// Ticks once per second and pauses while the grid animates or a dialog is open. From 7 the
	/// counter reaches 0 after seven ticks, and the eighth tick ends any drag. Single play then
	/// passes the turn; multiplayer only locks clicks until the server's timeout reply.
	/// </summary>
	IEnumerator onTimeUpdate() {
		while(isPlaying) {
			if(!grid.isBoomAnimating && !Dialogs.instance.isShowing()) {
				topPanel.invalidateTime(stepTimeOut);

				if(stepTimeOut <= 0) {
					Dragging.currentDraggingEndDrag();
					if(!isMultiplayer) {
						onStepTimeOut();
					} else {
						canClick = false;
					}
				} else {
					stepTimeOut--;
					showPlayerNeedStepHintIfNeed();
				} 
			}

			yield return new WaitForSeconds(1);
		}
	}

	private void showHint(string s) {
		hintBG.gameObject.SetActive(true);
		hintText.text = s;
	}

	private void hideHint() {
		hintBG.gameObject.SetActive(false);
	}

	private void hidePlayerNeedStepHint() {
		isShowingPlayerNeedStepHint = false;
		hideHint();
	}

	private void showBanner() {
		banner.SetActive(true);
		banner.GetComponent<AdMobPlugin>().Show();
	}

	private void hideBanner() {
		banner.SetActive(false);
		banner.GetComponent<AdMobPlugin>().Hide();
	}

	private void showSaveMessage() {
		centerPanel.SetActive(true);
		isShowingSaveMessage = true;
	}

	private void hideSaveMessage() {
		centerPanel.SetActive(false);
		isShowingSaveMessage = false;
	}

	private void showPlayerNeedStepHintIfNeed() {
		// The hint fires on the player's turn once fewer than 3 seconds remain: from 7 the counter
		// first drops to 2 on the fifth tick.
		if(isPlayerStep && stepTimeOut < 3) {
			if(!isShowingPlayerNeedStepHint) {
				isShowingPlayerNeedStepHint = true;
				showHint("нажмите на бомбочки");
				// Clearing the flag after 3 seconds lets a later tick choose new hint bombs.
				Invoke("hidePlayerNeedStepHint", 3);

				bombsPlayerNeedStepHint = grid.findRandomOneColorBombs();
			}

			foreach(Bomb item in bombsPlayerNeedStepHint) {
				item.bzzAnimate();
			}
		}
	}

	/// <summary>
	/// Both lives as "player:enemy", for example "64:0".
	/// </summary>
	public string getTellToFriendsValue() {
		return playerVO.livePercent + ":" + enemyVO.livePercent;
	}
}
