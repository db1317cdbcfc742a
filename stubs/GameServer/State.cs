// Stand-in for the game's API server: the state it keeps in memory, loaded from data/seed.json. Field names are the
// wire names (snake_case) so that the seed reads straight into them; what a request changes stays here for the next one.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServerStandIn
{
	public class CharData { public int id, m_char_id, m_evolution_id, m_awake_id = 1, max_awake, level = 1, exp, skill_1, skill_2, skill_3, skill_4; }
	public class SkillData { public int id, type, m_skill_id, level = 1, exp; }
	public class ItemData { public int id, item_type_id, item_id, num; }
	public class RewardData { public int item_type_id, item_id, num; }
	public class PresentData { public int id; public string name = "", description = ""; public List<RewardData> items = new List<RewardData>(); }
	public class DeckData { public int no, main; public List<int> chars = new List<int> { 0, 0, 0, 0 }; }
	public class MessageData { public int id, user_id, to_user_id; public string comment = ""; public long time; }
	public class RoomData { public string room_id; public int host_id, quest_id; public List<int> members = new List<int>(); public bool made; }

	/// <summary>A battle that battle/start opened and battle/end has not closed.</summary>
	public class BattleState { public int quest_id, deck_no, help_user_id; public string room_id; }

	public class UserData
	{
		public int id, level = 1, exp, region = 1, rank = 1, stamina = 50, shop_agree, tutorial;
		public string tid = "", name = "", comment = "", open_id = "", pass_word = "";
		public List<int> flags = new List<int>();
		public List<CharData> chars = new List<CharData>();
		public List<SkillData> skills = new List<SkillData>();
		public List<ItemData> items = new List<ItemData>();
		public Dictionary<string, int> currencies = new Dictionary<string, int>();
		public List<DeckData> deck = new List<DeckData>();
		public List<PresentData> presents = new List<PresentData>();
		public List<int> friends = new List<int>(), blocks = new List<int>(), my_requests = new List<int>(), others_requests = new List<int>();
		// Not in the seed: kept as requests change them.
		public string sid = "";
		public long last_name_modified_time;
		public int profile_t_char_id, helper_t_char_id, bbs_m_icon_item_id, age_verification = 1, login_day;	// age_verification 1: store/top asks for it
		public string last_login_date = "";
		public List<PresentData> history = new List<PresentData>();
		public List<int> read_stories = new List<int>();
		public Dictionary<int, int> stars = new Dictionary<int, int>();              // quest id -> best stars
		public Dictionary<string, int> star_rewards = new Dictionary<string, int>();  // "map_difficulty" -> last star count taken
		public HashSet<int> missions_taken = new HashSet<int>();
		public Dictionary<int, int> mission_progress = new Dictionary<int, int>();
		public Dictionary<int, int> shop_lineup = new Dictionary<int, int>();         // shop id -> lineup index
		public Dictionary<int, int> bought = new Dictionary<int, int>();              // shop item id -> count
		public Dictionary<int, int> extra_plays = new Dictionary<int, int>();         // event group id -> plays taken (battle starts and sweeps)
		public int[] multi_deck = new int[3];
		public BattleState battle;
		public long stamina_time = GameState.Now;	// the server-clock second from which stamina comes back (one point per StaminaSeconds)
		public HashSet<int> defeated = new HashSet<int>();	// char_id of the enemies in the battles won (book/get enables them)

		public int Cur(int id) => currencies.TryGetValue(id.ToString(), out int v) ? v : 0;
		public void SetCur(int id, int v) => currencies[id.ToString()] = v;
		public CharData Char(int id) => chars.Find(c => c.id == id);
		public int MaxStamina => 50 + level * 2;
		public const int StaminaSeconds = 300;	// ApiDef.UpdateStamina's base_stamina_time
		/// <summary>The server-clock second at which stamina is full (when full or over the max, the second from which it counts full, never later than the clock).</summary>
		public long StaminaFullTime => stamina_time + (long)Math.Max(0, MaxStamina - stamina) * StaminaSeconds;

		/// <summary>Adds the points that came back since stamina_time, up to MaxStamina (over the max it stays as it is).</summary>
		public void RecoverStamina()
		{
			long now = GameState.Now;
			int add = stamina >= MaxStamina ? 0 : (int)Math.Min(MaxStamina - stamina, (now - stamina_time) / StaminaSeconds);
			stamina += add;
			stamina_time = stamina >= MaxStamina ? now : stamina_time + add * StaminaSeconds;
		}
	}

	public class GameState
	{
		public JsonObject Seed;
		public List<UserData> Users = new List<UserData>();
		public List<MessageData> Soliloquy = new List<MessageData>();
		public List<MessageData> Messages = new List<MessageData>();
		public Dictionary<string, RoomData> Rooms = new Dictionary<string, RoomData>();
		public bool Maintenance;
		public int MaintenanceCode = 88000001;
		public string MaintenanceMessage = "";
		public Random Random = new Random(12345);
		public int NextId = 100000;

		static readonly JsonSerializerOptions _opts = new JsonSerializerOptions { IncludeFields = true, PropertyNameCaseInsensitive = true };

		public static GameState Load(string path)
		{
			var s = new GameState { Seed = JsonNode.Parse(File.ReadAllText(path)).AsObject() };
			foreach (var u in s.Seed["users"].AsArray()) s.Users.Add(u.Deserialize<UserData>(_opts));
			foreach (var u in s.Users) { u.profile_t_char_id = u.helper_t_char_id = u.chars.Count > 0 ? u.chars[0].id : 0; u.multi_deck = u.deck[0].chars.Take(3).ToArray(); }
			int n = 1;
			foreach (var m in s.Seed["soliloquy"].AsArray())
				s.Soliloquy.Add(new MessageData { id = n++, user_id = (int)m["user_id"], comment = (string)m["comment"], time = Now });
			s.Maintenance = (bool)s.Seed["maintenance"]["on"];
			s.MaintenanceMessage = (string)s.Seed["maintenance"]["message"];
			return s;
		}

		public static long Now => DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		public int NewId() => ++NextId;

		public UserData FindByTid(string tid) => string.IsNullOrEmpty(tid) ? null : Users.Find(u => u.tid == tid);
		public UserData FindById(int id) => Users.Find(u => u.id == id);

		/// <summary>A new player made from the seed's new_user.</summary>
		public UserData NewUser(string name, int region)
		{
			var u = Seed["new_user"].Deserialize<UserData>(_opts);
			u.id = Users.Max(x => x.id) + 1;
			u.tid = Guid.NewGuid().ToString("N");
			u.name = name;
			u.region = region;
			u.open_id = (100000000 + u.id).ToString();
			u.profile_t_char_id = u.helper_t_char_id = u.chars.Count > 0 ? u.chars[0].id : 0;
			u.multi_deck = u.deck[0].chars.Take(3).ToArray();
			Users.Add(u);
			return u;
		}

		// ---- master tables ----
		public JsonArray Master(string table) => Seed["master"][table]?.AsArray() ?? new JsonArray();
		public JsonObject MasterRow(string table, Func<JsonObject, bool> match) => Master(table).Select(r => r.AsObject()).FirstOrDefault(match);
		public static int I(JsonNode n, string key) => n?[key] == null ? 0 : (int)n[key].GetValue<double>();
		public JsonObject MChar(int id) => MasterRow("mChar", r => I(r, "id") == id);
		public JsonObject MItem(int id) => MasterRow("mItem", r => I(r, "id") == id);

		/// <summary>Cumulative exp that reaching level needs (mLevel kind 1 = user, 2 = character).</summary>
		public long LevelExp(int kind, int level) { var r = MasterRow("mLevel", x => I(x, "kind") == kind && I(x, "level") == level); return r == null ? long.MaxValue : (long)r["exp"].GetValue<double>(); }
		public int MaxLevel(int kind) => Master("mLevel").Where(x => I(x, "kind") == kind).Max(x => I(x, "level"));
		public int LevelFor(int kind, long exp, int cap) { int l = 1; while (l < cap && LevelExp(kind, l + 1) <= exp) l++; return l; }
		public int CharLevelCap(CharData c) { var a = MasterRow("mAwake", r => I(r, "id") == c.m_awake_id); return a == null ? MaxLevel(2) : Math.Min(I(a, "max_level"), MaxLevel(2)); }
	}
}
