// Stand-in for Photon PUN's PhotonNetwork: the Photon cloud is played inside this process. Connecting succeeds locally,
// rooms are created, listed and joined from a process-wide list, and the callbacks (OnJoinedLobby, OnCreatedRoom,
// OnJoinedRoom, OnPhotonJoinRoomFailed, OnLeftRoom, OnDisconnectedFromPhoton, ...) reach every loaded MonoBehaviour
// one frame later, as PUN's own message pump sends them. RPCs run on the local PhotonView's components when the
// target includes this client. Other devices exist only through the test hooks at the end.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public static class PhotonNetwork
{
	public const int MAX_VIEW_IDS = 1000;
	public static bool autoJoinLobby = true;
	public static string gameVersion;

	static ClientState _state = ClientState.PeerCreated;
	static Room _room;
	static readonly PhotonPlayer _player = new PhotonPlayer(true, -1, "") { userId = Guid.NewGuid().ToString() };
	static readonly List<Room> _rooms = new List<Room>();
	static readonly Queue<Action> _pending = new Queue<Action>();
	static PhotonHandler _handler;
	static int _lastViewId;

	public static ClientState connectionStateDetailed { get { return _state; } }
	public static bool connected
	{
		get
		{
			return _state != ClientState.Uninitialized && _state != ClientState.PeerCreated && _state != ClientState.Disconnected
				&& _state != ClientState.ConnectingToMasterserver && _state != ClientState.ConnectingToNameServer;
		}
	}
	public static bool insideLobby { get { return _state == ClientState.JoinedLobby; } }
	public static bool inRoom { get { return _state == ClientState.Joined; } }
	public static Room room { get { return inRoom ? _room : null; } }
	public static PhotonPlayer player { get { return _player; } }
	public static string playerName { get { return _player.name; } set { _player.name = value ?? ""; } }
	public static bool isMasterClient { get { return inRoom && _room.masterClientId == _player.ID; } }
	public static PhotonPlayer masterClient { get { return inRoom ? _room.Players.FirstOrDefault(p => p.ID == _room.masterClientId) : null; } }
	public static PhotonPlayer[] playerList { get { return inRoom ? _room.Players.ToArray() : new PhotonPlayer[0]; } }
	public static PhotonPlayer[] otherPlayers { get { return inRoom ? _room.Players.Where(p => !p.isLocal).ToArray() : new PhotonPlayer[0]; } }
	public static int countOfRooms { get { return GetRoomList().Length; } }
	public static double time { get { return Time.time; } }

	#region connection
	public static bool ConnectUsingSettings(string gameVersion)
	{
		if (_state != ClientState.PeerCreated && _state != ClientState.Disconnected && _state != ClientState.Uninitialized)
		{
			Debug.LogWarning("ConnectUsingSettings() failed. Can only connect while in state 'Disconnected'. Current state: " + _state);
			return false;
		}
		PhotonNetwork.gameVersion = gameVersion;
		_state = ClientState.ConnectingToMasterserver;
		Post(() =>
		{
			if (_state != ClientState.ConnectingToMasterserver) return;
			_state = ClientState.ConnectedToMaster;
			SendMonoMessage("OnConnectedToPhoton");
			BackOnMaster();
		});
		return true;
	}

	public static void Disconnect()
	{
		if (_state == ClientState.PeerCreated || _state == ClientState.Disconnected || _state == ClientState.Uninitialized) return;
		if (_room != null) RemoveFromRoom(_room, _player);
		_room = null;
		_state = ClientState.Disconnecting;
		Post(() =>
		{
			if (_state != ClientState.Disconnecting) return;
			_state = ClientState.PeerCreated;
			SendMonoMessage("OnDisconnectedFromPhoton");
		});
	}

	public static bool JoinLobby()
	{
		if (_state != ClientState.ConnectedToMaster) return false;
		Post(() => { if (_state == ClientState.ConnectedToMaster) EnterLobby(); });
		return true;
	}

	public static bool LeaveLobby()
	{
		if (_state != ClientState.JoinedLobby) return false;
		_state = ClientState.ConnectedToMaster;
		Post(() => SendMonoMessage("OnLeftLobby"));
		return true;
	}

	static void EnterLobby()
	{
		_state = ClientState.JoinedLobby;
		SendMonoMessage("OnJoinedLobby");
		SendMonoMessage("OnReceivedRoomListUpdate");
	}

	// After connecting or leaving a room the client is on the master server; PUN then joins the lobby by itself.
	static void BackOnMaster()
	{
		_state = ClientState.ConnectedToMaster;
		if (autoJoinLobby) EnterLobby();
		else SendMonoMessage("OnConnectedToMaster");
	}
	#endregion

	#region rooms
	/// <summary>The visible rooms of this process's cloud (closed ones included, as Photon lists them).</summary>
	public static RoomInfo[] GetRoomList()
	{
		if (!connected) return new RoomInfo[0];
		return _rooms.Where(r => r.visible && !r.Removed).Cast<RoomInfo>().ToArray();
	}

	public static bool CreateRoom(string roomName) { return CreateRoom(roomName, new RoomOptions(), null); }
	public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
	{
		if (!CanEnterRoom("CreateRoom")) return false;
		ClientState before = _state;
		_state = ClientState.Joining;
		Post(() =>
		{
			if (_state != ClientState.Joining) return;
			if (string.IsNullOrEmpty(roomName)) roomName = Guid.NewGuid().ToString();
			if (FindRoom(roomName) != null)
			{
				_state = before;
				SendMonoMessage("OnPhotonCreateRoomFailed", (short)32766, "A game with the specified id already exist.");
				return;
			}
			Room r = new Room(roomName, roomOptions);
			_rooms.Add(r);
			AddToRoom(r, _player);
			r.masterClientId = _player.ID;
			_room = r;
			_state = ClientState.Joined;
			SendMonoMessage("OnCreatedRoom");
			SendMonoMessage("OnJoinedRoom");
		});
		return true;
	}

	public static bool JoinRoom(string roomName)
	{
		if (!CanEnterRoom("JoinRoom")) return false;
		ClientState before = _state;
		_state = ClientState.Joining;
		Post(() =>
		{
			if (_state != ClientState.Joining) return;
			Room r = FindRoom(roomName);
			short code = r == null ? (short)32758 : !r.open ? (short)32764 : IsFull(r) ? (short)32765 : (short)0;
			if (code != 0)
			{
				_state = before;
				SendMonoMessage("OnPhotonJoinRoomFailed", code, code == 32758 ? "Game does not exist" : code == 32764 ? "Game closed" : "Game full");
				return;
			}
			Enter(r);
		});
		return true;
	}

	public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
	{
		if (FindRoom(roomName) == null) return CreateRoom(roomName, roomOptions, typedLobby);
		return JoinRoom(roomName);
	}

	public static bool JoinRandomRoom() { return JoinRandomRoom(null, 0); }
	public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers)
	{
		if (!CanEnterRoom("JoinRandomRoom")) return false;
		ClientState before = _state;
		_state = ClientState.Joining;
		Post(() =>
		{
			if (_state != ClientState.Joining) return;
			Room r = _rooms.FirstOrDefault(x => !x.Removed && x.visible && x.open && !IsFull(x)
				&& (expectedMaxPlayers == 0 || x.maxPlayers == expectedMaxPlayers)
				&& (expectedCustomRoomProperties == null || expectedCustomRoomProperties.All(kv => Equals(x.customProperties[kv.Key], kv.Value))));
			if (r == null)
			{
				_state = before;
				SendMonoMessage("OnPhotonRandomJoinFailed", (short)32760, "No match found");
				return;
			}
			Enter(r);
		});
		return true;
	}

	public static bool LeaveRoom()
	{
		if (!inRoom) return false;
		_state = ClientState.Leaving;
		Post(() =>
		{
			if (_state != ClientState.Leaving) return;
			RemoveFromRoom(_room, _player);
			_room = null;
			_state = ClientState.ConnectedToMaster;
			SendMonoMessage("OnLeftRoom");
			BackOnMaster();
		});
		return true;
	}

	/// <summary>The master client sends a player out of the room.</summary>
	public static bool CloseConnection(PhotonPlayer kickPlayer)
	{
		if (!isMasterClient || kickPlayer == null) return false;
		if (kickPlayer.isLocal) { LeaveRoom(); return true; }	// the kicked client leaves the room, as PUN has it do on the master's request
		if (!_room.Players.Contains(kickPlayer)) return false;
		RemoveRemotePlayer(kickPlayer);
		return true;
	}

	/// <summary>Networked objects are only those made by PhotonNetwork.Instantiate, which this game never calls: nothing to destroy.</summary>
	public static void DestroyAll()
	{
		if (!isMasterClient) Debug.LogError("Couldn't call DestroyAll() as only the master client is allowed to call this.");
	}

	public static int AllocateViewID()
	{
		return Math.Max(_player.ID, 0) * MAX_VIEW_IDS + (++_lastViewId % MAX_VIEW_IDS);
	}

	static bool CanEnterRoom(string what)
	{
		if (_state == ClientState.JoinedLobby || _state == ClientState.ConnectedToMaster) return true;
		Debug.LogError(what + " failed. Client is not on Master Server or not yet ready to call operations. Wait for callback: OnJoinedLobby or OnConnectedToMaster. State: " + _state);
		return false;
	}

	static Room FindRoom(string roomName) { return _rooms.FirstOrDefault(r => !r.Removed && r.name == roomName); }
	static bool IsFull(Room r) { return r.maxPlayers > 0 && r.playerCount >= r.maxPlayers; }

	static void Enter(Room r)
	{
		AddToRoom(r, _player);
		_room = r;
		_state = ClientState.Joined;
		SendMonoMessage("OnJoinedRoom");
	}

	static void AddToRoom(Room r, PhotonPlayer p)
	{
		p.ID = r.NextActorId++;
		r.Players.Add(p);
	}

	static void RemoveFromRoom(Room r, PhotonPlayer p)
	{
		r.Players.Remove(p);
		if (r.Players.Count == 0) { r.Removed = true; _rooms.Remove(r); return; }
		if (r.masterClientId == p.ID) r.masterClientId = r.Players.Min(x => x.ID);
	}
	#endregion

	#region RPCs and messages
	internal static void RPC(PhotonView view, string methodName, PhotonTargets target, object[] parameters)
	{
		if (!inRoom)
		{
			Debug.LogWarning("RPCs can only be sent in rooms. Call of \"" + methodName + "\" gets executed locally only, if at all.");
			return;
		}
		if (parameters == null) parameters = new object[0];
		switch (target)
		{
			case PhotonTargets.All:
			case PhotonTargets.AllBuffered:
				ExecuteRpc(view, methodName, parameters);
				break;
			case PhotonTargets.MasterClient:
				if (isMasterClient) ExecuteRpc(view, methodName, parameters);
				break;
			case PhotonTargets.AllViaServer:
			case PhotonTargets.AllBufferedViaServer:
				Post(() => { if (inRoom && view != null) ExecuteRpc(view, methodName, parameters); });
				break;
			// Others and OthersBuffered go only to other devices.
		}
	}

	static void ExecuteRpc(PhotonView view, string methodName, object[] parameters)
	{
		PhotonMessageInfo info = new PhotonMessageInfo(_player, time, view);
		bool found = false;
		foreach (MonoBehaviour mb in view.GetComponents<MonoBehaviour>())
		{
			if (mb == null) continue;
			for (Type t = mb.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				MethodInfo m = null;
				object[] args = null;
				foreach (MethodInfo c in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (c.Name == methodName && c.IsDefined(typeof(PunRPC), true) && (args = MatchArgs(c, parameters, info)) != null) { m = c; break; }
				if (m == null) continue;
				found = true;
				try { m.Invoke(mb, args); }
				catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
				break;
			}
		}
		if (!found)
			Debug.LogError("PhotonView with ID " + view.viewID + " has no method \"" + methodName + "\" marked with [PunRPC] that takes " + parameters.Length + " argument(s).");
	}

	static object[] MatchArgs(MethodInfo m, object[] given, PhotonMessageInfo info)
	{
		ParameterInfo[] ps = m.GetParameters();
		bool wantsInfo = ps.Length > 0 && ps[ps.Length - 1].ParameterType == typeof(PhotonMessageInfo);
		int n = ps.Length - (wantsInfo ? 1 : 0);
		if (given.Length > n) return null;
		object[] args = new object[ps.Length];
		for (int i = 0; i < n; i++)
		{
			if (i >= given.Length)
			{
				if (!ps[i].HasDefaultValue) return null;
				args[i] = ps[i].DefaultValue;
			}
			else if (!Fit(given[i], ps[i].ParameterType, out args[i])) return null;
		}
		if (wantsInfo) args[n] = info;
		return args;
	}

	static bool Fit(object value, Type type, out object result)
	{
		result = value;
		if (value == null) return !type.IsValueType || Nullable.GetUnderlyingType(type) != null;
		if (type.IsInstanceOfType(value)) return true;
		try
		{
			if (type.IsEnum && (value is IConvertible)) { result = Enum.ToObject(type, value); return true; }
			if (type.IsPrimitive && value is IConvertible) { result = Convert.ChangeType(value, type); return true; }
		}
		catch (Exception) { }
		return false;
	}

	/// <summary>Calls the named method on every loaded MonoBehaviour that has one, as Unity's SendMessage does.</summary>
	internal static void SendMonoMessage(string methodName, params object[] args)
	{
		foreach (MonoBehaviour mb in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
		{
			if (mb == null) continue;
			MethodInfo m = null;
			for (Type t = mb.GetType(); t != null && m == null && t != typeof(MonoBehaviour); t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == methodName && x.GetParameters().Length <= 1);
			if (m == null) continue;
			object[] call = m.GetParameters().Length == 0 ? null : new object[] { args.Length == 0 ? null : args.Length == 1 ? args[0] : args };
			try { m.Invoke(mb, call); }
			catch (TargetInvocationException e) { Debug.LogError(e.InnerException.ToString()); }
		}
	}

	/// <summary>Runs the action on the next frame, from PUN's handler object.</summary>
	internal static void Post(Action action)
	{
		_pending.Enqueue(action);
		if (_handler == null)
		{
			GameObject go = new GameObject("PhotonMono");
			UnityEngine.Object.DontDestroyOnLoad(go);
			_handler = go.AddComponent<PhotonHandler>();
		}
	}

	internal static void Dispatch()
	{
		for (int n = _pending.Count; n > 0 && _pending.Count > 0; n--) _pending.Dequeue()();
	}
	#endregion

	#region test hooks: other devices, and a fresh start
	/// <summary>For tests: forgets the connection, the rooms and the pending answers, as a fresh start of the app.</summary>
	public static void ResetStandIn()
	{
		_state = ClientState.PeerCreated;
		_room = null;
		_rooms.Clear();
		_pending.Clear();
		_player.ID = -1;
		_lastViewId = 0;
		autoJoinLobby = true;
	}

	/// <summary>For tests: a room that another device created and hosts, as the lobby would list it.</summary>
	public static Room AddRemoteRoom(string roomName, RoomOptions options, string hostName)
	{
		Room r = new Room(roomName, options);
		_rooms.Add(r);
		PhotonPlayer host = new PhotonPlayer(false, 0, hostName) { userId = Guid.NewGuid().ToString() };
		AddToRoom(r, host);
		r.masterClientId = host.ID;
		if (insideLobby) Post(() => SendMonoMessage("OnReceivedRoomListUpdate"));
		return r;
	}

	/// <summary>For tests: another device joins the room this client is in.</summary>
	public static PhotonPlayer AddRemotePlayer(string playerName)
	{
		if (!inRoom) return null;
		PhotonPlayer p = new PhotonPlayer(false, 0, playerName) { userId = Guid.NewGuid().ToString() };
		AddToRoom(_room, p);
		Post(() => SendMonoMessage("OnPhotonPlayerConnected", p));
		return p;
	}

	/// <summary>For tests (and CloseConnection): another device leaves the room this client is in.</summary>
	public static void RemoveRemotePlayer(PhotonPlayer p)
	{
		if (!inRoom || p == null || p.isLocal || !_room.Players.Contains(p)) return;
		bool wasMaster = _room.masterClientId == p.ID;
		RemoveFromRoom(_room, p);
		Post(() =>
		{
			SendMonoMessage("OnPhotonPlayerDisconnected", p);
			if (wasMaster) SendMonoMessage("OnMasterClientSwitched", masterClient);
		});
	}
	#endregion
}

/// <summary>PUN's hidden object that pumps the cloud's answers once a frame.</summary>
public class PhotonHandler : MonoBehaviour
{
	void Update() { PhotonNetwork.Dispatch(); }
}
