// Stands in for Photon PUN's PhotonNetwork: a client that works offline (this machine is its own server, the room is local).
using System;
using IEnumerator = System.Collections.IEnumerator;
using System.Collections.Generic;
using System.Reflection;
using ExitGames.Client.Photon;
using UnityEngine;

public static class PhotonNetwork
{
	private static readonly PhotonPlayer localPlayer = new PhotonPlayer(-1, string.Empty);
	private static readonly RoomInfo[] lobbyRooms = new RoomInfo[0];
	private static readonly List<object[]> bufferedRpcs = new List<object[]>();
	private static readonly Queue<string> callbacks = new Queue<string>();
	private static PhotonHandler handler;
	private static PeerState state = PeerState.Disconnected;
	private static Room currentRoom;
	private static bool offline;
	private static int lastViewSubId;

	static PhotonNetwork()
	{
		autoJoinLobby = true;
		isMessageQueueRunning = true;
	}

	#region Settings

	public static bool autoJoinLobby { get; set; }

	public static bool isMessageQueueRunning { get; set; }

	public static int sendRate { get; set; }

	public static int sendRateOnSerialize { get; set; }

	public static int unreliableCommandsLimit { get; set; }

	public static bool CrcCheckEnabled { get; set; }

	public static PhotonLogLevel logLevel { get; set; }

	#endregion

	#region Connection

	/// <summary>Setting true connects at once (to no server), as the offline mode does; Disconnect ends the offline mode.</summary>
	public static bool offlineMode
	{
		get { return offline; }
		set
		{
			offline = value;
			if (value && !connected)
			{
				ConnectLocally(true);
			}
		}
	}

	public static bool connected
	{
		get { return state != PeerState.Disconnected; }
	}

	/// <summary>Connecting finishes within the call that starts it, so the client is never between the two.</summary>
	public static bool connecting
	{
		get { return false; }
	}

	public static bool connectedAndReady
	{
		get { return connected; }
	}

	public static bool insideLobby
	{
		get { return state == PeerState.JoinedLobby; }
	}

	public static PeerState connectionStateDetailed
	{
		get { return state; }
	}

	/// <summary>No server is reached: the connection is made on this machine and succeeds.</summary>
	public static bool ConnectToMaster(string masterServerAddress, int port, string appID, string gameVersion)
	{
		if (connected)
		{
			return false;
		}
		ConnectLocally(false);
		return true;
	}

	public static bool ConnectToBestCloudServer(string gameVersion)
	{
		return ConnectToMaster(null, 0, null, gameVersion);
	}

	public static void Disconnect()
	{
		if (!connected)
		{
			return;
		}
		if (currentRoom != null)
		{
			LeaveRoomLocally();
		}
		state = PeerState.Disconnected;
		SendCallback("OnDisconnectedFromPhoton");
		offline = false;
	}

	public static int GetPing()
	{
		// No round trip: the server is this process.
		return 0;
	}

	#endregion

	#region Time

	/// <summary>The server's millisecond clock; the server is this machine.</summary>
	public static int ServerTimestamp
	{
		get { return Environment.TickCount; }
	}

	public static int serverTime
	{
		get { return ServerTimestamp; }
	}

	/// <summary>Server time in seconds.</summary>
	public static double time
	{
		get { return (uint)ServerTimestamp / 1000.0; }
	}

	public static void FetchServerTimestamp()
	{
		// The server clock is this machine's and is read directly by ServerTimestamp: there is nothing to fetch.
	}

	#endregion

	#region Players and rooms

	public static PhotonPlayer player
	{
		get { return localPlayer; }
	}

	public static string playerName
	{
		get { return localPlayer.name; }
		set { localPlayer.name = value; }
	}

	/// <summary>The players of the room: this client's own, and the room worker in a room joined by name.</summary>
	public static PhotonPlayer[] playerList
	{
		get { return currentRoom == null ? new PhotonPlayer[0] : RoomWorker.inRoom ? new PhotonPlayer[] { localPlayer, RoomWorker.player } : new PhotonPlayer[] { localPlayer }; }
	}

	public static Room room
	{
		get { return currentRoom; }
	}

	/// <summary>Every room here is made locally and this client is its master client (RoomWorker answers what only the worker holds).</summary>
	public static bool isMasterClient
	{
		get { return offline || currentRoom != null; }
	}

	/// <summary>Rooms of the lobby; no server lists any room.</summary>
	public static RoomInfo[] GetRoomList()
	{
		return lobbyRooms;
	}

	public static bool CreateRoom(string roomName)
	{
		return EnterRoom(roomName, true);
	}

	public static bool JoinRoom(string roomName)
	{
		return EnterRoom(roomName, false);
	}

	public static bool LeaveRoom()
	{
		if (currentRoom == null)
		{
			return false;
		}
		LeaveRoomLocally();
		EnterLobbyOrMaster();
		return true;
	}

	public static void SetPlayerCustomProperties(Hashtable customProperties)
	{
		localPlayer.SetCustomProperties(customProperties);
		RoomWorker.PlayerPropertiesSet();
	}

	#endregion

	#region Views and RPCs

	/// <summary>A view id of this player not in use: actor number * 1000 + 1..999, taken in turn.</summary>
	public static int AllocateViewID()
	{
		for (int i = 1; i < PhotonView.MaxViewIds; i++)
		{
			lastViewSubId = lastViewSubId % (PhotonView.MaxViewIds - 1) + 1;
			int viewID = localPlayer.ID * PhotonView.MaxViewIds + lastViewSubId;
			if (PhotonView.Find(viewID) == null)
			{
				return viewID;
			}
		}
		throw new Exception("AllocateViewID() failed: player " + localPlayer.ID + " has no free view id.");
	}

	public static void ResetPhotonViewList()
	{
		PhotonView.ClearViews();
	}

	public static void RPC(PhotonView view, string methodName, PhotonTargets target, bool encrypt, params object[] parameters)
	{
		SendRpc(view, methodName, target, parameters);
	}

	public static void RPCUnreliable(PhotonView view, string methodName, PhotonTargets target, bool encrypt, params object[] parameters)
	{
		SendRpc(view, methodName, target, parameters);
	}

	/// <summary>Runs an RPC event here: (byte)0 view id, (byte)3 method name, (byte)4 parameters.</summary>
	public static void ExecRPC(Hashtable rpcData)
	{
		int viewID = (int)rpcData[(byte)0];
		string methodName = (string)rpcData[(byte)3];
		object[] parameters = rpcData[(byte)4] as object[] ?? new object[0];
		PhotonView view = PhotonView.Find(viewID);
		if (view == null)
		{
			Debug.LogWarning("PhotonView with ID " + viewID + " does not exist here: RPC \"" + methodName + "\" dropped.");
			return;
		}
		ExecuteRpc(view, methodName, parameters);
	}

	/// <summary>Buffered RPCs of views in the group are dropped (no view of src/ is put in a group other than 0).</summary>
	public static void RemoveRPCsInGroup(int group)
	{
		if (group == 0)
		{
			bufferedRpcs.Clear();
		}
	}

	/// <summary>Calls the [PunRPC] method of that name whose parameters take the arguments, on each behaviour of the view's object.</summary>
	internal static void ExecuteRpc(PhotonView view, string methodName, object[] parameters)
	{
		bool called = false;
		foreach (UnityEngine.MonoBehaviour behaviour in view.GetComponents<UnityEngine.MonoBehaviour>())
		{
			foreach (MethodInfo method in SupportClass.GetMethods(behaviour.GetType(), typeof(PunRPC)))
			{
				if (method.Name != methodName || !ArgumentsFit(method.GetParameters(), parameters))
				{
					continue;
				}
				IEnumerator routine = method.Invoke(behaviour, parameters) as IEnumerator;
				if (routine != null)
				{
					behaviour.StartCoroutine(routine);
				}
				called = true;
				break;
			}
		}
		if (!called && !RoomWorker.Answer(view, methodName, parameters))
		{
			Debug.LogError("PhotonView with ID " + view.viewID + " has no [PunRPC] method \"" + methodName + "\" taking " + parameters.Length + " such arguments.");
		}
	}

	#endregion

	private static void SendRpc(PhotonView view, string methodName, PhotonTargets target, object[] parameters)
	{
		if (currentRoom == null)
		{
			Debug.LogWarning("RPC \"" + methodName + "\" not sent: RPCs can only be sent in a room.");
			return;
		}
		if (target == PhotonTargets.AllBuffered || target == PhotonTargets.OthersBuffered)
		{
			bufferedRpcs.Add(new object[] { view.viewID, methodName, parameters });
		}
		// No other client is in the room: only the targets that include this one are reached.
		if (target == PhotonTargets.All || target == PhotonTargets.AllBuffered || (target == PhotonTargets.MasterClient && isMasterClient))
		{
			ExecuteRpc(view, methodName, parameters);
		}
	}

	private static bool ArgumentsFit(ParameterInfo[] parameters, object[] arguments)
	{
		if (parameters.Length != arguments.Length)
		{
			return false;
		}
		for (int i = 0; i < parameters.Length; i++)
		{
			Type type = parameters[i].ParameterType;
			if (arguments[i] == null ? type.IsValueType && Nullable.GetUnderlyingType(type) == null : !type.IsInstanceOfType(arguments[i]))
			{
				return false;
			}
		}
		return true;
	}

	private static void ConnectLocally(bool offlineModeSet)
	{
		state = PeerState.ConnectedToMaster;
		if (offlineModeSet)
		{
			SendCallback("OnConnectedToMaster");
			return;
		}
		SendCallback("OnConnectedToPhoton");
		EnterLobbyOrMaster();
	}

	private static void EnterLobbyOrMaster()
	{
		if (autoJoinLobby && !offline)
		{
			state = PeerState.JoinedLobby;
			SendCallback("OnJoinedLobby");
		}
		else
		{
			state = PeerState.ConnectedToMaster;
			SendCallback("OnConnectedToMaster");
		}
	}

	/// <summary>Makes the room here with this client as its first player and master client.</summary>
	private static bool EnterRoom(string roomName, bool create)
	{
		if (!connected || currentRoom != null)
		{
			Debug.LogError((create ? "CreateRoom" : "JoinRoom") + " failed: the client is " + (connected ? "already in a room." : "not connected."));
			return false;
		}
		currentRoom = new Room(string.IsNullOrEmpty(roomName) ? Guid.NewGuid().ToString() : roomName);
		localPlayer.ID = 1;
		state = PeerState.Joined;
		if (create)
		{
			SendCallback("OnCreatedRoom");
		}
		else
		{
			RoomWorker.Enter(currentRoom);
		}
		SendCallback("OnJoinedRoom");
		return true;
	}

	private static void LeaveRoomLocally()
	{
		currentRoom = null;
		RoomWorker.inRoom = false;
		localPlayer.ID = -1;
		bufferedRpcs.Clear();
		SendCallback("OnLeftRoom");
	}

	/// <summary>
	/// A callback goes by name to every behaviour of every active object, as PUN sends it. In offline mode it is sent at once; else it comes as the server's answer does, in a later frame
	/// (held while the message queue is not running).
	/// </summary>
	private static void SendCallback(string methodName)
	{
		if (offline)
		{
			Engine.SendMessageToAll(methodName);
			return;
		}
		callbacks.Enqueue(methodName);
		if (handler == null)
		{
			handler = new GameObject("PhotonMono").AddComponent<PhotonHandler>();
			UnityEngine.Object.DontDestroyOnLoad(handler.gameObject);
		}
	}

	internal static void DispatchCallbacks()
	{
		while (isMessageQueueRunning && callbacks.Count > 0)
		{
			Engine.SendMessageToAll(callbacks.Dequeue());
		}
	}
}
