// Stand-in for the Lorda Rio platform servers: users, inventories, cookies, achievements, shop, rooms and room messages, kept in memory.
// Protocol: one JSON object per line; request {id, op, args} -> answer {id, result} (result is an object, {error} on failure); pushed {event, ...}.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using System.Threading;

namespace LordaRioServer
{
	public class Server
	{
		const int MAX_ROOM_USERS = 6;			// Defs.MAX_PLAYER
		const int LOBBY_ID = 1;
		const int GAME_SET_GENERAL = 1;			// Defs.GAME_SET_GENERAL, the lobby's game set
		const int ITEM_GOLD = 1;				// Defs.VITEM_BINGO_GOLD
		const int ERROR_NO_GOLD = 100;			// Defs.SHOP_ERROR_NO_GOLD
		const int ERROR_USER_CANCEL = -999;		// Defs.SHOP_ERROR_USER_CANCEL

		private TcpListener m_Listener;
		private readonly object m_Lock = new object();
		private readonly List<User> m_vUsers = new List<User>();
		private readonly List<Client> m_vClients = new List<Client>();
		private readonly List<Room> m_vRooms = new List<Room>();
		private readonly List<JsonObject> m_vPacks = MakePacks();
		private int m_iNextRoomId = 100;
		private int m_iNextSession = 1;

		public int Port { get; private set; }
		public int StartGold { get; set; } = 10000;
		public Billing Billing { get; } = new Billing();

		public Server(int iPort)
		{
			Port = iPort;
		}

		public void Start()
		{
			m_Listener = new TcpListener(IPAddress.Loopback, Port);
			m_Listener.Start();
			Port = ((IPEndPoint)m_Listener.LocalEndpoint).Port;
			new Thread(AcceptLoop) { IsBackground = true }.Start();
		}

		public void Stop()
		{
			m_Listener.Stop();
			lock (m_Lock)
			{
				foreach (Client client in m_vClients)
				{
					client.m_Tcp.Close();
				}
			}
		}

		private void AcceptLoop()
		{
			try
			{
				while (true)
				{
					Client client = new Client(m_Listener.AcceptTcpClient());
					lock (m_Lock)
					{
						client.m_iSession = m_iNextSession++;
						m_vClients.Add(client);
					}
					new Thread(() => Serve(client)) { IsBackground = true }.Start();
				}
			}
			catch (Exception e) when (e is SocketException || e is ObjectDisposedException || e is InvalidOperationException)
			{
				// listener stopped
			}
		}

		private void Serve(Client client)
		{
			try
			{
				string sLine;
				while ((sLine = client.m_Reader.ReadLine()) != null)
				{
					JsonObject jRequest = JsonNode.Parse(sLine).AsObject();
					lock (m_Lock)
					{
						JsonObject jResult = Handle(client, (string)jRequest["op"], jRequest["args"] as JsonObject ?? new JsonObject());
						client.Send(new JsonObject { ["id"] = (int)jRequest["id"], ["result"] = jResult });
					}
				}
			}
			catch (Exception e)
			{
				if (!(e is IOException || e is ObjectDisposedException))
				{
					Console.Error.WriteLine("LordaRio server: client " + client.m_iSession + " dropped: " + e.Message);
				}
			}
			lock (m_Lock)
			{
				Logout(client);
				m_vClients.Remove(client);
			}
			client.m_Tcp.Close();
		}

		private JsonObject Handle(Client client, string sOp, JsonObject jArgs)
		{
			User user = client.m_User;
			switch (sOp)
			{
				case "login":
					return Login(client, (string)jArgs["name"], (string)jArgs["avatarUrl"]);
				case "packs":
					return new JsonObject { ["data"] = new JsonArray(m_vPacks.Select(p => p.DeepClone()).ToArray()) };
				case "time":
					return new JsonObject { ["time"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds() };
				case "netStats":
					return new JsonObject { ["onlineUsers"] = m_vClients.Count(c => c.m_User != null), ["onlineRooms"] = m_vRooms.Count, ["totalUsers"] = m_vUsers.Count };
				case "roomList":
					return RoomList((int)jArgs["gameSetId"]);
				case "roomInfo":
					return RoomInfo((int)jArgs["roomId"]);
				case "roomCookie":
					return RoomCookie((int)jArgs["roomId"], (int)jArgs["key"]);
			}
			if (user == null)
			{
				return Error("not logged in");
			}
			switch (sOp)
			{
				case "user":
					return UserJson(user);
				case "setCookie":
					user.m_vCookies[(int)jArgs["key"]] = (string)jArgs["value"];
					return new JsonObject();
				case "getCookie":
					int iKey = (int)jArgs["key"];
					return new JsonObject { ["key"] = iKey, ["cookie"] = user.m_vCookies.GetValueOrDefault(iKey) };
				case "userCookies":
					return UserCookies((int)jArgs["userId"], jArgs["keys"].AsArray().Select(k => (int)k));
				case "itemCount":
					return new JsonObject { ["counts"] = new JsonArray(jArgs["ids"].AsArray().Select(i => (JsonNode)user.Count((int)i)).ToArray()) };
				case "addItem":
					user.Add((int)jArgs["itemId"], (int)jArgs["amount"]);
					return new JsonObject();
				case "purchase":
					return Purchase(user, (int)jArgs["packId"], (int)jArgs["amount"]);
				case "achieve":
					bool bNew = !user.m_vAchievements.Contains((int)jArgs["id"]);
					if (bNew)
					{
						user.m_vAchievements.Add((int)jArgs["id"]);
					}
					return new JsonObject { ["unlocked"] = bNew, ["points"] = User.ACHIEVEMENT_POINTS };
				case "achievements":
					return new JsonObject { ["list"] = string.Join(",", user.m_vAchievements) };
				case "score":
					user.m_lBestScore = Math.Max(user.m_lBestScore, (long)jArgs["score"]);
					return new JsonObject();
				case "leaderboard":
					return Leaderboard((int)jArgs["userId"], (int)jArgs["gameSetId"]);
				case "friends":
					return new JsonObject { ["data"] = new JsonArray(m_vUsers.Where(u => u != user).Select(u => (JsonNode)new JsonObject
						{ ["id"] = u.m_iId, ["nick"] = u.m_sName, ["online"] = u.m_Client != null, ["avatarUrl"] = u.m_sAvatarUrl }).ToArray()) };
				case "createRoom":
					Room room = new Room { m_iId = m_iNextRoomId++, m_sName = (string)jArgs["name"], m_iGameSetId = (int)jArgs["gameSetId"] };
					m_vRooms.Add(room);
					return Join(client, room);
				case "joinRoom":
					return Join(client, m_vRooms.FirstOrDefault(r => r.m_iId == (int)jArgs["roomId"]));
				case "joinRandom":
					return Join(client, m_vRooms.FirstOrDefault(r => r.m_vMembers.Count < MAX_ROOM_USERS && r != client.m_Room));
				case "leaveRoom":
					Leave(client);
					return new JsonObject();
				case "setRoomCookie":
					if (client.m_Room == null)
					{
						return Error("not in a room");
					}
					client.m_Room.m_vCookies[(int)jArgs["key"]] = (string)jArgs["value"];
					return new JsonObject();
				case "gameMessage":
					if (client.m_Room == null)
					{
						return Error("not in a room");
					}
					Tell(client, new JsonObject { ["event"] = "gameMessage", ["message"] = (string)jArgs["message"] });
					return new JsonObject();
			}
			return Error("unknown op " + sOp);
		}

		private JsonObject Login(Client client, string sName, string sAvatarUrl)
		{
			Logout(client);
			User user = string.IsNullOrEmpty(sName) ? null : m_vUsers.FirstOrDefault(u => !u.m_bGuest && u.m_sName == sName);
			if (user == null)
			{
				user = new User { m_iId = m_vUsers.Count + 1, m_bGuest = string.IsNullOrEmpty(sName) };
				user.m_sName = user.m_bGuest ? "Guest " + user.m_iId : sName;
				user.Add(ITEM_GOLD, StartGold);
				m_vUsers.Add(user);
			}
			if (user.m_Client != null)
			{
				Logout(user.m_Client);
			}
			user.m_sAvatarUrl = sAvatarUrl;
			user.m_Client = client;
			client.m_User = user;
			return UserJson(user);
		}

		private void Logout(Client client)
		{
			Leave(client);
			if (client.m_User != null && client.m_User.m_Client == client)
			{
				client.m_User.m_Client = null;
			}
			client.m_User = null;
		}

		private JsonObject Join(Client client, Room room)
		{
			if (room == null || room.m_vMembers.Count >= MAX_ROOM_USERS)
			{
				return Error(room == null ? "no such room" : "room is full");
			}
			if (client.m_Room != room)
			{
				Leave(client);
				room.m_vMembers.Add(client);
				client.m_Room = room;
				Tell(client, new JsonObject { ["event"] = "userJoin", ["user"] = UserJson(client.m_User) });
			}
			return new JsonObject { ["roomId"] = room.m_iId };
		}

		private void Leave(Client client)
		{
			Room room = client.m_Room;
			if (room == null)
			{
				return;
			}
			Tell(client, new JsonObject { ["event"] = "userLeft", ["user"] = UserJson(client.m_User) });
			room.m_vMembers.Remove(client);
			client.m_Room = null;
			if (room.m_vMembers.Count == 0)
			{
				m_vRooms.Remove(room);
			}
		}

		// Sends an event to the other members of the client's room.
		private void Tell(Client client, JsonObject jEvent)
		{
			foreach (Client other in client.m_Room.m_vMembers.Where(c => c != client))
			{
				other.Send(jEvent);
			}
		}

		// The lobby comes first (the users not in a game room), then the game rooms of the set (all sets for -1).
		private JsonObject RoomList(int iGameSetId)
		{
			JsonArray vList = new JsonArray(new JsonObject { ["sfId"] = LOBBY_ID, ["name"] = "Lobby", ["gameSetId"] = GAME_SET_GENERAL, ["isLobby"] = true,
				["userCount"] = m_vClients.Count(c => c.m_User != null && c.m_Room == null) });
			foreach (Room room in m_vRooms.Where(r => iGameSetId < 0 || r.m_iGameSetId == iGameSetId))
			{
				vList.Add(new JsonObject { ["sfId"] = room.m_iId, ["name"] = room.m_sName, ["gameSetId"] = room.m_iGameSetId, ["isLobby"] = false, ["userCount"] = room.m_vMembers.Count });
			}
			return new JsonObject { ["data"] = vList };
		}

		private JsonObject RoomInfo(int iRoomId)
		{
			Room room = m_vRooms.FirstOrDefault(r => r.m_iId == iRoomId);
			JsonArray vPlayers = new JsonArray();
			foreach (Client member in room == null ? new List<Client>() : room.m_vMembers)
			{
				vPlayers.Add(UserJson(member.m_User));
			}
			return new JsonObject { ["roomId"] = room == null ? -1 : iRoomId, ["requestedId"] = iRoomId, ["data"] = vPlayers };
		}

		private JsonObject RoomCookie(int iRoomId, int iKey)
		{
			Room room = m_vRooms.FirstOrDefault(r => r.m_iId == iRoomId);
			if (room == null)
			{
				return Error("no such room");
			}
			return new JsonObject { ["roomId"] = iRoomId, ["key"] = iKey, ["cookie"] = room.m_vCookies.GetValueOrDefault(iKey, "null") };
		}

		private JsonObject UserCookies(int iUserId, IEnumerable<int> vKeys)
		{
			User user = m_vUsers.FirstOrDefault(u => u.m_iId == iUserId);
			if (user == null)
			{
				return Error("no such user");
			}
			JsonArray vData = new JsonArray();
			foreach (int iKey in vKeys.Where(k => user.m_vCookies.ContainsKey(k)))
			{
				vData.Add(new JsonObject { ["key"] = iKey, ["value"] = user.m_vCookies[iKey] });
			}
			return new JsonObject { ["userId"] = iUserId, ["data"] = vData };
		}

		private JsonObject Purchase(User user, int iPackId, int iAmount)
		{
			JsonObject jPack = m_vPacks.FirstOrDefault(p => (int)p["id"] == iPackId);
			if (jPack == null)
			{
				return Error("no such pack");
			}
			int iPrice = (int)jPack["priceValue"] * iAmount;
			int iStatus = 0;
			if ((int)jPack["categoryId"] == 1)
			{
				iStatus = Billing.Charge(user.m_sName, iPrice) ? 0 : ERROR_USER_CANCEL;
			}
			else if (user.Count(ITEM_GOLD) < iPrice)
			{
				iStatus = ERROR_NO_GOLD;
			}
			else
			{
				user.Add(ITEM_GOLD, -iPrice);
			}
			if (iStatus == 0)
			{
				user.Add((int)jPack["itemId"], (int)jPack["amount"] * iAmount);
			}
			return new JsonObject { ["packId"] = iPackId, ["status"] = iStatus, ["bingoGold"] = user.Count(ITEM_GOLD) };
		}

		// Rank by game points; the high score is the best score sent.
		private JsonObject Leaderboard(int iUserId, int iGameSetId)
		{
			User user = m_vUsers.FirstOrDefault(u => u.m_iId == iUserId);
			if (user == null)
			{
				return Error("no such user");
			}
			return new JsonObject { ["gameSetId"] = iGameSetId, ["userId"] = iUserId, ["highScore"] = user.m_lBestScore,
				["userPlace"] = 1 + m_vUsers.Count(u => u.GamePoints > user.GamePoints), ["achievementList"] = string.Join(",", user.m_vAchievements) };
		}

		private JsonObject UserJson(User user)
		{
			return new JsonObject { ["id"] = user.m_iId, ["sfid"] = user.m_Client == null ? 0 : user.m_Client.m_iSession, ["name"] = user.m_sName,
				["avatarUrl"] = user.m_sAvatarUrl, ["gamePoints"] = user.GamePoints, ["guest"] = user.m_bGuest, ["bingoGold"] = user.Count(ITEM_GOLD) };
		}

		private static JsonObject Error(string sText)
		{
			return new JsonObject { ["error"] = sText };
		}

		// The shop: 1 gold packs for real money (cents), 2 powerups and 3 trophies for gold, 4 the slot-machine spin, 5 the rewards.
		private static List<JsonObject> MakePacks()
		{
			List<JsonObject> vPacks = new List<JsonObject>();
			int[] vGold = { 10000, 30000, 75000, 200000 };
			int[] vCents = { 199, 499, 999, 1999 };
			for (int i = 0; i < vGold.Length; i++)
			{
				vPacks.Add(Pack(1 + i, 1, ITEM_GOLD, vGold[i], vCents[i], vGold[i] + " Bingo Gold", i));
			}
			string[] vPowerups = { "Shift", "Single Daub", "Chance Up" };
			for (int i = 0; i < vPowerups.Length; i++)
			{
				vPacks.Add(Pack(11 + i, 2, 2 + i, 5, 500, "5 x " + vPowerups[i], i));
			}
			for (int iCategory = 0; iCategory < 6; iCategory++)
			{
				for (int i = 0; i < 4; i++)
				{
					vPacks.Add(Pack(200 + 10 * iCategory + i, 3, 100 + 10 * iCategory + i, 1, 1000 * (iCategory + 1) + 250 * i, "Trophy", i));
				}
			}
			vPacks.Add(Pack(400, 4, 0, 1, 500, "Slot machine spin", 0));
			vPacks.Add(Pack(510, 5, ITEM_GOLD, 1000, 1000, "Daily reward", 0));
			vPacks.Add(Pack(520, 5, ITEM_GOLD, 5000, 5000, "First time reward", 1));
			return vPacks;
		}

		private static JsonObject Pack(int iId, int iCategory, int iItemId, int iAmount, int iPrice, string sDescription, int iSlot)
		{
			return new JsonObject { ["id"] = iId, ["categoryId"] = iCategory, ["itemId"] = iItemId, ["amount"] = iAmount, ["priceValue"] = iPrice,
				["description"] = sDescription, ["appParams"] = new JsonObject { ["slotId"] = iSlot } };
		}
	}

	// Stand-in for the store billing of real-money packs: nothing is paid unless a test sets Paid.
	public class Billing
	{
		public bool Paid { get; set; }

		public bool Charge(string sUser, int iCents)
		{
			Console.WriteLine("billing: " + sUser + " asked to pay " + iCents + " cents, " + (Paid ? "paid" : "unpaid"));
			return Paid;
		}
	}

	class User
	{
		public const int ACHIEVEMENT_POINTS = 25;
		public int m_iId;
		public string m_sName;
		public bool m_bGuest;
		public string m_sAvatarUrl;
		public Client m_Client;
		public long m_lBestScore;
		public Dictionary<int, long> m_vItems = new Dictionary<int, long>();
		public Dictionary<int, string> m_vCookies = new Dictionary<int, string>();
		public List<int> m_vAchievements = new List<int>();

		public int GamePoints
		{
			get { return m_vAchievements.Count * ACHIEVEMENT_POINTS; }
		}

		public long Count(int iItemId)
		{
			return m_vItems.GetValueOrDefault(iItemId);
		}

		public void Add(int iItemId, long lAmount)
		{
			m_vItems[iItemId] = Count(iItemId) + lAmount;
		}
	}

	class Room
	{
		public int m_iId;
		public string m_sName;
		public int m_iGameSetId;
		public List<Client> m_vMembers = new List<Client>();
		public Dictionary<int, string> m_vCookies = new Dictionary<int, string>();
	}

	class Client
	{
		public TcpClient m_Tcp;
		public StreamReader m_Reader;
		private StreamWriter m_Writer;
		public int m_iSession;
		public User m_User;
		public Room m_Room;

		public Client(TcpClient tcp)
		{
			m_Tcp = tcp;
			m_Reader = new StreamReader(tcp.GetStream());
			m_Writer = new StreamWriter(tcp.GetStream()) { AutoFlush = true };
		}

		public void Send(JsonObject jMessage)
		{
			try
			{
				m_Writer.WriteLine(jMessage.ToJsonString());
			}
			catch (Exception e) when (e is IOException || e is ObjectDisposedException)
			{
				// the client is gone; its own thread cleans up
			}
		}
	}
}
