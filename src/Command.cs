/*
 * Wraps each request to the server as a command object that reports back through onComplete or
 * onError callbacks. BaseDoCommand and HTTPCommandCheckCompleteOffer post over HTTP from a
 * coroutine on Main.instance, and each is guarded by its own static isLock, so only one request of
 * that class runs at a time. Socket commands derive from BaseBackendSocketCommand: execute hands
 * them to AsyncCommandManager, which sends the JSON from getSendString through Backend and keeps
 * one command pending. It matches each reply by its do id and queues unmatched messages as
 * ReciveVO for Main. AsyncCommand defers every completion and error through Invoker.instance, so
 * the callbacks run later, outside the socket callback.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

using Object = System.Object;

using System.Security.Cryptography;

/// <summary>
/// Base for all commands. execute runs onExecute, and the subclass ends by calling commandComplete
/// or commandError, each of which invokes its callback only if one was given.
/// </summary>
public abstract class Command
{
	public delegate void CommandCompleteCallback();
	
	public delegate void CommandErrorCallback( int errorId, string error);
	
	public delegate void CommandCallback(Command command);
	
	private CommandCallback onComplete;
	
	private CommandCallback onError;
	
	public string error;
	
	public int errorId;
	
	public abstract void onExecute();
	
	public Command(CommandCallback onComplete, CommandCallback onError)
	{
		this.onComplete = onComplete;
		
		this.onError = onError;
	}
	
	public virtual void execute() {
		
		onExecute();
		
	}
	
	protected virtual void commandComplete()
	{
		if (onComplete != null) {
			
			onComplete(this);
			
		}
	}
	
	/// <summary>
	/// error and errorId are stored before the callback, so the callback can read them from the
	/// command it receives.
	/// </summary>
	protected virtual void commandError(int errorId, string error)
	{
		this.error = error;
		
		this.errorId = errorId;
		
		if (onError != null)
		{
			onError(this);
		}
	}
	
}


public abstract class BaseDoCommand : Command
{
	public delegate void RequestCallback(string str);
	
	public const int GET_PROFILE_BY_DEVICE = 0;
	
	public static readonly int ERROR_LOCKED = Utils.GetNextID();

	public static readonly int ERROR_READ_DATA = Utils.GetNextID();
	
	public static readonly int ERROR_ON_CONNECT = Utils.GetNextID();
	
	public float t;

	/// <summary>
	/// Static on the abstract class, so every BaseDoCommand subclass shares one flag. While any
	/// request is out, the next execute fails at once with ERROR_LOCKED.
	/// </summary>
	public static bool isLock = false;

	private int doID;

	protected  abstract void onParseJSON(JSONObject json);

	public BaseDoCommand(int doID, CommandCallback onComplete, CommandCallback onError) : base(onComplete, onError)
	{
		this.doID = doID;
	}
	
	protected virtual void setPostParams(Dictionary<String, String> list)
	{}

	public override void onExecute()
	{

		if (isLock)
		{
			commandError(ERROR_LOCKED, "Подождите немного");
			
			return;
		}

		isLock = true;

		// The query carries Time.time as r and the request kind as do. The POST body holds the
		// parameters' JSON in data, and in hash the Utils.Md5Sum of that JSON with a fixed suffix
		// appended.
		string url = "http://game.example/app_bubble/bubble.php?r=";
		
		url = url + Time.time + "&do=" + doID;
		
		Dictionary<String, String> list = new Dictionary<String, String>();

		list.Add("t", Time.time.ToString());
		
		// Subclasses add their own fields after "t" here.
		setPostParams(list);

		string jsonData = "" + new JSONObject(list);

		string hash = Utils.Md5Sum(""+jsonData+"--*------");
		
		UnityEngine.Debug.Log(jsonData);
		
		WWWForm form = new WWWForm();
		
		form.AddField( "hash", hash );
		
		form.AddField( "data", jsonData );
		
		UnityEngine.Debug.Log(jsonData.Length);
		
		WWW www = new WWW(url, form);

		Main.instance.StartCoroutine( WaitingForResponse ( www, parseResponse ) );
	}
	
	private void parseResponse(String text)
	{
		UnityEngine.Debug.Log("response:"+text);

		try {
			// The last 32 characters of the reply are cut off before parsing, and the result is
			// read from field "r". A reply shorter than 32 characters throws and ends as
			// ERROR_READ_DATA.
			String str = text.Substring(0, text.Length-32);

			JSONObject responseObject = new JSONObject(str);

			JSONObject resultObject = responseObject.GetField("r");

			onParseJSON(resultObject);

				// This call sits inside the try, so an exception thrown by the onComplete callback
				// is also caught and reported as ERROR_READ_DATA through onError.
				commandComplete();

		} catch (Exception e){
			
			
			
			commandError(ERROR_READ_DATA, "Ошибка при считывании данных");
			
			UnityEngine.Debug.Log(""+e.ToString());
		}
		

	}
	
	public IEnumerator WaitingForResponse ( WWW www, RequestCallback callback ) 
	{
		t = Time.time;
		yield return www;
		isLock = false;
		t = Time.time - t;
		// check for errors
		if (www.error == null)
		{
			UnityEngine.Debug.Log("Successful.");
			callback(www.text);
		} else {
			
			commandError(ERROR_ON_CONNECT, "Ошибка соединения:"+www.error);
			UnityEngine.Debug.Log("Failed.");
		}    
		
		www.Dispose();
		www = null;
		
	}

	/// <summary>
	/// Parses the field's string form with Convert.ToInt32. Non-numeric text throws
	/// FormatException, which parseResponse turns into ERROR_READ_DATA.
	/// </summary>
	protected int getJsonInt(JSONObject json, String aField){


		return Convert.ToInt32(json.GetField(aField).str);
		
	}


}

/// <summary>
/// Sends the device identifier as device_id and reads user_id, money and win as integers from the
/// "r" object.
/// </summary>
public class DoHTTPCommandGetProfileByDevice : BaseDoCommand
{
	
	public int user_id;
	
	public int money;

	public int win;
	
	public DoHTTPCommandGetProfileByDevice(CommandCallback onComplete, CommandCallback onError) : base(GET_PROFILE_BY_DEVICE, onComplete, onError)
	{

	}

	protected override void setPostParams(Dictionary<String, String> list)
	{
		
		list.Add("device_id", SystemInfo.deviceUniqueIdentifier);
		
	}

	protected override void onParseJSON(JSONObject json)
	{
		
		user_id = getJsonInt(json, "user_id");
		
		money = getJsonInt(json, "money");
		
		win = getJsonInt(json, "win");
	}
	

}


/// <summary>
/// Same request flow as BaseDoCommand, but as a plain GET with userId and vk_uid in the query and
/// its own isLock. The reply is parsed whole, without trimming, for the result flag.
/// </summary>
public class HTTPCommandCheckCompleteOffer : Command
{
	public const int GET_PROFILE_BY_DEVICE = 0;
	
	public delegate void RequestCallback(string str);
	
	public static readonly int ERROR_LOCKED = Utils.GetNextID();
	
	public static readonly int ERROR_READ_DATA = Utils.GetNextID();
	
	public static readonly int ERROR_ON_CONNECT = Utils.GetNextID();

	/// <summary>
	/// A separate static from BaseDoCommand.isLock, so this request and a BaseDoCommand request do
	/// not block each other.
	/// </summary>
	public static bool isLock = false;

	private int userId;
	
	private int vk_uid;
	
	public bool result;
	

	public HTTPCommandCheckCompleteOffer(int userId, int vk_uid, Command.CommandCallback onComplete, Command.CommandCallback onError) : base(onComplete, onError)
	{
		this.userId = userId;
		
		this.vk_uid = vk_uid;
	}
	
	protected virtual void setPostParams(Dictionary<String, String> list)
	{}

	protected void onParseJSON(JSONObject json)
	{
		
		result = Utils.getJsonBoolFromInt(json, "result");
		
	}
	
	public override void onExecute()
	{


		
		if (isLock)
		{
		
			commandError(ERROR_LOCKED, "Подождите немного!");
			
			return;
		}

		isLock = true;

		string url = (Main.isLocal ? "http://127.0.0.1:8001" : "http://game.example") + "/app_bubble/lead.php?r=";
		
		url = url + Time.time + "&do=1&user_id="+userId+"&vk_uid="+vk_uid;
		
		Dictionary<String, String> list = new Dictionary<String, String>();
		
		list.Add("t", Time.time.ToString());
		
		
		setPostParams(list);
		
		WWW www = new WWW(url);

		Main.instance.StartCoroutine( WaitingForResponse ( www, parseResponse ) );
	}
	
	private void parseResponse(String text)
	{
		UnityEngine.Debug.Log("response:"+text);
		
		try {
			
			JSONObject responseObject = new JSONObject(text);
			
			onParseJSON(responseObject);

			commandComplete();
			

			
		} catch (Exception e){
			
			
			
			commandError(ERROR_READ_DATA, "Ошибка при считывании данных");
			
			UnityEngine.Debug.Log(""+e.ToString());
		}
	

	}
	
	public IEnumerator WaitingForResponse ( WWW www, RequestCallback callback ) 
	{
		yield return www;
		isLock = false;

		// check for errors
		if (www.error == null)
		{
			callback(www.text);
		} else {
			
			commandError(ERROR_ON_CONNECT, "Ошибка соединения:"+www.error);
			UnityEngine.Debug.Log("Failed.");
		}    
		
		www.Dispose();
		www = null;
		
	}
	
	protected int getJsonInt(JSONObject json, String aField){
		
		
		return Convert.ToInt32(json.GetField(aField).str);
		
	}
	
	
}

/// <summary>
/// Runs a small state machine. The status is stoped, then executing while the work runs, then
/// waitAsyncExecInGUI once a result is known, and back to stoped when finishAsynchCommand runs. A
/// second execute before that point throws.
/// </summary>
public abstract class AsyncCommand : Command
{
	private enum AsyncStatus
	{
		stoped = 0,
		
		executing,
		
		waitAsyncExecInGUI
	}

	private AsyncStatus asyncStatus;

	private bool isAsynchResultComplete;

	public AsyncCommand(Command.CommandCallback onComplete, Command.CommandCallback onError) : base(onComplete, onError)
	{}

	public override void execute()
	{
		if (!canExecute())
		{
			throw new Exception("AsyncCommand уже запущен");
		}

		asyncStatus = AsyncStatus.executing;

		onExecute();

	}

	protected abstract void onAsynchCommandFinish();

	public bool canExecute()
	{
		return asyncStatus == AsyncStatus.stoped;

	}

	/// <summary>
	/// Records the outcome and hands finishAsynchCommand to Invoker.instance instead of calling the
	/// callbacks here, because this may run inside a socket completion.
	/// </summary>
	protected override void commandComplete()
	{
		asyncStatus = AsyncStatus.waitAsyncExecInGUI;
		
		isAsynchResultComplete = true;
		
		Invoker.instance.Add(finishAsynchCommand);
	}
	
	/// <summary>
	/// The error is stored now because finishAsynchCommand passes these fields to the base
	/// commandError later.
	/// </summary>
	protected override void commandError(int errorId, string error)
	{
		asyncStatus = AsyncStatus.waitAsyncExecInGUI;
		
		isAsynchResultComplete = false;
		
		this.error = error;
		
		this.errorId = errorId;
		
		Invoker.instance.Add(finishAsynchCommand);
	}
	
	/// <summary>
	/// The status returns to stoped before the callbacks run, so a callback can execute the same
	/// command again. onAsynchCommandFinish runs before either callback.
	/// </summary>
	private void finishAsynchCommand()
	{
		asyncStatus = AsyncStatus.stoped;
		
		onAsynchCommandFinish();
		
		if (isAsynchResultComplete)
		{
			base.commandComplete();
		}else
		{
			base.commandError(errorId, error);
		}

	}
}

/// <summary>
/// Connects socket commands to Backend. The constructor takes over Backend's send and receive
/// handlers and publishes itself as instance, which BaseBackendSocketCommand.onExecute relies on.
/// </summary>
public class AsyncCommandManager
{
	private Backend backend;
	
	/// <summary>
	/// Only one command is tracked, and execute replaces any command still waiting.
	/// </summary>
	private BaseBackendSocketCommand currentSendCommand;
	
	public static AsyncCommandManager instance;

	private Queue<ReciveVO> recives;

	public AsyncCommandManager(Backend backend)
	{
		this.backend = backend;
		
		instance = this;

		recives = new Queue<ReciveVO>();
		
		backend.onSendCompleteHandler = onSendComplete;
		
		backend.onSendErrorHandler = onSendError;
		
		backend.onReciveCompleteHandler = onReciveComplete;
		
		backend.onReciveErrorHandler = onReciveError;
	}
	
	public void execute(BaseBackendSocketCommand command)
	{
		currentSendCommand = command;
		
		backend.sendMessage(command.getSendString());
		
	}
	
	/// <summary>
	/// A SendOnly command finishes as soon as its bytes are sent. A TwoWay command stays pending
	/// until a reply with its do id arrives.
	/// </summary>
	private void onSendComplete()
	{
		if (currentSendCommand != null && currentSendCommand.isTypeSendOnly())
		{
			currentSendCommand.sendComplete();
			
			currentSendCommand = null;
		}
		
		UnityEngine.Debug.Log("AsyncCommandManager.onSendComplete");
	}
	
	public void breakCurrent(){
		
		currentSendCommand.finishWithError(-1, "операция прерванна");
		
		currentSendCommand = null;
	}
	
	private void onSendError(int errorId, string error)
	{
		
		UnityEngine.Debug.Log("AsyncCommandManager.onSendError");
		
		currentSendCommand.finishWithError(errorId, error);
		
		currentSendCommand = null;
	}
	
	private void onReciveComplete(String value)
	{	
		// A message of exactly "10^" is answered by sending "10" and is not passed on.
		if (value.Equals("10^"))
		{
			backend.sendMessage("10");
			
			return;
		}

		UnityEngine.Debug.Log("AsyncCommandManager.onReciveComplete:"+value);

		if (currentSendCommand != null)
		{
			// A reply for the pending command completes it. Any other message, or any message that
			// arrives while nothing is pending, becomes a ReciveVO for Main.
			if (ReciveVO.getDoID(value) == currentSendCommand.getDoID())
			{
				currentSendCommand.completeReciveString(value);
				
				currentSendCommand = null;
				
				return;
			}
			else
			{
				UnityEngine.Debug.Log("WARNING!!!messageNotForCommand:" + currentSendCommand.getDoID());
			}
		}
		
		ReciveVO reciveVO = ReciveVO.createByMessage(value);

		if (reciveVO != null)
		{
			addReciveVO(reciveVO);

			// The item is queued first, then execReciveVO is scheduled through Invoker.instance,
			// so Main handles it outside the socket completion.
			Invoker.instance.Add(execReciveVO);
		}
		else
		{
			UnityEngine.Debug.Log("Error on load ReciveVO");
		}
	}

	public void addReciveVO(ReciveVO value)
	{
		// The lock is needed because socket completions run on thread pool threads while
		// execReciveVO drains the queue from elsewhere.
		lock(recives)
		{
			recives.Enqueue(value);
		}

	}

	/// <summary>
	/// Delivers every queued item in arrival order, then clears the queue. When several scheduled
	/// calls pile up, the first one handles all items and the rest find the queue empty.
	/// </summary>
	private void execReciveVO()
	{
		if (recives.Count > 0)
		{
			lock(recives)
			{
				foreach(ReciveVO reciveVO in recives)
				{
					Main.instance.onReciveVO(reciveVO);
				}
				
				recives.Clear();
			}
		}
	}
	
	private void onReciveError(int errorId, string error)
	{
		UnityEngine.Debug.Log("AsyncCommandManager.onReciveError");
		
		// Only a pending command is failed; a receive error with nothing pending is only logged.
		if (currentSendCommand != null)
		{
			currentSendCommand.finishWithError(errorId, error);
			
			currentSendCommand = null;
		}
	}
}

public abstract class BaseBackendSocketCommand : AsyncCommand
{
	
	
	/// <summary>
	/// Request kinds, sent as "do" and compared against the do id of each reply.
	/// </summary>
	public const int GET_PROFILE_BY_DEVICE = 0;
	
	public const int GET_NEW_GAME = 1;
	
	public const int EXIT_NEW_GAME = 2;
	
	public const int USER_STEP = 5;
	
	public const int BUY = 6;
	
	public const int ACTION = 7;
	
	public const int EXIT_GAME = 8;

	public const int VK_LOGIN = 9;
	
	public const int GET_PROFILE_BY_ID = 10;
	
	public static readonly int ERROR_READ_DATA = Utils.GetNextID();
		
	public delegate void CommandReciveCallback(String value);
	
	/// <summary>
	/// TwoWay commands finish on the matching reply; SendOnly commands finish when the send
	/// completes.
	/// </summary>
	public enum Type
	{
		TwoWay = 0,
		SendOnly = 1
	}
	
	public float t;

	private int doID;

	private Type type;
	
	public  BaseBackendSocketCommand(Type type, int doID, CommandCallback onComplete, CommandCallback onError) : base(onComplete, onError) 
	{
		this.type = type;

		this.doID = doID;


	}

	virtual protected void onSendJSONParams(JSONObject json)
	{
	}

	virtual protected void onReciveJSONParams(JSONObject json)
	{
	}


	

	public int getDoID()
	{
		return doID;
	}

	public bool isTypeTwoWay()
	{
		return this.type == Type.TwoWay;
	}
	
	public bool isTypeSendOnly()
	{
		return this.type == Type.SendOnly;
	}
	
	public override void onExecute()
	{
		t = Time.time;
		
		AsyncCommandManager.instance.execute(this);

		
	}
	
	/// <summary>
	/// Builds the JSON in a fixed order: "do" first, then the subclass fields from
	/// onSendJSONParams, then "t" with the current Time.time as a string.
	/// </summary>
	public string getSendString()
	{
		JSONObject json = new JSONObject();

		json.AddField("do", doID);
		
		onSendJSONParams(json);

		json.AddField("t", Time.time.ToString());
		
		return ""+json;
	}
	
	public  void completeReciveString(String value)
	{

		parseResponse(value);
	}
	
	public void sendComplete()
	{
		if (isTypeSendOnly())
		{
			commandComplete();
		}

	}
	
	/// <summary>
	/// Parsing and field reading share one try, so any exception there ends the command with
	/// ERROR_READ_DATA. A clean parse leads to commandComplete.
	/// </summary>
	private void parseResponse(String text)
	{
		try {
			
			JSONObject responseObject = new JSONObject(text);
			
			onReciveJSONParams(responseObject);
			
			commandComplete();
			
		} catch (Exception e){
			
			commandError(ERROR_READ_DATA, "Ошибка при считывании данных");
			
			UnityEngine.Debug.Log(""+e.ToString());
		}
		
		
	}
	

	public void finishWithError( int errorId, String error)
	{
		commandError(errorId, error);
	}
	
	/// <summary>
	/// Turns t from the start time set in onExecute into the seconds between execute and finish.
	/// </summary>
	override protected void onAsynchCommandFinish()
	{
		t = Time.time - t;
		
	}
		

	
	protected int getJsonInt(JSONObject json, String aField){

		return Utils.getJsonInt(json, aField);

	}
	
	/// <summary>
	/// Only the value 1 counts as true; 0, 2 or any other number gives false.
	/// </summary>
	protected bool getJsonBoolFromInt(JSONObject json, String aField){
		
		return getJsonInt(json, aField) == 1;
		
	}
	
	protected String getJsonStr(JSONObject json, String aField){
		
		return Utils.getJSONString(json, aField);
		
	}
	
	/// <summary>
	/// Item and action counters use keys built from a letter plus a Const value: "i" for bought
	/// items and "a" for actions. change is called once, after every field is set.
	/// </summary>
	protected void loadUserVOFromJSON( UserVO userVO, JSONObject json )
	{
		userVO.id = getJsonInt(json, "userId");
		
		userVO.money = getJsonInt(json, "money");
		
		userVO.multWin = getJsonInt(json, "win");
		
		userVO.multGame = getJsonInt(json, "gameCount");
		
		userVO.gameId = getJsonInt(json, "gameId");
		
		userVO.status = getJsonInt(json, "status");
		
		userVO.itemGrenade = getJsonInt(json, "i"+Const.BUY.GRENADE);
		
		userVO.itemDinamite = getJsonInt(json, "i"+Const.BUY.DINAMITE);
		
		userVO.itemIncLife = getJsonInt(json, "i"+Const.BUY.INC_LIFE);
		
		userVO.freeMoneyDaySeconds = getJsonInt(json, "a"+Const.ACTION.GET_FREE_MONEY_DAY);
		
		userVO.freeMoneyRegularSeconds = getJsonInt(json, "a"+Const.ACTION.GET_FREE_MONEY_REGULAR);
		
		userVO.countPlayersOnline = getJsonInt(json, "online");
		
		
		userVO.change();
		
	}

}

public class CommandAction : BaseBackendSocketCommand
{
	public int type;
	
	public bool result;
	
	public int nextSeconds;
	
	public int incMoney;

	public CommandAction(CommandCallback onComplete, CommandCallback onError, int type) : base(BaseBackendSocketCommand.Type.TwoWay, ACTION, onComplete, onError) {
		
		this.type = type;
	}

	protected override void onSendJSONParams(JSONObject json)
	{
		json.AddField("type", type);
	}
	
	protected override void onReciveJSONParams(JSONObject json)
	{
		
		result = getJsonBoolFromInt(json, "result");
		
		// When the result is false, nextSeconds and incMoney are not read and keep their earlier
		// values.
		if (result)
		{
			nextSeconds = Utils.getJsonInt(json, "nextSeconds");
			
			incMoney = Utils.getJsonInt(json, "incMoney");
		}
		
		
	}
}

public class CommandBuy : BaseBackendSocketCommand
{
	public int type;
	
	public UserVO userVO;
	
	public bool result;
	
	public CommandBuy(UserVO userVO, int type, CommandCallback onComplete, CommandCallback onError) : base(BaseBackendSocketCommand.Type.TwoWay, BUY, onComplete, onError) {
		
		this.userVO = userVO;

		this.type = type;
	}
	
	protected override void onSendJSONParams(JSONObject json)
	{
		json.AddField("type", type);
	}
	
	protected override void onReciveJSONParams(JSONObject json)
	{
	
		result = getJsonBoolFromInt(json, "result");
		
		// userVO is updated only when the purchase succeeded.
		if (result)
		{
			loadUserVOFromJSON(userVO, json);
		}
		
		
	}
}


public class CommandConnect : AsyncCommand
{
	public static readonly int ERROR_ON_CONNECT = Utils.GetNextID();
	
	private Backend backend;

	public CommandConnect(Backend backend, CommandCallback onComplete, CommandCallback onError) : base(onComplete, onError) {

		this.backend = backend;
	}

	/// <summary>
	/// The handlers are added with += and removed in onAsynchCommandFinish, so this command only
	/// hears the connect attempt it started. Backend calls these handlers without a null check, so
	/// they need a subscriber whenever connect runs.
	/// </summary>
	public override void onExecute()
	{
		backend.onConnectCompleteHandler += commandComplete;
		
		backend.onConnectErrorHandler += commandError;
		
		backend.connect();
		
	}
	
	override protected void onAsynchCommandFinish()
	{
		backend.onConnectCompleteHandler -= commandComplete;
		
		backend.onConnectErrorHandler -= commandError;
	}
}

internal class CommandExitGame : BaseBackendSocketCommand
{
	public CommandExitGame(CommandCallback onComplete, CommandCallback onError) : base(BaseBackendSocketCommand.Type.SendOnly, EXIT_GAME, onComplete, onError) {
	}
}


internal class CommandExitNewGame : BaseBackendSocketCommand
{
	public CommandExitNewGame(CommandCallback onComplete, CommandCallback onError) : base(BaseBackendSocketCommand.Type.SendOnly, EXIT_NEW_GAME, onComplete, onError) {
	}
}

internal class CommandGetNewGame : BaseBackendSocketCommand
{
	public int[] gridBallColors;

	public string opponentName = String.Empty;
	
	public bool result;

	public int status;

	public int opponentWin;

	public CommandGetNewGame(int[] gridBallColors, CommandCallback onComplete, CommandCallback onError) : base(BaseBackendSocketCommand.Type.TwoWay, GET_NEW_GAME, onComplete, onError) {

		this.gridBallColors = gridBallColors;
	}
	
	/// <summary>
	/// Colors are joined with no separator, so [1, 0, 2] becomes "102".
	/// </summary>
	protected override void onSendJSONParams(JSONObject json)
	{

		string str = String.Empty;
		
		for ( int i = 0; i < gridBallColors.Length; i++)
		{
			str += gridBallColors[i];
		}
		json.AddField("grid", str);
	}
	
	protected override void onReciveJSONParams(JSONObject json)
	{
		result = getJsonBoolFromInt(json, "result");

		gridBallColors = ReciveStartGameVO.getGridFromStr(json.GetField("grid").str);
		
		status = getJsonInt(json, "status");

		// Opponent fields appear only in some replies; otherwise opponentWin and opponentName keep
		// their defaults.
		if (json.HasField("opponentWin"))
		{
			opponentWin = getJsonInt(json, "opponentWin");
			
			opponentName = getJsonStr(json, "opponentName");
		}
	}
}

public class CommandGetProfileByDevice : BaseBackendSocketCommand
{
	public UserVO userVO;

	public CommandGetProfileByDevice(UserVO userVO, CommandCallback onComplete, CommandCallback onError) : base(BaseBackendSocketCommand.Type.TwoWay, GET_PROFILE_BY_DEVICE, onComplete, onError)
	{
		this.userVO = userVO;

		// The device identifier is stored on userVO when the command is created, before it is
		// sent.
		userVO.deviceId = SystemInfo.deviceUniqueIdentifier;
		
	}

	protected override void onSendJSONParams(JSONObject json)
	{
		
		json.AddField("deviceId", userVO.deviceId);
		
	}

	protected override void onReciveJSONParams(JSONObject json)
	{

		userVO.vkUID = getJsonInt(json, "vkUID");

		loadUserVOFromJSON(userVO, json);
		
	}

}

public class CommandGetProfileById : BaseBackendSocketCommand
{

	public UserVO userVO;
	
	public CommandGetProfileById(UserVO userVO, CommandCallback onComplete, CommandCallback onError) : base(BaseBackendSocketCommand.Type.TwoWay, GET_PROFILE_BY_ID, onComplete, onError)
	{
		this.userVO = userVO;

	}
	
	/// <summary>
	/// Sends nothing beyond the "do" and "t" fields that getSendString always adds.
	/// </summary>
	protected override void onSendJSONParams(JSONObject json)
	{
		

	}
	
	protected override void onReciveJSONParams(JSONObject json)
	{
		loadUserVOFromJSON(userVO, json);
		
	}
	
}



public class CommandStep : BaseBackendSocketCommand
{
	public StepVO stepVO;
	

	public int status;

	public int percent;
	
	public int opponentPercent;
	
	public CommandStep(CommandCallback onComplete, CommandCallback onError, StepVO stepVO) : base(BaseBackendSocketCommand.Type.TwoWay, USER_STEP, onComplete, onError)
	{
		this.stepVO = stepVO;
	}
	
	protected override void onSendJSONParams(JSONObject json)
	{
		
		json.AddField("type", stepVO.type);

		json.AddField("boomXY", stepVO.boomXY);
		
		json.AddField("newBombsColorIndex", stepVO.newBombsColorIndexStr);
		
		json.AddField("grid", stepVO.gridStr);

	}
	
	protected override void onReciveJSONParams(JSONObject json)
	{
		int type = Utils.getJsonInt(json, "type");
		
		string boomXY = json.GetField("boomXY").str;
		
		string newBombsColorIndexStr = json.GetField("newBombsColorIndex").str;
		
		// The reply replaces the stepVO that was sent with one built from the server's type,
		// boomXY and newBombsColorIndex.
		stepVO = StepVO.create(type, boomXY, newBombsColorIndexStr);
		
		status = Utils.getJsonInt(json, "status");
		
		percent = Utils.getJsonInt(json, "percent");

		opponentPercent = Utils.getJsonInt(json, "opponentPercent");
		

	}

}



public class CommandVKLogin : BaseBackendSocketCommand
{
	private int uid;
	
	private String firstName;
	
	private String lastName;
	
	/// <summary>
	/// SendOnly, so it completes once the login data has been sent, with no reply awaited.
	/// </summary>
	public CommandVKLogin(CommandCallback onComplete, CommandCallback onError, int uid, String firstName, String lastName) : base(BaseBackendSocketCommand.Type.SendOnly, VK_LOGIN, onComplete, onError)
	{
		this.uid = uid;
		
		this.firstName = firstName;

		this.lastName = lastName;
	}

	protected override void onSendJSONParams(JSONObject json)
	{
		
		json.AddField("uid", uid.ToString());
		
		json.AddField("firstName", firstName);

		json.AddField("lastName", lastName);
		
	}

}
