// Stand-in for Photon PUN's small types (PunRPC, PhotonTargets, ClientState, PhotonPlayer, RoomInfo, Room, RoomOptions,
// TypedLobby, PhotonStream, PhotonMessageInfo) and ExitGames' Hashtable: plain values kept in this process.
using System;
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
	/// <summary>Photon's Hashtable: a dictionary whose indexer answers null for a missing key.</summary>
	public class Hashtable : Dictionary<object, object>
	{
		public Hashtable() { }
		public Hashtable(int x) : base(x) { }
		public new object this[object key]
		{
			get { object v; return TryGetValue(key, out v) ? v : null; }
			set { base[key] = value; }
		}
	}
}

/// <summary>Marks a method that PhotonView.RPC may call.</summary>
[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute { }

public enum PhotonTargets { All, Others, MasterClient, AllBuffered, OthersBuffered, AllViaServer, AllBufferedViaServer }

public enum ClientState
{
	Uninitialized, PeerCreated, Queued, Authenticated, JoinedLobby, DisconnectingFromMasterserver, ConnectingToGameserver,
	ConnectedToGameserver, Joining, Joined, Leaving, DisconnectingFromGameserver, ConnectingToMasterserver,
	QueuedComingFromGameserver, Disconnecting, Disconnected, ConnectedToMaster, ConnectingToNameServer,
	ConnectedToNameServer, DisconnectingFromNameServer, Authenticating
}

public enum LobbyType : byte { Default = 0, SqlLobby = 2, AsyncRandomLobby = 3 }

public class TypedLobby
{
	public static readonly TypedLobby Default = new TypedLobby();
	public string Name = "";
	public LobbyType Type;
	public TypedLobby() { }
	public TypedLobby(string name, LobbyType type) { Name = name; Type = type; }
}

public class RoomOptions
{
	public bool isVisible = true;
	public bool isOpen = true;
	public byte maxPlayers;
	public ExitGames.Client.Photon.Hashtable customRoomProperties;
	public string[] customRoomPropertiesForLobby = new string[0];
}

public class PhotonPlayer
{
	public int ID { get; internal set; }
	public readonly bool isLocal;
	public string name = "";
	public string userId;
	public ExitGames.Client.Photon.Hashtable customProperties = new ExitGames.Client.Photon.Hashtable();
	public PhotonPlayer(bool isLocal, int actorID, string name) { this.isLocal = isLocal; ID = actorID; this.name = name; }
	public bool isMasterClient { get { Room r = PhotonNetwork.room; return r != null && r.masterClientId == ID; } }
	public override string ToString() { return "#" + ID.ToString("00") + " '" + name + "'"; }
}

/// <summary>A room as the lobby lists it. In this stand-in the listed object is the room itself, so it is always current.</summary>
public class RoomInfo
{
	protected string _name;
	protected bool _open = true, _visible = true;
	protected byte _maxPlayers;
	protected ExitGames.Client.Photon.Hashtable _customProperties = new ExitGames.Client.Photon.Hashtable();
	internal readonly List<PhotonPlayer> Players = new List<PhotonPlayer>();
	internal bool Removed;

	public string name { get { return _name; } }
	public int playerCount { get { return Players.Count; } }
	public byte maxPlayers { get { return _maxPlayers; } }
	public bool open { get { return _open; } }
	public bool visible { get { return _visible; } }
	public bool removedFromList { get { return Removed; } }
	public ExitGames.Client.Photon.Hashtable customProperties { get { return _customProperties; } }
	public override string ToString() { return "Room: '" + _name + "' " + (_visible ? "visible" : "hidden") + "," + (_open ? "open" : "closed") + " " + Players.Count + "/" + _maxPlayers + " players."; }
}

public class Room : RoomInfo
{
	internal int masterClientId;
	internal int NextActorId = 1;

	internal Room(string roomName, RoomOptions options)
	{
		_name = roomName;
		if (options == null) options = new RoomOptions();
		_open = options.isOpen;
		_visible = options.isVisible;
		_maxPlayers = options.maxPlayers;
		if (options.customRoomProperties != null) foreach (var kv in options.customRoomProperties) _customProperties[kv.Key] = kv.Value;
	}

	public new bool open { get { return _open; } set { _open = value; } }
	public new bool visible { get { return _visible; } set { _visible = value; } }
	public new byte maxPlayers { get { return _maxPlayers; } set { _maxPlayers = value; } }

	/// <summary>Merges the given properties into the room's (a null value removes the key) and tells every script.</summary>
	public void SetCustomProperties(ExitGames.Client.Photon.Hashtable propertiesToSet)
	{
		if (propertiesToSet == null) return;
		foreach (var kv in propertiesToSet)
		{
			if (kv.Value == null) _customProperties.Remove(kv.Key);
			else _customProperties[kv.Key] = kv.Value;
		}
		PhotonNetwork.Post(() => PhotonNetwork.SendMonoMessage("OnPhotonCustomRoomPropertiesChanged", propertiesToSet));
	}
}

/// <summary>What OnPhotonSerializeView writes or reads: a plain queue of values.</summary>
public class PhotonStream
{
	readonly bool _write;
	readonly Queue<object> _data = new Queue<object>();
	public PhotonStream(bool write, object[] incomingData)
	{
		_write = write;
		if (incomingData != null) foreach (object o in incomingData) _data.Enqueue(o);
	}
	public bool isWriting { get { return _write; } }
	public bool isReading { get { return !_write; } }
	public int Count { get { return _data.Count; } }
	public void SendNext(object obj) { if (_write) _data.Enqueue(obj); }
	public object ReceiveNext() { return _data.Count > 0 ? _data.Dequeue() : null; }
	public object[] ToArray() { return _data.ToArray(); }
}

public struct PhotonMessageInfo
{
	public readonly PhotonPlayer sender;
	public readonly double timestamp;
	public readonly PhotonView photonView;
	public PhotonMessageInfo(PhotonPlayer player, double timestamp, PhotonView view) { sender = player; this.timestamp = timestamp; photonView = view; }
	public override string ToString() { return string.Format("[PhotonMessageInfo: Sender='{1}' Senttime={0}]", timestamp, sender); }
}
