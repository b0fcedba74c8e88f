/*
 * Runs the client side of a UDP protocol with the game server, where every message is
 * semicolon-separated text that starts with an integer type. Requests go out as ASCII datagrams
 * through SendData. Replies arrive on a socket callback thread, which copies each datagram into
 * sReceivedStrings. Update drains that list on the main thread under the same lock and dispatches
 * on the type. iAuthenticationLevel steps 1, 2, 3, 4 as each request is answered, and ResendPacket
 * coroutines repeat a request until that level changes. While connection checking is on, Update
 * counts seconds without a reset and raises an alert once the timeout passes.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Security.Cryptography;

public class NetworkManager : MonoBehaviour 
{
	private volatile Socket hClientSocket;
	/// <summary>
	/// Shared by every BeginReceive; the callback copies the bytes read out of it before re-arming,
	/// so the next datagram cannot overwrite a message that is still being queued.
	/// </summary>
	private volatile byte[] hRecieveBuffer = new byte[128];
	/// <summary>
	/// Filled by the receive callback and emptied by Update; both touch it only inside lock(this).
	/// </summary>
	private List<string> sReceivedStrings;
	private string sPlayerID;
	private bool bConnected;
	/// <summary>
	/// Handshake stage: 1 after OnRequestLevel, 2 while asking for authentication, 3 after
	/// credentials are sent, 4 once a type 2 reply arrives; 0 after disconnect, timeout or a
	/// version mismatch. Gameplay messages are handled only at 4.
	/// </summary>
	private int iAuthenticationLevel;
	/// <summary>
	/// Milliseconds between OnRequestLevel and the type 0 reply; it is later sent to the server
	/// inside the credentials message.
	/// </summary>
	private int iPing;
	private float fLastPingTime;
	/// <summary>
	/// Seconds added up in Update while checking is on; zeroed by SetActiveCheckingConnection, by
	/// each type 3 message and on resume from pause.
	/// </summary>
	private float fLastReceiveTime;
	private float fTimeoutTime;
	private bool bCheckingConnection;
	
	private static NetworkManager _instance;
    public static NetworkManager instance { get { return _instance; } }
	
	private void Start()
	{
		fTimeoutTime = 16.0f;
		SetActiveCheckingConnection(0);
		
		sReceivedStrings = new List<string>();
		// The instance is looked up in the scene rather than taken from this; DontDestroyOnLoad
		// keeps it alive through the Application.LoadLevel calls that Update makes.
		_instance = FindObjectOfType(typeof(NetworkManager)) as NetworkManager;
  		DontDestroyOnLoad(_instance.gameObject);
	}
	
	/// <summary>
	/// 0 turns checking off, 1 turns it on with a 7 s limit, 2 with a 16 s limit. Any call,
	/// including one with another value, zeroes the elapsed counter, so each mode change restarts
	/// the countdown.
	/// </summary>
	public void SetActiveCheckingConnection(int type)
	{
		if (type == 0) { bCheckingConnection = false; }
		if (type == 1) { fTimeoutTime = 7.0f; bCheckingConnection = true; }
		if (type == 2) { fTimeoutTime = 16.0f; bCheckingConnection = true; }
		fLastReceiveTime = 0.0f;
	}
	
	public void OpenSocket()
	{
    	bConnected = true;
		hClientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
    	// Connect on a datagram socket only fixes the default remote end, so SendAsync and
    	// BeginReceive need no endpoint. The server address comes from the DVF_SERVER environment
    	// variable when it is set, on port 34333.
    	hClientSocket.Connect(new IPEndPoint(IPAddress.Parse(Environment.GetEnvironmentVariable("DVF_SERVER") ?? "203.0.113.10"), 34333));
    	hClientSocket.BeginReceive(hRecieveBuffer, 0, hRecieveBuffer.Length, SocketFlags.None, new AsyncCallback(ReceiveUDPCallback), null);
	}
	
	/// <summary>
	/// Waits 2 s, then resends every 2 s while the level captured at start still equals
	/// iAuthenticationLevel. Any reply that advances the level, or a failure that resets it to 0,
	/// ends the loop at its next wake. Example: if the level-1 request gets no answer for 5 s, it
	/// is sent at 0, 2 and 4 s.
	/// </summary>
	private IEnumerator ResendPacket(int authentication_level, string data)
	{
		yield return new WaitForSeconds(2.0f);
		while (authentication_level == iAuthenticationLevel)
		{
			SendData(data);
			yield return new WaitForSeconds(2.0f);
		}
	}
	
	// we're on the login page, ask for the level to load
	public void OnRequestLevel()
	{
		iAuthenticationLevel = 1;
		print("Requesting level");
		SetActiveCheckingConnection(1);
    	bConnected = true;
		// Start time for the iPing measurement taken when the type 0 reply arrives.
		fLastPingTime = Time.time;
		// The coroutine is started before the immediate send, so its first repeat comes 2 s after
		// this one.
		StartCoroutine(ResendPacket(iAuthenticationLevel, "0;" + PlayerPrefs.GetInt("platform")));
		SendData("0;" + PlayerPrefs.GetInt("platform"));
	}
	
	// reset the level to a new level
	public void OnResetLevel(int new_level)
	{
    	bConnected = true;
		SendData("19;" + new_level);
	}
	
	// we're on a level page, ask for authentication
	public void OnConnectToLevel()
	{
		iAuthenticationLevel = 2;
		SetActiveCheckingConnection(2);
    	bConnected = true;
		StartCoroutine(ResendPacket(iAuthenticationLevel, "1;" + PlayerPrefs.GetInt("platform")));
		SendData("1;" + PlayerPrefs.GetInt("platform"));
	}

	// leave the game
	public void OnDisconnect()
	{
		// Dropping to 0 makes every running ResendPacket loop exit at its next wake.
		iAuthenticationLevel = 0;
    	bConnected = false;
		if (hClientSocket != null)
		{
			hClientSocket.Close();
			hClientSocket = null;
		}
		SetActiveCheckingConnection(0);
	}
	
	// we're receiving something
	void ReceiveUDPCallback(IAsyncResult AR)
    {
		try
		{
			lock(this)
			{
		        int read = hClientSocket.EndReceive(AR);
		        if (read <= 0) { return; }
				    byte[] data = new byte[read];
				    Buffer.BlockCopy(hRecieveBuffer, 0, data, 0, read);
				    hClientSocket.BeginReceive(hRecieveBuffer, 0, hRecieveBuffer.Length, SocketFlags.None, new AsyncCallback(ReceiveUDPCallback), null);
				    // Datagrams that arrive while bConnected is false are dropped rather than
				    // queued.
				    if (bConnected)	{ sReceivedStrings.Add(Encoding.Default.GetString(data)); }
			}
		}
		catch {}
    }
	
	// we're preparing to send something
	void SendData(string text)
	{
		lock(this)
		{
			if (bConnected)
			{
		    	byte[] data = Encoding.ASCII.GetBytes(text);
		    	SocketAsyncEventArgs asyn = new SocketAsyncEventArgs();
		    	asyn.SetBuffer(data, 0, data.Length);
		    	asyn.Completed += (sender, e) => e.Dispose();
		        if (!hClientSocket.SendAsync (asyn)) { asyn.Dispose(); }
			}
		}
	}
	
	/// <summary>
	/// Returns the SHA-1 of the ASCII bytes as lowercase hex, two characters per byte, so 40
	/// characters in all.
	/// </summary>
	private string GetSha(string text)
	{
		var sha1 = SHA1.Create();
		byte[] data = Encoding.ASCII.GetBytes(text);
  		byte[] hashBytes = sha1.ComputeHash(data);
		StringBuilder sb = new StringBuilder();
   		for (int i = 0; i < hashBytes.Length; i++)
			sb.Append(hashBytes[i].ToString("x2"));
   		return sb.ToString();
	}

	void Update()
	{
		// The whole drain and the timeout check run under the lock, so the receive callback waits
		// until this frame's messages are processed.
		lock(this)
		{
	    	while (sReceivedStrings.Count > 0)
			{
				// Messages are handled oldest first; int.Parse on field 0 throws if the type is
				// not numeric.
				string[] sReceivedSplit = sReceivedStrings[0].Split(';');
				sReceivedStrings.RemoveAt(0);
				int iType = int.Parse(sReceivedSplit[0]);
				
				// we're on the login page, receiving the level to load
				if ((iType == 0) && (iAuthenticationLevel == 1))
				{
					int version = 1;
					if (sReceivedSplit.Length == 3) { version = int.Parse(sReceivedSplit[2]); }
					
					if (CheckVersion(version))
					{
						iAuthenticationLevel = 2;
						// Example: request sent at Time.time 10.00, reply handled at 10.12, giving
						// iPing 120.
						iPing = (int) ((Time.time - fLastPingTime) * 1000.0f);
						print("Received Level  Ping: " + iPing);
						SetActiveCheckingConnection(0);
						string level = sReceivedSplit[1];
						Application.LoadLevel("Level0" + level);
					}
				}
				
				// we're on a level page, receiving authentication
				if ((iType == 1) && (iAuthenticationLevel == 2))
				{
					int version = int.Parse(sReceivedSplit[3]);
					if (CheckVersion(version))
					{
						iAuthenticationLevel = 3;
						print("Authentication...");
						string level = "Level0" + sReceivedSplit[2];
						if (Application.loadedLevelName == level)
						{
							sPlayerID = sReceivedSplit[1];
							// Credentials message "2;id;hash;team;name;rank;ping", where the hash
							// is GetSha of the player id wrapped in two fixed strings. It is
							// resent until the level moves past 3.
							string data = "2;" + sPlayerID + ";" + GetSha("SALT_PREFIX_PLACEHOLDER" + sPlayerID + "SALT_SUFFIX_PLACEHOLDER") + ";" +
								          GameplayManager.instance.GetTeam() + ";" + PlayerPrefs.GetString("player_name") + ";" +
								          GameplayManager.instance.GetPlayerRank() + ";" + iPing;
							StartCoroutine(ResendPacket(iAuthenticationLevel, data));
							SendData(data);
						}
						else
						{
							Application.LoadLevel(level);
						}
					}
				}
				
				// we're on a level page, receiving our position in the level
				if ((iType == 2) && (iAuthenticationLevel == 3))
				{
					iAuthenticationLevel = 4;
					print("Authenticated!");
				}
				
				// we're ready to play
				if ((iAuthenticationLevel == 4) && (iType == 3))
				{
					fLastReceiveTime = 0.0f;
					OnSetLevel(sReceivedSplit[6]);
					GameplayManager.instance.OnSetTurn(int.Parse(sReceivedSplit[1]), int.Parse(sReceivedSplit[2]), int.Parse(sReceivedSplit[3]), int.Parse(sReceivedSplit[4]), int.Parse(sReceivedSplit[5]));
					GameplayManager.instance.OnSetModerator(int.Parse(sReceivedSplit[7]));
					GameplayManager.instance.OnTankOrders(int.Parse(sReceivedSplit[8]), int.Parse(sReceivedSplit[9]));
				}
				else if ((iAuthenticationLevel == 4) && (iType == 4))
				{					
					// Field 2 must hold seven comma-separated vote counts; field 3 is either
					// empty, which skips the best vote, or "number,text,number".
					string[] sVotes = sReceivedSplit[2].Split(',');
					GameplayManager.instance.OnRefreshVotes(int.Parse(sReceivedSplit[1]), int.Parse(sVotes[0]), int.Parse(sVotes[1]), int.Parse(sVotes[2]), int.Parse(sVotes[3]), int.Parse(sVotes[4]), int.Parse(sVotes[5]), int.Parse(sVotes[6]));

					if (sReceivedSplit[3].Length > 0)
					{
						string[] sBestVote = sReceivedSplit[3].Split(',');
						GameplayManager.instance.OnBestVote(int.Parse(sBestVote[0]), sBestVote[1], int.Parse(sBestVote[2]));
					}
				}
				else if ((iAuthenticationLevel == 4) && (iType == 5))
				{
					if (GameplayManager.instance != null)
					{
						GameplayManager.instance.OnReceiveChat(sReceivedSplit[1]);
					}
				}
				else if (iType == 10)
				{
					int version = int.Parse(sReceivedSplit[1]);
					if (CheckVersion(version))
					{
						GameObject hMenu = GameObject.Find("Menu");
						if (hMenu != null)
						{
							hMenu.GetComponent<Menu>().SetPlayersCount(int.Parse(sReceivedSplit[2]), int.Parse(sReceivedSplit[3]));
							GameObject.Find("MenuCanvas").GetComponent<MenuInterface>().SetStats(int.Parse(sReceivedSplit[4]), int.Parse(sReceivedSplit[5]), int.Parse(sReceivedSplit[6]), int.Parse(sReceivedSplit[7]), int.Parse(sReceivedSplit[8]));
							SetActiveCheckingConnection(0);
						}
						else if (GameplayManager.instance != null)
						{
							GameplayManager.instance.SetStats(int.Parse(sReceivedSplit[4]), int.Parse(sReceivedSplit[5]), int.Parse(sReceivedSplit[6]), int.Parse(sReceivedSplit[7]));
							GameplayManager.instance.OnSetLevelNumber(int.Parse(sReceivedSplit[6]));
						}
					}
				}
				else if (iType == 11)
				{
					int ranking_global_count = int.Parse(sReceivedSplit[1]);
					int ranking_day_count = int.Parse(sReceivedSplit[2]);
					// Field 3 must hold 16 comma-separated values read as 8 pairs: the first four
					// pairs are the global rankings and the next four the day rankings.
					string[] sRankings = sReceivedSplit[3].Split(',');
					string[,] sGlobalRankings = { { sRankings[0], sRankings[1] }, { sRankings[2], sRankings[3] }, { sRankings[4], sRankings[5] }, { sRankings[6], sRankings[7] } };
					string[,] sDayRankings = { { sRankings[8], sRankings[9] }, { sRankings[10], sRankings[11] }, { sRankings[12], sRankings[13] }, { sRankings[14], sRankings[15] } };
					GameObject hMenuCanvas = GameObject.Find("MenuCanvas");
					if (hMenuCanvas != null)
					{
						hMenuCanvas.GetComponent<MenuInterface>().SetRankings(ranking_global_count, ranking_day_count, sGlobalRankings, sDayRankings);
					}
					else if (GameplayManager.instance != null)
					{
						GameplayManager.instance.SetRankings(ranking_global_count, ranking_day_count, sGlobalRankings, sDayRankings);
					}
				}
			}

			if (bCheckingConnection)
			{
				// The counter is compared before this frame's deltaTime is added. The alert text
				// and receiver depend on which scene is present, and resetting to level 0 stops
				// pending resends.
				if (fLastReceiveTime > fTimeoutTime)
				{
					GameObject hMenu = GameObject.Find("Menu");
					if (hMenu != null)
					{
						AlertManager.instance.PopAlert("Could not connect to the game server!", 1, "Menu", "OnGameDisconnected");
					}
					else if (GameplayManager.instance != null)
					{
						AlertManager.instance.PopAlert("Connection to the game server lost!", 1, "GameplayManager", "OnGameDisconnected");
					}
					SetActiveCheckingConnection(0);
					iAuthenticationLevel = 0;
				}
				fLastReceiveTime += Time.deltaTime;
			}
		}
	}
	
	/// <summary>
	/// Compares the server's version with the stored "version" preference. A match returns true. A
	/// higher local version shows the server-updating alert, and a lower one the out-of-date alert.
	/// Both mismatch cases switch checking off, reset the level to 0 and return false.
	/// </summary>
	private bool CheckVersion(int version)
	{
		GameObject hMenu = GameObject.Find("Menu");
		int iMyVersion = PlayerPrefs.GetInt("version");
		
		if (version == iMyVersion)
		{
			return true;
		}
		else if (iMyVersion > version)
		{
			if (hMenu != null)
			{
				AlertManager.instance.PopAlert("The game server is currently updating.\nIt may take several hours! Sorry!", 1, "Menu", "OnGameDisconnected");
			}
			else if (GameplayManager.instance != null)
			{
				AlertManager.instance.PopAlert("The game server is currently updating.\nIt may take several hours! Sorry!", 1, "GameplayManager", "OnGameDisconnected");
			}
			SetActiveCheckingConnection(0);
			iAuthenticationLevel = 0;
		}
		else
		{
			if (hMenu != null)
			{
				AlertManager.instance.PopAlert("Your game version is not up to date!", 1, "Menu", "GameNotUpDoDate");
			}
			else if (GameplayManager.instance != null)
			{
				AlertManager.instance.PopAlert("Your game version is not up to date!", 1, "GameplayManager", "OnGameDisconnected");
			}
			SetActiveCheckingConnection(0);
			iAuthenticationLevel = 0;
		}

		return false;
	}

	// we're on a level page, receiving the level setup
	void OnSetLevel(string sEnvironment)
	{
		if (sEnvironment.Length > 0)
		{
			string[] sEnvironmentSplit = sEnvironment.Split('/');
			string[] sTeams = sEnvironmentSplit[0].Split(',');
			string[] sScores = sEnvironmentSplit[1].Split(',');
			int[] iFlags = Array.ConvertAll<char, int>(sEnvironmentSplit[2].ToCharArray(), c => (int) char.GetNumericValue(c));
			string[] sLevel = sEnvironmentSplit[3].Split(',');
			GameplayManager.instance.OnSetLevel(int.Parse(sTeams[0]), int.Parse(sTeams[1]), int.Parse(sTeams[2]), int.Parse(sTeams[3]), int.Parse(sScores[0]), int.Parse(sScores[1]), int.Parse(sScores[2]), int.Parse(sScores[3]), iFlags, int.Parse(sLevel[0]), int.Parse(sLevel[1]));
		}
	}
	
	/// <summary>
	/// Orders, environment and name changes are sent only at level 4; otherwise they are silently
	/// not sent.
	/// </summary>
	public void OnSendOrder(int iTank, int iTurn, int iOrder, int iPlayerRank, int iPlayerScore)
	{
		if (iAuthenticationLevel == 4)
		{
			string message = "3;" + sPlayerID + ";" + iTank + ";" + iTurn + ";" + iOrder + ";" + iPlayerRank + ";" + iPlayerScore;
			SendData(message);
		}
	}
	
	public void OnSendEnvironment(int iTurn, string sEnvironment)
	{
		if (iAuthenticationLevel == 4)
		{
			string message = "4;" + sPlayerID + ";" + iTurn + ";" + sEnvironment;
			SendData(message);
		}
	}
	
	public void OnChangeName(string sPlayerName)
	{
		if (iAuthenticationLevel == 4)
		{
			string message = "9;" + sPlayerID + ";" + sPlayerName;
			SendData(message);
		}
	}
	
	/// <summary>
	/// Turns on 16 s checking; a type 10 reply on the menu scene turns it off again.
	/// </summary>
	public void OnGetGameInfo()
	{
		SetActiveCheckingConnection(2);
		SendData("10;" + PlayerPrefs.GetInt("platform"));
	}

	public void OnGetRankings()
	{
		SendData("11");
	}
	
	public void OnChat(int player_team, int player_level, string player_name, string message)
	{
		// Name and text are joined with ':' into the last field; unlike orders, chat has no
		// authentication-level check.
		string chat_message = "5;" + sPlayerID + ";" + player_team + ";" + player_level + ";" + player_name + ":" + message;
		SendData(chat_message);
	}
	
	private void OnApplicationPause(bool pauseStatus)
	{
		// On resume the timeout counter restarts, so time spent paused does not trigger the
		// disconnect alert.
		if (pauseStatus == false) { fLastReceiveTime = 0.0f; }
	}
}
