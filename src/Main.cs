using UnityEngine;

/// <summary>
/// Starts the game on the scene's main object: loads the settings and the profile, connects to the
/// game's server and switches between the start screen and a game.
/// </summary>
public class Main : MonoBehaviour {

	public static Main instance;
	/// <summary>
	/// Points the backend at this machine instead of the game's server.
	/// </summary>
	public static bool isLocal;

	public Game game;
	public Grid grid;
	public TopPanel topPanel;
	public StartPanel startPanel;
	public UserVO userVO;

	private const string STORE_URL = "https://play.google.com/store/apps/details?id=com.example.bombs";

	private Backend backend;

	void Start () {
		instance = this;
		Storage.load();
		userVO = new UserVO();
		GA.instance = GetComponent<GoogleAnalyticsV3>();
		game.init(grid, topPanel);
		showStartScreen();

		backend = new Backend();
		new AsyncCommandManager(backend);
		connect(null);
	}

	/// <summary>
	/// Connects and loads the profile by device id; with no server, the profile last stored.
	/// </summary>
	private void connect(Callback.Simple onConnected) {
		new CommandConnect(backend, delegate(Command command) {
			new CommandGetProfileByDevice(userVO, delegate(Command c) {
				onProfile(c);
				if(onConnected != null) {
					onConnected();
				}
			}, onCommandError).execute();
		}, delegate(Command command) {
			onCommandError(command);
			userVO.loadFromStorage();
		}).execute();
	}

	private void onProfile(Command command) {
		userVO.saveToStorage();
	}

	private void onCommandError(Command command) {
		Dialogs.instance.alert(command.error);
		GA.LogError("command", command.error);
	}

	public void getUserProfileById() {
		new CommandGetProfileById(userVO, onProfile, onCommandError).execute();
	}

	public void showStartScreen() {
		game.gameObject.SetActive(false);
		startPanel.gameObject.SetActive(true);
	}

	private void showGameScreen() {
		startPanel.gameObject.SetActive(false);
		game.gameObject.SetActive(true);
	}

	/// <summary>
	/// A single game against the AI on a fresh board; the player moves first.
	/// </summary>
	public void startGame() {
		game.hide();
		game.show();
		showGameScreen();
		game.start(false, true, string.Empty, string.Empty);
	}

	public void startMultiplayerGameClick() {
		if(backend.isConnected()) {
			requestMultiplayerGame();
		} else {
			connect(requestMultiplayerGame);
		}
	}

	private void requestMultiplayerGame() {
		game.hide();
		game.show();
		new CommandGetNewGame(game.saveGridToArray(), delegate(Command command) {
			CommandGetNewGame newGame = (CommandGetNewGame)command;
			if(newGame.result) {
				startMultiplayerGame(newGame.gridBallColors, newGame.status == UserVO.STATUS_IN_GAME_GO, newGame.opponentWin, newGame.opponentName);
			} else {
				Dialogs.instance.waitOpponentDialog_show(delegate() {
					new CommandExitNewGame(null, onCommandError).execute();
				});
			}
		}, onCommandError).execute();
	}

	private void startMultiplayerGame(int[] grid, bool isPlayerStep, int opponentWin, string opponentName) {
		game.loadFromArray(grid);
		game.show();
		showGameScreen();
		game.start(true, isPlayerStep, UserVO.getRating(opponentWin), opponentName);
	}

	/// <summary>
	/// The server's own messages, on the main thread.
	/// </summary>
	public void onReciveVO(ReciveVO reciveVO) {
		switch(reciveVO.doId) {
		case ReciveVO.START_GAME:
			ReciveStartGameVO startGameVO = (ReciveStartGameVO)reciveVO;
			Dialogs.instance.waitOpponentDialog_hide();
			startMultiplayerGame(startGameVO.grid, startGameVO.status == UserVO.STATUS_IN_GAME_GO, startGameVO.opponentWin, startGameVO.opponentName);
			break;
		case ReciveVO.OPPONENT_STEP:
			game.onMultiplayerOpponentStep((ReciveOpponentStepVO)reciveVO);
			break;
		case ReciveVO.STEP_TIMEOUT:
			game.onMultiplayerStepTimeout(reciveVO.status == UserVO.STATUS_IN_GAME_GO, ((ReciveStepTimeoutVO)reciveVO).gridStr);
			break;
		case ReciveVO.USER_WIN:
			game.multiplayerWin();
			break;
		}
	}

	public void sendMultiplayerStep(StepVO stepVO) {
		new CommandStep(delegate(Command command) {
			game.onMultiplayerStepComplete((CommandStep)command);
		}, onCommandError, stepVO).execute();
	}

	public void shopClick() {
		Dialogs.instance.showShopDialog(getUserProfileById);
	}

	/// <summary>
	/// An item for money from the shop, or a money pack; a refusal opens the need-more-money dialog.
	/// </summary>
	public void buyClick(int type) {
		new CommandBuy(userVO, type, delegate(Command command) {
			if(((CommandBuy)command).result) {
				onProfile(command);
			} else {
				Dialogs.instance.showNeedMoreMoneyDialog();
			}
		}, onCommandError).execute();
	}

	/// <summary>
	/// The daily or the regular bonus (Const.ACTION); one asked too early is refused.
	/// </summary>
	public void freeMoneyClick(int type) {
		new CommandAction(delegate(Command command) {
			CommandAction action = (CommandAction)command;
			if(!action.result) {
				Dialogs.instance.alert("Бонус ещё не готов");
				return;
			}
			userVO.money += action.incMoney;
			if(type == Const.ACTION.GET_FREE_MONEY_DAY) {
				userVO.freeMoneyDaySeconds = action.nextSeconds;
			} else {
				userVO.freeMoneyRegularSeconds = action.nextSeconds;
			}
			userVO.change();
		}, onCommandError, type).execute();
	}

	/// <summary>
	/// Until rated, opens the game's store page and remembers that; after that, shares the score.
	/// </summary>
	public void rateAndTellFriendsClick() {
		if(!Storage.isRate) {
			Storage.isRate = true;
			Storage.save();
			Application.OpenURL(STORE_URL);
		} else {
			Application.OpenURL("https://vk.com/share.php?url=" + STORE_URL + "&comment=" + game.getTellToFriendsValue());
		}
	}

	/// <summary>
	/// Called by the VK platform once it has signed the player in.
	/// </summary>
	public void vkLogin(int uid, string firstName, string lastName) {
		userVO.vkUID = uid;
		new CommandVKLogin(null, onCommandError, uid, firstName, lastName).execute();
	}

	public void checkOfferClick() {
		new HTTPCommandCheckCompleteOffer(userVO.id, userVO.vkUID, delegate(Command command) {
			if(((HTTPCommandCheckCompleteOffer)command).result) {
				getUserProfileById();
			} else {
				Dialogs.instance.alert("Задание ещё не выполнено");
			}
		}, onCommandError).execute();
	}

	public void exitGameClick() {
		Dialogs.instance.showExitDialog(game.isMultiplayer ? "Выйти из игры? Победа достанется сопернику." : "Выйти из игры?", "Выйти", onExitOk);
	}

	private void onExitOk() {
		Dialogs.instance.closeCurrentDialog();
		if(game.isMultiplayer) {
			new CommandExitGame(null, onCommandError).execute();
			game.multiplayerExit();
		} else {
			game.stop();
			showStartScreen();
		}
	}
}
