// Stand-in for the game's API server: master data, download list, account (regist, auth, take over), my page,
// tutorial, maintenance, telemetry and the debug calls.
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace GameServerStandIn
{
	public partial class GameServer
	{
		void RegisterAccount()
		{
			On("resource/get_download_contents", (r, d) => d["mdc"] = new JsonArray(), false);
			On("resource/get_master", GetMaster, false);
			On("resource/get_master_contents", GetMasterContents, false);
			On("user/regist", UserRegist, false);
			On("user/auth", UserAuth);
			On("take_over/regist", TakeOverRegist);
			On("take_over/auth", TakeOverAuth, false);
			On("my_page/top", MyPageTop);
			On("tutorial/progress", (r, d) => { int p = r.Int("progress", -1); if (p > 0) r.User.tutorial = p; d["tutorial_info"] = TutorialJ(r.User); });
			On("tutorial/save", (r, d) => { int f = r.Int("flag", -1); if (f >= 0 && !r.User.flags.Contains(f)) r.User.flags.Add(f); d["tutorial_info"] = TutorialJ(r.User); });
			On("tutorial/lucky", (r, d) => { }, false);
			On("maintenance/message", (r, d) => d["message"] = State.MaintenanceMessage, false);
			On("telemetry/diag", (r, d) => Console.Error.WriteLine("telemetry: " + r.Str("type") + " " + r.Str("log")), false);
			On("debug/item_add", DebugItemAdd);
			On("debug/item_remove", (r, d) => { r.User.items.Clear(); d["items"] = ItemsJ(r.User); });
			On("debug/char_add", DebugCharAdd);
			On("debug/session_abort", (r, d) => r.User.sid = "");
			On("debug/quest_open", DebugQuestOpen);
			On("debug/time_difference", (r, d) => { });
			On("debug/extra_count", (r, d) => { });
			On("debug/skill_add", DebugSkillAdd);
			On("debug/skill_level", DebugSkillLevel);
			On("debug/char_max", DebugCharMax);
		}

		/// <summary>The tutorial's step (Define.eTutorial) moves on at the action that ends it, from that step only: the client reads it back after.</summary>
		static void TutorialStep(UserData u, int at, int next) { if (u.tutorial == at) u.tutorial = next; }

		static string Hash(string s) => Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(s))).ToLowerInvariant();

		static readonly string[] _masterTables = { "mCurrency", "mLevel", "mLoginBonus", "mLoginBonusReward", "mLoginBonusRewardItems", "mChar",
			"mSkillActive", "mSkillPassive", "mSkillLevel", "mSkillLevelItem", "mSpecialEffect", "mItem", "mAwake", "mCharEvolution",
			"mCharEvolutionItem", "mEvolution", "mCharAwake", "mCharAwakeItem", "mAbility", "mIconItem", "mExchange", "mEvent", "mEventChar", "mEventCurrency" };

		/// <summary>Stand-in for Api_01002_GetMaster's URI: t = table name, "" = every table; one array per DataMaster list.</summary>
		void GetMaster(Req r, JsonObject d)
		{
			string t = r.Str("t", "");
			if (t != "" && !_masterTables.Contains(t)) throw new ApiError(1002001);
			foreach (string name in _masterTables) if (t == "" || t == name) d[name] = S(State.Master(name));
		}

		void GetMasterContents(Req r, JsonObject d)
		{
			d["version"] = V(State.Seed["master_version"]?.ToString() ?? "1");
			d["hash_list"] = A(_masterTables.Select(n => O("name", n, "hash", Hash(State.Master(n).ToJsonString()))));
		}

		void UserRegist(Req r, JsonObject d)
		{
			string name = r.Str("name", "");
			if (string.IsNullOrWhiteSpace(name)) throw new ApiError(2001004);
			if (name.Length > 12) throw new ApiError(2001001);
			d["tid"] = State.NewUser(name, r.Int("region", 1)).tid;
		}

		void UserAuth(Req r, JsonObject d)
		{
			var u = r.User;
			u.sid = Guid.NewGuid().ToString("N");
			string today = DateTime.UtcNow.ToString("yyyy-MM-dd");
			if (u.last_login_date != today)
			{
				u.last_login_date = today;
				u.login_day = u.login_day % 7 + 1;
				var items = State.Master("mLoginBonusRewardItems").Where(x => GameState.I(x, "m_login_bonus_id") == 1 && GameState.I(x, "m_login_bonus_reward_id") == u.login_day)
					.Select(x => new RewardData { item_type_id = GameState.I(x, "m_item_type_id"), item_id = GameState.I(x, "m_item_id"), num = GameState.I(x, "value") }).ToList();
				if (items.Count > 0) AddPresent(u, "Login bonus", "Day " + u.login_day, items);
			}
			d["session"] = O("session_id", u.sid, "expire", GameState.Now + 86400);
			d["login_reward"] = LoginRewardJ(u);
			d["entry_point"] = u.battle != null ? O("scene", "Battle", "param", "TRUE") : O("scene", "Home", "param", "0");
		}

		JsonArray LoginRewardJ(UserData u)
		{
			var bonus = State.Master("mLoginBonus").FirstOrDefault();
			if (bonus == null || u.login_day == 0) return new JsonArray();
			var rewards = State.Master("mLoginBonusRewardItems").Where(x => GameState.I(x, "m_login_bonus_reward_id") == u.login_day)
				.Select(x => O("item_type_id", GameState.I(x, "m_item_type_id"), "item_id", GameState.I(x, "m_item_id"), "num", GameState.I(x, "value")));
			return A(new[] { O("id", GameState.I(bonus, "id"), "type", GameState.I(bonus, "type"), "end_time", GameState.I(bonus, "end"), "order", u.login_day, "reward", A(rewards)) });
		}

		void TakeOverRegist(Req r, JsonObject d)
		{
			string pass = r.Str("pass", "");
			if (pass.Length == 0) throw new ApiError(3001001);
			r.User.pass_word = pass;
		}

		void TakeOverAuth(Req r, JsonObject d)
		{
			string id = r.Str("id", "");
			var u = State.Users.Find(x => x.open_id == id || x.id.ToString() == id);
			if (u == null) throw new ApiError(3002001);
			if (u.pass_word == "" || u.pass_word != r.Str("pass", "")) throw new ApiError(3002002);
			u.sid = Guid.NewGuid().ToString("N");
			d["tid"] = u.tid;
			d["session"] = O("session_id", u.sid, "expire", GameState.Now + 86400);
		}

		void MyPageTop(Req r, JsonObject d)
		{
			var u = r.User;
			PutAll(d, u);
			d["deck"] = DeckJ(u);
			d["friend_num"] = V(u.friends.Count);
			d["news_url"] = V((string)State.Seed["news_url"]);
			d["event_url"] = V((string)State.Seed["event_url"]);
			d["news_id"] = S(State.Seed["news_id"]);
			d["banners"] = S(State.Seed["banners"]);
			d["tutorial_info"] = TutorialJ(u);
			d["is_friend_multi"] = V(0);
			d["login_reward"] = LoginRewardJ(u);
		}

		void DebugItemAdd(Req r, JsonObject d)
		{
			int num = r.Int("num", 1);
			foreach (var m in State.Master("mItem")) AddItem(r.User, GameState.I(m, "m_item_type_id"), GameState.I(m, "id"), num);
			d["items"] = ItemsJ(r.User);
		}

		void DebugCharAdd(Req r, JsonObject d)
		{
			foreach (var m in State.Master("mChar"))
				if (GameState.I(m, "kind") == 1 && !r.User.chars.Exists(c => c.m_char_id == GameState.I(m, "id"))) AddChar(r.User, GameState.I(m, "id"));
			d["chars"] = CharsJ(r.User);
			d["skills"] = SkillsJ(r.User);
		}

		void DebugQuestOpen(Req r, JsonObject d)
		{
			bool extra = r.Int("quest_type", 1) == 2;
			foreach (var q in Quests().Where(q => q.Extra == extra)) if (!r.User.stars.ContainsKey(q.QuestId)) r.User.stars[q.QuestId] = 1;
		}

		void DebugSkillAdd(Req r, JsonObject d)
		{
			int level = Math.Max(1, r.Int("level", 1));
			foreach (var m in State.Master("mSkillActive")) r.User.skills.Add(new SkillData { id = NextSkillId(r.User), type = 1, m_skill_id = GameState.I(m, "id"), level = level });
			foreach (var m in State.Master("mSkillPassive")) r.User.skills.Add(new SkillData { id = NextSkillId(r.User), type = 2, m_skill_id = GameState.I(m, "id"), level = level });
			d["skills"] = SkillsJ(r.User);
		}

		void DebugSkillLevel(Req r, JsonObject d)
		{
			var s = r.User.skills.Find(x => x.id == r.Int("skill_id"));
			if (s != null) s.level = Math.Max(1, r.Int("level", 1));
			d["skills"] = SkillsJ(r.User);
		}

		void DebugCharMax(Req r, JsonObject d)
		{
			var c = r.User.Char(r.Int("char_id"));
			if (c != null) { c.level = State.CharLevelCap(c); c.exp = (int)State.LevelExp(2, c.level); }
			d["chars"] = CharsJ(r.User);
			d["skills"] = SkillsJ(r.User);
		}
	}
}
