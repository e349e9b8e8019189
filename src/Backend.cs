/*
 * Keeps one TCP connection to the game server and frames text messages over it. connect opens a
 * socket asynchronously; on success it fires onConnectCompleteHandler and starts a receive loop
 * that restarts itself after each read until an error or a zero-byte read. sendMessage adds the
 * "^\n" terminator and sends asynchronously. Received bytes are decoded across reads and cut at
 * newlines, and only lines ending in '^' reach onReciveCompleteHandler. Every outcome is reported
 * through the public handler fields, which the owner must assign before calling connect or
 * sendMessage.
 */
using System;
using UnityEngine;
using System.Net.Sockets;
using System.Net;
using System.Text;
using System.Diagnostics;

public class Backend : UnityEngine.Object
{
	
	private Socket socket;
	
	public static readonly int ERROR_NOT_CONNECTED = Utils.GetNextID();
	
	public static readonly int ERROR_ON_SEND_DATA = Utils.GetNextID();
	
	public static readonly int ERROR_ON_RECIVE_DATA = Utils.GetNextID();
	
	private int count = 0;
	
	private int bufferSize = 4096;
	
	private Decoder decoder = Encoding.UTF8.GetDecoder();
	
	private string receivedRest = string.Empty;
	
	public Command.CommandCompleteCallback onConnectCompleteHandler;
	
	public Command.CommandErrorCallback onConnectErrorHandler;
	
	public Command.CommandCompleteCallback onSendCompleteHandler;
	
	public Command.CommandErrorCallback onSendErrorHandler;
	
	public BaseBackendSocketCommand.CommandReciveCallback onReciveCompleteHandler;
	
	public Command.CommandErrorCallback onReciveErrorHandler;

	public void test (){


	}


    public void connect()
	{
		// A socket that exists but has lost its connection is closed and dropped, so a fresh one
		// is built below. A connected socket is kept, and connect then does nothing.
		if( socket!=null && !socket.Connected )
		{
			socket.Close();
			
			socket = null;
		}
		
		if (socket == null)
		{
			socket = createConnect(Main.isLocal ? "127.0.0.1" : "203.0.113.10", 8000);
		}
	}
	
	public void disconnect()
	{
		if (socket != null)
		{
			if (socket.Connected)
			{
				socket.Disconnect(false);
			}
			
			socket.Close();
		}
	}

	public bool isConnected()
	{
		return socket!=null && socket.Connected;
		
	}
	
	/// <summary>
	/// Assigns the field as well as returning it. Clearing receivedRest and resetting the decoder
	/// keeps half-read text or a split character from an earlier connection out of the new stream.
	/// </summary>
	private Socket createConnect(string IP_Address, int port)
	{
		
		socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
		
		receivedRest = string.Empty;
		
		decoder.Reset();
		
		SocketAsyncEventArgs socketEventArg = new SocketAsyncEventArgs();
		
		socketEventArg.RemoteEndPoint = new IPEndPoint(IPAddress.Parse(IP_Address), port);
		
		socketEventArg.Completed += new EventHandler<SocketAsyncEventArgs>(onConnectCompleted);
		
		// ConnectAsync returns false when it finished synchronously, and then Completed is not
		// raised, so the handler is called directly.
		if (!socket.ConnectAsync(socketEventArg)) onConnectCompleted(socket, socketEventArg);
		
		return socket;
	}
	
	private void onConnectCompleted(object sender, SocketAsyncEventArgs e)
	{
		if (e.SocketError == SocketError.Success) {
			
			onConnectCompleteHandler();
			
			startReceiving();
			
		}
		else
		{			
			
			onConnectErrorHandler(CommandConnect.ERROR_ON_CONNECT, "Ошибка соединения");
			
		}
	}
	
	private void print(string s)
	{
		UnityEngine.Debug.Log(s);
	}
	
	public void sendMessage(string message)
	{

		// Every outgoing message ends in '^' and then a newline, the same framing that
		// onReceiveCompleted and onMessageRecived expect on incoming data.
		sendBytes(Encoding.UTF8.GetBytes(message+"^\n"));
	}
	
	private void sendBytes(byte[] buffer)
	{
		
		if (socket != null && socket.Connected)
		{
			try
			{
				
				socket.NoDelay=true;

				SocketAsyncEventArgs socketEventArg = new SocketAsyncEventArgs();
				
				socketEventArg.SetBuffer(buffer, 0, buffer.Length);
				
				socketEventArg.Completed += new EventHandler<SocketAsyncEventArgs>(onSendCompleted);
				
				if (!socket.SendAsync(socketEventArg)) onSendCompleted(socket, socketEventArg);

				
			}
			catch
			{
				this.print("catch"+buffer.Length);
				
				doOnSendError(false);
			}
			
			
		}
		else
		{
			doOnSendError(true);
		}
		
	}
	
	private void onSendCompleted(object sender, SocketAsyncEventArgs e)
	{
		if (e.SocketError != SocketError.Success) {
			
			doOnSendError(false);
		}
		else if (onSendCompleteHandler != null) {
			
			onSendCompleteHandler();
		}
	}
	
	/// <summary>
	/// If no onSendErrorHandler is assigned, the failure surfaces as an exception from the send
	/// path instead.
	/// </summary>
	private void doOnSendError(bool isNotConnectedError)
	{
		if (onSendErrorHandler != null)
		{
			
			onSendErrorHandler(isNotConnectedError ? ERROR_NOT_CONNECTED : ERROR_ON_SEND_DATA, isNotConnectedError ? "Отсутствует подключение" : "Ошибка отправки данных");
		}
		else
		{
			throw new Exception("Ошибка при отправке данных");
		}
	}
	
	private void doOnReceivingError()
	{
		onReciveErrorHandler(ERROR_ON_RECIVE_DATA, "Ошибка при получении данных");
	}
	
	private void startReceiving()
	{
		
		// Each read gets a new buffer and new event args, because each read starts the next one
		// from its own completion.
		byte[] buffer = new byte[bufferSize];
		
		SocketAsyncEventArgs socketEventArg = new SocketAsyncEventArgs();
		
		socketEventArg.Completed += new EventHandler<SocketAsyncEventArgs>(onReceiveCompleted);
		
		socketEventArg.SetBuffer(buffer, 0, buffer.Length);
		
		
		
		bool willRaiseEvent = socket.ReceiveAsync(socketEventArg);
		
		if (willRaiseEvent)
		{
			this.print("startReceiving willRaiseEvent");
		}
		else onReceiveCompleted(socket, socketEventArg);
		
	}
	
	private void onReceiveCompleted(object sender, SocketAsyncEventArgs e)
	{
		print("onReceiveCompleted:");
		
		// A successful read of zero bytes means the peer closed the connection, so it falls to the
		// last branch.
		if ((e.SocketError == SocketError.Success) && e.BytesTransferred > 0) {
			
			// A message and a character may be split between reads: their start waits for the rest.
			char[] chars = new char[decoder.GetCharCount(e.Buffer, 0, e.BytesTransferred)];
			
			string str = receivedRest + new string(chars, 0, decoder.GetChars(e.Buffer, 0, e.BytesTransferred, chars, 0));
			
			this.print("->" + str);
			
			if (str.Length > 0)
			{
				// The last piece has not reached its newline yet and is kept for the next read.
				// Example: receivedRest "ab" plus "c^\nd" gives "abc^\nd", so "abc^" is dispatched
				// and "d" waits. Text that ends in '\n' leaves an empty rest.
				string[] msgs = str.Split('\n');
				
				receivedRest = msgs[msgs.Length - 1];
				
				for (int i = 0; i < msgs.Length - 1; i++)
				{
					onMessageRecived(msgs[i]);
				}
			}
		}
		else if(e.SocketError == SocketError.InProgress){
			this.print("onReceiveCompleted error");
		}else
		{
			// Reports the error, closes the socket and returns without restarting the receive
			// loop.
			doOnReceivingError();
			
			disconnect();
			
			return;
		}
		
		startReceiving();
	}
	
	void onMessageRecived(string msg)
	{
		if (msg.Length > 0)
		{
			
			
			// Lines without the trailing '^' are dropped, and the '^' stays in the string passed
			// on.
			if (msg[msg.Length - 1].Equals('^'))
			{
				onReciveCompleteHandler(msg);
			}
			
		}
	}
	
}
