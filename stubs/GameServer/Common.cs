// Stand-in for the game's API server: the shapes that many answers share (ApiDef's t_user, t_char, t_skill, t_item,
// t_currency, t_deck, t_present, help_user, profile, user_levelup_data), every scalar written as a JSON string,
// and the shared changes (grant a reward, spend a currency, add exp).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServerStandIn
{
	public partial class GameServer
	{
		// ---- JSON with every scalar as a string ----

		/// <summary>A scalar as the wire writes it: a JSON string ("1"/"0" for bool); nodes pass as they are.</summary>
		static JsonNode V(object v)
		{
			switch (v)
			{
				case null: return null;
				case JsonNode n: return n.Parent == null ? n : n.DeepClone();
				case string s: return JsonValue.Create(s);
				case bool b: return JsonValue.Create(b ? "1" : "0");
				case float f: return JsonValue.Create(f.ToString(CultureInfo.InvariantCulture));
				case double d: return JsonValue.Create(d.ToString(CultureInfo.InvariantCulture));
				case IEnumerable<JsonNode> list: return new JsonArray(list.Select(x => V(x)).ToArray());
				default: return JsonValue.Create(Convert.ToString(v, CultureInfo.InvariantCulture));
			}
		}

		/// <summary>An object from key, value pairs (null values left out, as an absent field).</summary>
		static JsonObject O(params object[] kv)
		{
			var o = new JsonObject();
			for (int i = 0; i + 1 < kv.Length; i += 2) if (kv[i + 1] != null) o[(string)kv[i]] = V(kv[i + 1]);
			return o;
		}

		static JsonArray A(IEnumerable<JsonNode> items) => new JsonArray(items.Select(x => V(x)).ToArray());

		/// <summary>A copy of seed data with numbers and booleans turned into strings (nulls left out).</summary>
		static JsonNode S(JsonNode n)
		{
			switch (n)
			{
				case null: return null;
				case JsonObject o:
					var ro = new JsonObject();
					foreach (var kv in o) if (kv.Value != null) ro[kv.Key] = S(kv.Value);
					return ro;
				case JsonArray a: return new JsonArray(a.Select(S).ToArray());
				default:
					switch (n.GetValueKind())
					{
						case JsonValueKind.String: return JsonValue.Create(n.GetValue<string>());
						case JsonValueKind.True: return JsonValue.Create("1");
						case JsonValueKind.False: return JsonValue.Create("0");
						default: return JsonValue.Create(n.ToJsonString());
					}
			}
		}

		// ---- the player's own tables ----

		static JsonObject UserJ(UserData u) => O("id", u.id, "level", u.level, "exp", u.exp, "name", u.name,
			"last_name_modified_time", u.last_name_modified_time, "comment", u.comment, "time_difference", 0, "m_rank_id", u.rank,
			"m_region_id", u.region, "stamina", u.stamina, "over_stamina", Math.Max(0, u.stamina - u.MaxStamina), "max_stamina", u.MaxStamina,
			"stamina_recovery_time", u.StaminaFullTime, "t_guild_id", 0, "m_language_id", 1, "unique_id", u.id.ToString(), "open_id", u.open_id,
			"shop_agree", u.shop_agree, "profile_t_char_id", u.profile_t_char_id, "bbs_m_char_id", u.Char(u.profile_t_char_id)?.m_char_id ?? 0,
			"helper_t_char_id", u.helper_t_char_id, "bbs_m_icon_item_id", u.bbs_m_icon_item_id);

		static JsonObject CharJ(UserData u, CharData c) => O("id", c.id, "t_user_id", u.id, "m_char_id", c.m_char_id,
			"m_evolution_id", c.m_evolution_id, "m_awake_id", c.m_awake_id, "max_awake", c.max_awake, "level", c.level, "exp", c.exp,
			"skill_1", c.skill_1, "skill_2", c.skill_2, "skill_3", c.skill_3, "skill_4", c.skill_4);

		static JsonObject SkillJ(UserData u, SkillData s) => O("id", s.id, "t_user_id", u.id, "type", s.type, "m_skill_id", s.m_skill_id, "level", s.level, "exp", s.exp);
		static JsonObject ItemJ(UserData u, ItemData i) => O("t_user_id", u.id, "id", i.id, "item_type_id", i.item_type_id, "item_id", i.item_id, "num", i.num);
		static JsonObject RewardJ(RewardData r) => O("item_type_id", r.item_type_id, "item_id", r.item_id, "num", r.num);
		static JsonObject PresentJ(UserData u, PresentData p) => O("t_user_id", u.id, "id", p.id, "name", p.name, "description", p.description,
			"receipt_at", GameState.Now + 30 * 86400, "items", A(p.items.Select(RewardJ)));

		static JsonArray CharsJ(UserData u) => A(u.chars.Select(c => CharJ(u, c)));
		static JsonArray SkillsJ(UserData u) => A(u.skills.Select(s => SkillJ(u, s)));
		static JsonArray ItemsJ(UserData u) => A(u.items.Select(i => ItemJ(u, i)));
		static JsonArray PresentsJ(UserData u) => A(u.presents.Select(p => PresentJ(u, p)));
		static JsonArray CurrenciesJ(UserData u) => A(Enumerable.Range(1, 7).Select(i => O("t_user_id", u.id, "m_currency_id", i, "value", u.Cur(i))));
		static JsonArray DeckJ(UserData u) => A(u.deck.Select(d => O("t_user_id", u.id, "no", d.no, "main", d.main,
			"t_char_id_1", d.chars[0], "t_char_id_2", d.chars[1], "t_char_id_3", d.chars[2], "t_char_id_4", d.chars[3])));
		static JsonObject TutorialJ(UserData u) => O("progress", u.tutorial, "flags", A(u.flags.Select(f => JsonValue.Create(f.ToString()))));

		/// <summary>The player's tables that most changes answer with (user, currencies, chars, skills, items, presents).</summary>
		static void PutAll(JsonObject d, UserData u)
		{
			d["user"] = UserJ(u);
			d["currencies"] = CurrenciesJ(u);
			d["chars"] = CharsJ(u);
			d["skills"] = SkillsJ(u);
			d["items"] = ItemsJ(u);
			d["presents"] = PresentsJ(u);
		}

		// ---- other players ----

		JsonObject ProfileJ(UserData o)
		{
			var c = o.Char(o.profile_t_char_id) ?? o.chars.FirstOrDefault() ?? new CharData();
			return O("user_id", o.id, "name", o.name, "rank", o.rank, "region_id", o.region, "login_time_diff", 0, "comment", o.comment,
				"level", o.level, "profile_char", CharJ(o, c), "bbs_m_char_id", c.m_char_id, "bbs_m_icon_item_id", o.bbs_m_icon_item_id, "open_id", o.open_id);
		}

		/// <summary>ApiDef.help_user for another player as me sees them (helper_type 1 friend, 2 member, 4 profile).</summary>
		JsonObject HelpUserJ(UserData me, UserData o, int helperType, bool withChar = true)
		{
			var c = o.Char(o.helper_t_char_id) ?? o.chars.FirstOrDefault();
			var skills = c == null ? new List<SkillData>() : o.skills.Where(s => s.id != 0 && (s.id == c.skill_1 || s.id == c.skill_2 || s.id == c.skill_3 || s.id == c.skill_4)).ToList();
			bool friend = me != null && me.friends.Contains(o.id);
			return O("help_char", withChar && c != null ? CharJ(o, c) : new JsonObject(), "profile_data", ProfileJ(o), "is_already", friend,
				"get_friend_point", friend ? 10 : 5, "helper_type", helperType, "skills", A(skills.Select(s => SkillJ(o, s))));
		}

		JsonArray UsersJ(UserData me, IEnumerable<int> ids, int helperType) =>
			A(ids.Select(State.FindById).Where(o => o != null).Select(o => HelpUserJ(me, o, helperType)));

		// ---- changes ----

		static int CurrencyOf(int itemType, int itemId)
		{
			if (itemType == 54) return 7;	// crystal coins are one currency whatever the item id (the crystal exchange names them 54/1)
			if (itemId >= 1 && itemId <= 7) return itemId;
			switch (itemType) { case 50: return 2; case 51: return 5; case 52: return 4; case 53: return 6; case 54: return 7; }
			return 0;
		}

		/// <summary>Gives a reward (ApiDef.t_reward: item_type_id 50-54 currency, 101 character, 102/103 skill, 200 stamina, 201 exp, else an item).</summary>
		void Grant(UserData u, int type, int id, int num)
		{
			if (type >= 50 && type <= 54) { int c = CurrencyOf(type, id); u.SetCur(c, u.Cur(c) + num); return; }
			switch (type)
			{
				case 101:
					if (u.chars.Exists(c => c.m_char_id == id))
					{
						var m = State.MChar(id);
						if (m != null && GameState.I(m, "required_m_item_id") != 0) AddItem(u, GameState.I(m, "required_m_item_type_id"), GameState.I(m, "required_m_item_id"), Math.Max(1, GameState.I(m, "required_value")));
					}
					else AddChar(u, id);
					return;
				case 102: u.skills.Add(new SkillData { id = NextSkillId(u), type = 2, m_skill_id = id }); return;
				case 103: u.skills.Add(new SkillData { id = NextSkillId(u), type = 1, m_skill_id = id }); return;
				case 200: u.stamina += num; return;
				case 201: AddUserExp(u, num); return;
			}
			AddItem(u, type, id, num);
		}

		void Grant(UserData u, IEnumerable<RewardData> rewards) { foreach (var r in rewards) Grant(u, r.item_type_id, r.item_id, r.num); }

		static int NextSkillId(UserData u) => u.skills.Count == 0 ? 1 : u.skills.Max(s => s.id) + 1;

		CharData AddChar(UserData u, int mCharId)
		{
			var c = new CharData { id = u.chars.Count == 0 ? 1 : u.chars.Max(x => x.id) + 1, m_char_id = mCharId };
			var skill = State.MChar(mCharId)?["skill"]?.AsArray();
			if (skill != null && skill.Count > 0 && (int)skill[0].GetValue<double>() != 0) { c.skill_1 = NextSkillId(u); u.skills.Add(new SkillData { id = c.skill_1, type = 1, m_skill_id = (int)skill[0].GetValue<double>() }); }
			if (skill != null && skill.Count > 1 && (int)skill[1].GetValue<double>() != 0) { c.skill_2 = NextSkillId(u); u.skills.Add(new SkillData { id = c.skill_2, type = 2, m_skill_id = (int)skill[1].GetValue<double>() }); }
			u.chars.Add(c);
			return c;
		}

		static void AddItem(UserData u, int type, int id, int num)
		{
			var it = u.items.Find(i => i.item_type_id == type && i.item_id == id);
			if (it == null) u.items.Add(it = new ItemData { id = u.items.Count == 0 ? 1 : u.items.Max(i => i.id) + 1, item_type_id = type, item_id = id });
			it.num += num;
		}

		/// <summary>A player's item by its t_item id, or else by its master item id.</summary>
		static ItemData FindItem(UserData u, int id) => u.items.Find(i => i.id == id) ?? u.items.Find(i => i.item_id == id);

		/// <summary>Takes num of an item (master type and id); false if there are too few.</summary>
		static bool TakeItem(UserData u, int type, int id, int num)
		{
			var it = u.items.Find(i => i.item_type_id == type && i.item_id == id);
			if (it == null || it.num < num) return false;
			it.num -= num;
			return true;
		}

		/// <summary>Pays a price (ApiDef.shop_price / gacha detail: item_type_id, item_id, num); diamonds and coins use the free part first.</summary>
		bool Pay(UserData u, int type, int id, int num)
		{
			if (num <= 0) return true;
			if (type < 50 || type > 54) return TakeItem(u, type, id, num);
			int c = CurrencyOf(type, id), paid = 0;
			if (c == 1 || c == 2) { c = 2; paid = 1; }
			else if (c == 3 || c == 4) { c = 4; paid = 3; }
			int have = u.Cur(c) + (paid != 0 ? u.Cur(paid) : 0);
			if (have < num) return false;
			int fromFree = Math.Min(num, u.Cur(c));
			u.SetCur(c, u.Cur(c) - fromFree);
			if (num > fromFree) u.SetCur(paid, u.Cur(paid) - (num - fromFree));
			return true;
		}

		/// <summary>Adds user exp; levels up by mLevel kind 1 (stamina refilled) and returns ApiDef.user_levelup_data.</summary>
		JsonObject AddUserExp(UserData u, int add)
		{
			int beforeLevel = u.level, beforeExp = u.exp, beforeMax = u.MaxStamina, beforeStamina = u.stamina;
			u.exp += add;
			u.level = State.LevelFor(1, u.exp, State.MaxLevel(1));
			if (u.level > beforeLevel) u.stamina = Math.Max(u.stamina, u.MaxStamina);
			return O("is_levelup", u.level > beforeLevel, "before_user_level", beforeLevel, "before_user_exp", beforeExp,
				"before_max_stamina", beforeMax, "after_user_level", u.level, "after_user_exp", u.exp, "after_max_stamina", u.MaxStamina,
				"add_user_exp", add, "open_quest", new JsonArray(), "before_use_stamina", beforeStamina);
		}

		void AddPresent(UserData u, string name, string description, IEnumerable<RewardData> items) =>
			u.presents.Add(new PresentData { id = State.NewId(), name = name, description = description, items = items.ToList() });

		static List<RewardData> Rewards(JsonNode arr) => arr == null ? new List<RewardData>() : arr.AsArray().Select(r =>
			new RewardData { item_type_id = GameState.I(r, "item_type_id"), item_id = GameState.I(r, "item_id"), num = GameState.I(r, "num") }).ToList();
	}
}
