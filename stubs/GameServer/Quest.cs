// Stand-in for the game's API server: the quest map and event quests (seed "maps" and "extra", with the player's progress
// written in), helpers, star rewards, stories read, battles (seed "battles": waves and rewards per quest) and co-op rooms.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServerStandIn
{
	public partial class GameServer
	{
		/// <summary>One quest of the seed and where it stands (map, stage, difficulty, or event group).</summary>
		public class QuestRef { public JsonObject Quest; public int QuestId, MapId, StageId, Difficulty, GroupId; public bool Extra; }

		IEnumerable<QuestRef> Quests()
		{
			foreach (var map in State.Seed["maps"].AsArray())
				foreach (var stage in map["stage"].AsArray())
					foreach (var info in stage["quest"].AsArray())
						foreach (var q in info["quest_list"].AsArray())
							yield return new QuestRef { Quest = q.AsObject(), QuestId = GameState.I(q, "quest_id"), MapId = GameState.I(map, "map_id"),
								StageId = GameState.I(stage, "stage_id"), Difficulty = GameState.I(info, "difficulty_id"), GroupId = GameState.I(q, "group_id") };
			foreach (var ex in State.Seed["extra"].AsArray())
				foreach (var info in ex["quest"].AsArray())
					foreach (var q in info["quest_list"].AsArray())
						yield return new QuestRef { Quest = q.AsObject(), QuestId = GameState.I(q, "quest_id"), GroupId = GameState.I(ex, "group_id"),
							Difficulty = GameState.I(info, "difficulty_id"), Extra = true };
		}

		QuestRef FindQuest(int id) => Quests().FirstOrDefault(q => q.QuestId == id);

		bool IsOpen(UserData u, JsonNode q)
		{
			var pre = q["precondition"];
			int clear = GameState.I(pre, "clear_quest_id");
			return (clear == 0 || u.stars.ContainsKey(clear)) && u.level >= GameState.I(pre, "user_level");
		}

		/// <summary>Writes the player's progress into a copy of a quest list (is_open, is_new, max_star: the stars the player earned).</summary>
		void PatchQuests(UserData u, JsonNode infos)
		{
			foreach (var info in infos.AsArray())
				foreach (var q in info["quest_list"].AsArray())
				{
					bool open = IsOpen(u, q), cleared = u.stars.TryGetValue(GameState.I(q, "quest_id"), out int stars);
					q["precondition"]["is_open"] = open ? 1 : 0;
					q["is_new"] = open && !cleared ? 1 : 0;
					q["max_star"] = stars;
				}
		}

		/// <summary>ApiDef.m_map[] for the player: progress_data per stage and difficulty (0 locked, 1 started, 2 cleared, 3 new), stars per map.</summary>
		JsonNode MapsJ(UserData u)
		{
			var maps = State.Seed["maps"].DeepClone().AsArray();
			foreach (var map in maps)
			{
				int mapId = GameState.I(map, "map_id");
				var progress = new JsonArray();
				foreach (var stage in map["stage"].AsArray())
				{
					PatchQuests(u, stage["quest"]);
					var prog = new JsonArray();
					for (int diff = 1; diff <= 3; diff++)
					{
						var qs = stage["quest"].AsArray().Where(i => GameState.I(i, "difficulty_id") == diff).SelectMany(i => i["quest_list"].AsArray()).ToList();
						int cleared = qs.Count(q => u.stars.ContainsKey(GameState.I(q, "quest_id")));
						int p = qs.Count == 0 ? 0 : cleared == qs.Count ? 2 : cleared > 0 ? 1 : qs.Any(q => IsOpen(u, q)) ? 3 : 0;
						prog.Add(new JsonObject { ["difficulty_id"] = diff, ["progress"] = p });
					}
					stage["progress_data"] = prog;
				}
				foreach (var sr in map["map_star_reward"].AsArray())
				{
					int diff = GameState.I(sr, "difficulty_id");
					sr["map_have_star_count"] = MapStars(u, mapId, diff);
					u.star_rewards.TryGetValue(mapId + "_" + diff, out int last);
					sr["last_get_star_reward_count"] = last == 0 ? new JsonArray() : new JsonArray(new JsonObject { ["reward_star_count"] = last });
				}
			}
			return S(maps);
		}

		int MapStars(UserData u, int mapId, int diff) => Quests().Where(q => !q.Extra && q.MapId == mapId && q.Difficulty == diff)
			.Sum(q => u.stars.TryGetValue(q.QuestId, out int s) ? s : 0);

		JsonNode ExtraJ(UserData u)
		{
			var extra = State.Seed["extra"].DeepClone().AsArray();
			foreach (var ex in extra)
			{
				PatchQuests(u, ex["quest"]);
				u.extra_plays.TryGetValue(GameState.I(ex, "group_id"), out int taken);
				ex["today_play_count"] = Math.Max(0, GameState.I(ex, "today_play_count") - taken);
			}
			return S(extra);
		}

		/// <summary>A battle start or sweep of an event quest takes plays from its event's plays left.</summary>
		static void TakeExtraPlays(UserData u, QuestRef q, int count)
		{
			if (q.Extra) u.extra_plays[q.GroupId] = u.extra_plays.GetValueOrDefault(q.GroupId) + count;
		}

		static JsonArray ReadJ(UserData u) => A(u.read_stories.Select(id => O("story_id", id)));

		void RegisterQuest()
		{
			On("quest/main", (r, d) => { d["map"] = MapsJ(r.User); d["is_friend_multi"] = V(0); d["read_story_list"] = ReadJ(r.User); d["flags"] = new JsonArray(); });
			On("quest/extra", (r, d) => { d["extra"] = ExtraJ(r.User); d["read_story_list"] = ReadJ(r.User); });
			On("quest/helpers", QuestHelpers);
			On("quest/search", QuestSearch);
			On("quest/achievement", QuestAchievement);
			On("quest/read", (r, d) => { int id = r.Int("story_id"); if (id != 0 && !r.User.read_stories.Contains(id)) r.User.read_stories.Add(id); d["read_story_list"] = ReadJ(r.User); });
			On("battle/start", BattleStart);
			On("battle/end", BattleEnd);
			On("battle/revival", BattleRevival);
			On("battle/raid", BattleRaid);
			On("battle/delete", (r, d) => r.User.battle = null);
			On("online/set", (r, d) => r.User.multi_deck = new[] { r.Int("char_id_1"), r.Int("char_id_2"), r.Int("char_id_3") });
			On("online/quest", OnlineQuest);
			On("online/make", OnlineMake);
			On("online/make_end", (r, d) => Room(r, 14004001).made = true);
			On("online/make_failed", (r, d) => State.Rooms.Remove(Room(r, 14005001).room_id));
			On("online/dissolution", (r, d) => State.Rooms.Remove(Room(r, 14006001).room_id));
			On("online/join", (r, d) => { var room = Room(r, 14007001); if (!room.members.Contains(r.User.id)) room.members.Add(r.User.id); });
			On("online/breakaway", (r, d) => Room(r, 14008001).members.Remove(r.User.id));
			On("online/top", (r, d) =>
			{
				d["friends"] = UsersJ(r.User, r.User.friends, 1);
				d["blocks"] = UsersJ(r.User, r.User.blocks, 2);
				d["is_friend_multi"] = V(0);
				for (int i = 0; i < 3; i++) d["char_id_" + (i + 1)] = V(r.User.multi_deck[i]);
			});
		}

		/// <summary>Friends (helper_type 1), then other players who are not blocked (2).</summary>
		void QuestHelpers(Req r, JsonObject d)
		{
			var u = r.User;
			var others = State.Users.Where(o => o.id != u.id && !u.friends.Contains(o.id) && !u.blocks.Contains(o.id) && !o.blocks.Contains(u.id) && o.tid != "" && o.chars.Count > 0);
			d["helpers"] = A(u.friends.Select(State.FindById).Where(o => o != null && o.chars.Count > 0).Select(o => HelpUserJ(u, o, 1))
				.Concat(others.Select(o => HelpUserJ(u, o, 2))));
			d["friend_point_num"] = V(10);
		}

		/// <summary>Where an item drops: m_scene "Quest" with param map,stage,quest,difficulty,group,open (event quests: group,quest,open).</summary>
		void QuestSearch(Req r, JsonObject d)
		{
			int type = r.Int("item_type_id"), id = r.Int("item_id");
			var hits = Quests().Where(q => q.Quest["drop_reward"].AsArray().Any(x => GameState.I(x, "item_type_id") == type && GameState.I(x, "item_id") == id));
			d["search_list"] = A(hits.Select(q => q.Extra
				? O("scene", "ExtraQuest", "param", q.GroupId + "," + q.QuestId + "," + (IsOpen(r.User, q.Quest) ? 1 : 0))
				: O("scene", "Quest", "param", string.Join(",", q.MapId, q.StageId, q.QuestId, q.Difficulty, q.GroupId, IsOpen(r.User, q.Quest) ? 1 : 0))));
		}

		void QuestAchievement(Req r, JsonObject d)
		{
			var u = r.User;
			int mapId = r.Int("map_id"), diff = r.Int("difficulty_id");
			var map = State.Seed["maps"].AsArray().FirstOrDefault(m => GameState.I(m, "map_id") == mapId);
			var sr = map?["map_star_reward"].AsArray().FirstOrDefault(x => GameState.I(x, "difficulty_id") == diff);
			if (sr == null) throw new ApiError(7005001);
			int have = MapStars(u, mapId, diff);
			string key = mapId + "_" + diff;
			u.star_rewards.TryGetValue(key, out int last);
			var due = sr["star_reward"].AsArray().Where(x => GameState.I(x, "star_count") > last && GameState.I(x, "star_count") <= have).ToList();
			if (due.Count == 0) throw new ApiError(7005002);
			var got = due.SelectMany(x => Rewards(x["reward"])).ToList();
			AddPresent(u, "Star reward", "Map " + mapId, got);
			u.star_rewards[key] = due.Max(x => GameState.I(x, "star_count"));
			d["get_reward"] = A(got.Select(RewardJ));
			d["presents"] = PresentsJ(u);
			d["user"] = UserJ(u);
			d["last_get_star_reward_count"] = A(new[] { O("reward_star_count", u.star_rewards[key]) });
		}

		JsonObject BattleSeed(int questId) => State.Seed["battles"][questId.ToString()]?.AsObject() ?? throw new ApiError(9001001);

		void BattleStart(Req r, JsonObject d)
		{
			var u = r.User;
			bool restart = r.Int("is_restart") == 1;
			if (restart && u.battle == null) throw new ApiError(9001005);
			if (!restart)
			{
				var q = FindQuest(r.Int("quest_id")) ?? throw new ApiError(9001001);
				BattleSeed(q.QuestId);
				if (!IsOpen(u, q.Quest)) throw new ApiError(9001002);
				int stamina = GameState.I(q.Quest, "stamina");
				if (u.stamina < stamina) throw new ApiError(9001003);
				u.stamina -= stamina;
				TakeExtraPlays(u, q, 1);
				u.battle = new BattleState { quest_id = q.QuestId, deck_no = Math.Max(1, r.Int("deck_no", 1)), help_user_id = r.Int("help_user_id"), room_id = r.Str("room_id") };
				TutorialStep(u, 11, 13);	// StoryQuest2 -> Battle3rd
			}
			var b = u.battle;
			var qr = FindQuest(b.quest_id);
			var bs = BattleSeed(b.quest_id);
			var helper = b.help_user_id == 0 ? null : State.FindById(b.help_user_id);
			d["battle"] = O("quest_time_count", S(bs["quest_time_count"]), "quest_type_id", S(bs["quest_type_id"]), "extra_quest_type_id", S(bs["extra_quest_type_id"]),
				"all_battle_data", S(bs["waves"]), "get_treasure_box", A(new[] { O("treasure_box_id", 1, "num", 1) }),
				"stage_drop_coin_num", S(bs["stage_drop_coin_num"]), "quest_end_type", S(bs["quest_end_type"]), "revival_dia_num", S(bs["revival_dia_num"]),
				"reward_endure", new JsonArray(), "quest_id", b.quest_id, "deck_no", b.deck_no,
				"help_user", helper == null ? new JsonObject() : HelpUserJ(u, helper, u.friends.Contains(helper.id) ? 1 : 2),
				"difficulty_id", qr.Difficulty, "map_id", qr.MapId, "stage_id", qr.StageId, "group_id", qr.GroupId);
			PutAll(d, u);
			d["deck"] = DeckJ(u);
			d["map"] = MapsJ(u);
			d["extra"] = ExtraJ(u);
		}

		void BattleEnd(Req r, JsonObject d)
		{
			var u = r.User;
			var b = u.battle;
			if (b == null || (r.Int("quest_id") != 0 && r.Int("quest_id") != b.quest_id)) throw new ApiError(9002001);
			var qr = FindQuest(b.quest_id);
			var bs = BattleSeed(b.quest_id);
			bool win = r.Int("battle_result") == 1;
			int star = Math.Clamp(r.Int("star"), 0, 3);
			var deckChars = (u.deck.Find(x => x.no == b.deck_no) ?? u.deck.First()).chars.Where(id => id != 0).Select(u.Char).Where(c => c != null).ToList();
			d["before_chars"] = A(deckChars.Select(c => CharJ(u, c)));
			JsonObject levelup = AddUserExp(u, win ? GameState.I(bs, "add_user_exp") : 0);
			int addCharExp = win ? GameState.I(bs, "add_char_exp") : 0, addCoin = win ? GameState.I(bs, "add_coin") : 0;
			JsonNode star3 = new JsonObject();
			var clear = new JsonArray();
			if (win)
			{
				foreach (var c in deckChars) SetCharExp(c, c.exp + addCharExp);
				u.SetCur(4, u.Cur(4) + addCoin);
				Grant(u, Rewards(qr.Quest["drop_reward"]));
				foreach (var cr in bs["clear_reward"].AsArray()) { var rw = Rewards(new JsonArray(cr["reward"].DeepClone()))[0]; Grant(u, rw.item_type_id, rw.item_id, rw.num); }
				clear = (JsonArray)S(bs["clear_reward"]);
				u.stars.TryGetValue(b.quest_id, out int best);
				if (star == 3 && best < 3 && bs["star3_reward"] != null) { var rw = Rewards(new JsonArray(bs["star3_reward"].DeepClone()))[0]; Grant(u, rw.item_type_id, rw.item_id, rw.num); star3 = RewardJ(rw); }
				u.stars[b.quest_id] = Math.Max(best, Math.Max(star, 1));
				foreach (var w in bs["waves"].AsArray()) foreach (var e in w["wave_enemy_data"].AsArray()) u.defeated.Add(GameState.I(e, "char_id"));
			}
			var helper = b.help_user_id == 0 ? null : State.FindById(b.help_user_id);
			u.battle = null;
			TutorialStep(u, 13, 10);	// Battle3rd -> Evolution
			d["user_levelup"] = levelup;
			d["add_char_exp"] = V(addCharExp);
			d["star3_reward"] = star3;
			d["clear_reward"] = clear;
			d["extra_endure_reward"] = new JsonArray();
			d["add_coin"] = V(addCoin);
			d["star_add_coin"] = V(0);
			d["extra_add_coin"] = V(0);
			d["leader_reward"] = new JsonArray();
			d["meet_reward"] = new JsonObject();
			d["first_meet_users"] = helper != null && !u.friends.Contains(helper.id) ? new JsonArray(JsonValue.Create(helper.id.ToString())) : new JsonArray();
			d["max_first_meet_count"] = V(5);
			d["first_meet_count"] = V(0);
			PutAll(d, u);
			d["map"] = MapsJ(u);
			d["extra"] = ExtraJ(u);
		}

		void BattleRevival(Req r, JsonObject d)
		{
			var u = r.User;
			if (u.battle == null) throw new ApiError(9003002);
			if (!Pay(u, 50, 2, GameState.I(BattleSeed(u.battle.quest_id), "revival_dia_num"))) throw new ApiError(9003001);
			d["currencies"] = CurrenciesJ(u);
		}

		/// <summary>battle/raid (sweep): a cleared quest, count times or as many as the stamina pays, its stamina each time; the drops and coins of a win.</summary>
		void BattleRaid(Req r, JsonObject d)
		{
			var u = r.User;
			var q = FindQuest(r.Int("quest_id")) ?? throw new ApiError(9004005);
			int count = r.Int("count", 1);
			if (count <= 0) throw new ApiError(9004005);
			if (!u.stars.ContainsKey(q.QuestId)) throw new ApiError(9004002);
			int stamina = GameState.I(q.Quest, "stamina");
			count = Math.Min(count, u.stamina / stamina);	// as many runs as the stamina pays (the popup shows a sweep cut short)
			if (count == 0) throw new ApiError(80000001);	// the sweeps' callers handle it as a stamina shortage (ApiDef.eResultCode.E_STAMINA)
			u.stamina -= stamina * count;
			TakeExtraPlays(u, q, count);
			var bs = BattleSeed(q.QuestId);
			var drops = Rewards(q.Quest["drop_reward"]);
			var raid = new JsonArray();
			for (int i = 0; i < count; i++)
			{
				Grant(u, drops);
				raid.Add(O("reward_list", A(drops.Select(x => O("treasure_box_id", 1, "reward", RewardJ(x))))));
			}
			int coin = GameState.I(bs, "add_coin") * count;
			u.SetCur(4, u.Cur(4) + coin);
			d["user_levelup"] = AddUserExp(u, GameState.I(bs, "add_user_exp") * count);
			d["raid_reward"] = raid;
			d["raid_bonus"] = new JsonArray();
			d["add_coin"] = V(coin);
			d["raid_add_coin"] = V(0);
			d["user"] = UserJ(u);
			d["currencies"] = CurrenciesJ(u);
			d["items"] = ItemsJ(u);
			d["presents"] = PresentsJ(u);
			d["extra"] = ExtraJ(u);
		}

		/// <summary>online/quest: the main quests by difficulty, as ApiDef.quest_info[].</summary>
		void OnlineQuest(Req r, JsonObject d)
		{
			var qs = Quests().Where(q => !q.Extra).ToList();
			var infos = new JsonArray(qs.Select(q => q.Difficulty).Distinct().OrderBy(x => x).Select(diff =>
				(JsonNode)new JsonObject { ["difficulty_id"] = diff, ["quest_list"] = new JsonArray(qs.Where(q => q.Difficulty == diff).Select(q => q.Quest.DeepClone()).ToArray()) }).ToArray());
			PatchQuests(r.User, infos);
			d["quest"] = S(infos);
		}

		void OnlineMake(Req r, JsonObject d)
		{
			var q = FindQuest(r.Int("quest_id"));
			if (q == null || q.Extra) throw new ApiError(14003001);
			var room = new RoomData { room_id = State.NewId().ToString(), host_id = r.User.id, quest_id = q.QuestId, members = { r.User.id } };
			State.Rooms[room.room_id] = room;
			d["room_id"] = room.room_id;
		}

		RoomData Room(Req r, int unknownCode) => State.Rooms.TryGetValue(r.Str("room_id", ""), out var room) ? room : throw new ApiError(unknownCode);
	}
}
