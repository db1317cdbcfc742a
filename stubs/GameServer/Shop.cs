// Stand-in for the game's API server: gacha, the store (diamond purchases), the exchange shops, presents, missions
// and campaigns, from the seed's "gachas", "store_items", "shops", "missions" and "campaigns".
// Shops: group 1 = exchange shops (an item sells out until the lineup is reset), 2 = coins, 3 = stamina (never sell out).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServerStandIn
{
	public partial class GameServer
	{
		readonly Dictionary<string, int> _payloads = new Dictionary<string, int>();

		void RegisterShop()
		{
			On("gacha/top", (r, d) =>
			{
				// at the tutorial's Gacha step (8) the seed's tutorial gacha alone, in the rare list; else the others
				bool tutorial = r.User.tutorial == 8;
				foreach (string k in new[] { "friend", "rare", "step_up" }) d[k] = S(tutorial ? (k == "rare" ? State.Seed["gachas"]["tutorial"] : new JsonArray()) : State.Seed["gachas"][k]);
				d["is_friend_multi"] = V(0);
			});
			On("gacha/play", GachaPlay);
			On("store/top", (r, d) => { d["age_verification"] = V(r.User.age_verification); d["store_items"] = S(State.Seed["store_items"]); });
			On("store/prepare", StorePrepare);
			On("store/buy", StoreBuy);
			On("store/age_verification", (r, d) => r.User.age_verification = r.Int("overage") == 1 ? 1 : 0);
			On("shop/top", (r, d) => { d["shops"] = A(State.Seed["shops"].AsArray().Select(s => ShopJ(r.User, s))); d["is_friend_multi"] = V(0); });
			On("shop/buy", ShopBuy);
			On("shop/reset", ShopReset);
			On("shop/exchange", ShopExchange);
			On("present/top", (r, d) =>
			{
				bool history = r.Str("history") == "1";
				d["presents"] = A((history ? r.User.history : r.User.presents).Select(p => PresentJ(r.User, p)));
				if (history) d["history"] = "1";
			});
			On("present/get", PresentGet);
			On("mission/top", (r, d) => d["missions"] = MissionsJ(r.User, State.Seed["missions"]));
			On("mission/get", (r, d) => { d["presents"] = TakeMissions(r, State.Seed["missions"], 21002000); d["missions"] = MissionsJ(r.User, State.Seed["missions"]); });
			On("campaign/top", (r, d) => d["campaigns"] = CampaignsJ(r.User));
			On("campaign/get", (r, d) =>
			{
				var all = new JsonArray(State.Seed["campaigns"].AsArray().SelectMany(c => c["missions"].AsArray()).Select(m => m.DeepClone()).ToArray());
				d["presents"] = TakeMissions(r, all, 22002000);
				d["campaigns"] = CampaignsJ(r.User);
			});
		}

		/// <summary>gacha/play: id = a step's details.id; pays details (item_type_id, item_id, num) and draws details.extra_round items by probability.</summary>
		void GachaPlay(Req r, JsonObject d)
		{
			var u = r.User;
			JsonNode step = null;
			foreach (string k in new[] { "friend", "rare", "step_up", "tutorial" })
				foreach (var g in State.Seed["gachas"][k].AsArray())
					foreach (var s in g["steps"].AsArray())
						if (GameState.I(s["details"], "id") == r.Int("id")) step = s;
			if (step == null) throw new ApiError(15002001);
			var det = step["details"];
			if (!Pay(u, GameState.I(det, "item_type_id"), GameState.I(det, "item_id"), GameState.I(det, "num"))) throw new ApiError(15002003);
			var pool = step["items"].AsArray();
			int total = pool.Sum(x => GameState.I(x, "probability"));
			var drawn = new List<RewardData>();
			for (int i = 0; i < Math.Max(1, GameState.I(det, "extra_round")); i++)
			{
				int roll = State.Random.Next(Math.Max(1, total));
				var hit = pool.First();
				foreach (var x in pool) { roll -= GameState.I(x, "probability"); if (roll < 0) { hit = x; break; } }
				var rw = new RewardData { item_type_id = GameState.I(hit, "item_type_id"), item_id = GameState.I(hit, "item_id"), num = GameState.I(hit, "num") };
				Grant(u, rw.item_type_id, rw.item_id, rw.num);
				drawn.Add(rw);
			}
			TutorialStep(u, 8, 9);	// Gacha -> LevelUp
			d["user"] = UserJ(u);
			PutCharChange(d, u);
			d["rewards"] = A(drawn.Select(RewardJ));
			d["present_rewards"] = new JsonArray();
			d["steps"] = O("current", O("round", 0, "step", 0), "next", O("round", 0, "step", 0));
		}

		/// <summary>store/prepare: a payload for the purchase and hash = SHA-256 hex of it (LanritecEncryptMgr.MakeHash is assumed to be that).</summary>
		void StorePrepare(Req r, JsonObject d)
		{
			int id = r.Int("store_item_id");
			if (!State.Seed["store_items"].AsArray().Any(x => GameState.I(x, "id") == id)) throw new ApiError(16002002);
			string payload = Guid.NewGuid().ToString("N");
			_payloads[payload] = id;
			d["payload"] = payload;
			d["hash"] = Hash(payload);
		}

		/// <summary>store/buy: the receipt is not checked; a payload from store/prepare gives that store item's reward once.</summary>
		void StoreBuy(Req r, JsonObject d)
		{
			var u = r.User;
			string payload = r.Str("payload", "");
			if (!_payloads.TryGetValue(payload, out int id)) throw new ApiError(16003001);
			_payloads.Remove(payload);
			Grant(u, Rewards(State.Seed["store_items"].AsArray().First(x => GameState.I(x, "id") == id)["reward"]));
			d["user"] = UserJ(u);
			PutCharChange(d, u);
		}

		/// <summary>ApiDef.shop for the player: the current lineup (seed "lineup" lists item ids), items bought in group 1 sold out.</summary>
		JsonNode ShopJ(UserData u, JsonNode seed)
		{
			var s = seed.DeepClone().AsObject();
			int id = GameState.I(s, "id"), group = GameState.I(s, "group");
			var lineups = s["lineup"]?.AsArray();
			s.Remove("lineup");
			var items = s["items"].AsArray().Select(x => x.DeepClone()).ToList();
			if (lineups != null && lineups.Count > 0)
			{
				u.shop_lineup.TryGetValue(id, out int li);
				var ids = lineups[li % lineups.Count].AsArray().Select(x => (int)x.GetValue<double>()).ToList();
				items = ids.Select(i => items.First(x => GameState.I(x, "id") == i)).ToList();
			}
			foreach (var it in items) it["soldout"] = group == 1 && u.bought.ContainsKey(GameState.I(it, "id")) ? 1 : 0;
			s["items"] = new JsonArray(items.ToArray());
			s["renewal_time"] = GameState.Now + 86400;
			return S(s);
		}

		JsonNode ShopOf(int itemId) => State.Seed["shops"].AsArray().FirstOrDefault(s => s["items"].AsArray().Any(x => GameState.I(x, "id") == itemId));

		void ShopBuy(Req r, JsonObject d)
		{
			var u = r.User;
			int itemId = r.Int("shop_item_id");
			var shop = ShopOf(itemId) ?? throw new ApiError(17002001);
			var item = ShopJ(u, shop)["items"].AsArray().FirstOrDefault(x => x["id"].ToString() == itemId.ToString()) ?? throw new ApiError(17002001);
			if ((string)item["soldout"] == "1") throw new ApiError(17002005);
			var price = item["price"];
			if (!Pay(u, int.Parse((string)price["item_type_id"]), int.Parse((string)price["item_id"]), int.Parse((string)price["num"]))) throw new ApiError(17002004);
			var good = State.Seed["shops"].AsArray().SelectMany(s => s["items"].AsArray()).First(x => GameState.I(x, "id") == itemId);
			Grant(u, Rewards(new JsonArray(good.DeepClone())).Concat(Rewards(good["rewards"])));	// the good (item_type_id, item_id, num), then its bonus
			u.bought[itemId] = u.bought.TryGetValue(itemId, out int n) ? n + 1 : 1;
			d["shop"] = ShopJ(u, shop);
			d["user"] = UserJ(u);
			PutCharChange(d, u);
		}

		void ShopReset(Req r, JsonObject d)
		{
			var u = r.User;
			var shop = State.Seed["shops"].AsArray().FirstOrDefault(s => GameState.I(s, "id") == r.Int("shop_id"));
			var cost = shop?["reset_cost"];
			if (cost == null || cost["item_id"] == null) throw new ApiError(17003001);
			if (!Pay(u, GameState.I(cost, "item_type_id"), GameState.I(cost, "item_id"), GameState.I(cost, "num"))) throw new ApiError(17003002);
			int id = GameState.I(shop, "id");
			u.shop_lineup[id] = (u.shop_lineup.TryGetValue(id, out int li) ? li : 0) + 1;
			foreach (var it in shop["items"].AsArray()) u.bought.Remove(GameState.I(it, "id"));
			d["shop"] = ShopJ(u, shop);
			d["currencies"] = CurrenciesJ(u);
		}

		/// <summary>shop/exchange (crystallize): items (t_item ids) turn into what mExchange kind 2 names for them.</summary>
		void ShopExchange(Req r, JsonObject d)
		{
			var u = r.User;
			var ids = r.Indexed("items", "item_id");
			var nums = r.Indexed("items", "num");
			if (ids.Count == 0) throw new ApiError(17004001);
			var use = new List<(ItemData item, int num, JsonObject ex)>();
			for (int i = 0; i < ids.Count; i++)
			{
				var it = FindItem(u, int.Parse(ids[i]));
				int num = i < nums.Count ? int.Parse(nums[i]) : 1;
				var ex = it == null ? null : State.MasterRow("mExchange", x => GameState.I(x, "kind") == 2 && GameState.I(x, "m_item_type_id") == it.item_type_id && GameState.I(x, "m_item_id") == it.item_id);
				if (ex == null) throw new ApiError(17004002);
				if (num <= 0 || it.num < num) throw new ApiError(17004003);
				use.Add((it, num, ex));
			}
			foreach (var x in use)
			{
				x.item.num -= x.num;
				Grant(u, GameState.I(x.ex, "exchange_m_item_type_id"), GameState.I(x.ex, "exchange_m_item_id"), GameState.I(x.ex, "exchange_value") * x.num);
			}
			PutCharChange(d, u);
		}

		/// <summary>present/get: id = one present, absent = all; the items are given and the present goes to the history.</summary>
		void PresentGet(Req r, JsonObject d)
		{
			var u = r.User;
			int id = r.Int("id");
			var take = id == 0 ? u.presents.ToList() : u.presents.Where(p => p.id == id).ToList();
			if (take.Count == 0) throw new ApiError(10002001);
			int beforeLevel = u.level, beforeExp = u.exp, beforeMax = u.MaxStamina, beforeStamina = u.stamina;
			foreach (var p in take) { Grant(u, p.items); u.presents.Remove(p); u.history.Insert(0, p); }
			PutAll(d, u);
			d["no_added_items"] = V(0);
			d["user_levelup"] = u.exp == beforeExp ? new JsonObject() : O("is_levelup", u.level > beforeLevel, "before_user_level", beforeLevel,
				"before_user_exp", beforeExp, "before_max_stamina", beforeMax, "after_user_level", u.level, "after_user_exp", u.exp,
				"after_max_stamina", u.MaxStamina, "add_user_exp", u.exp - beforeExp, "open_quest", new JsonArray(), "before_use_stamina", beforeStamina);
		}

		/// <summary>ApiDef.mission[] for the player: achieved (seed value, or the progress kept), reached, get_reward (taken).</summary>
		JsonNode MissionsJ(UserData u, JsonNode seed)
		{
			var list = seed.DeepClone().AsArray();
			foreach (var m in list)
			{
				int id = GameState.I(m, "id");
				if (u.mission_progress.TryGetValue(id, out int ach)) m["achieved"] = ach;
				m["reached"] = GameState.I(m, "achieved") >= GameState.I(m, "require") ? 1 : 0;
				m["get_reward"] = u.missions_taken.Contains(id) ? 1 : 0;
			}
			return S(list);
		}

		JsonNode CampaignsJ(UserData u)
		{
			var list = State.Seed["campaigns"].DeepClone().AsArray();
			foreach (var c in list) c["missions"] = MissionsJ(u, c["missions"]);
			return S(list);
		}

		/// <summary>Takes the reward of mission id (0 or absent = every reached, untaken one) into the present box; answers the new presents.</summary>
		JsonArray TakeMissions(Req r, JsonNode seed, int code)
		{
			var u = r.User;
			var all = MissionsJ(u, seed).AsArray();
			int id = r.Int("id");
			var take = all.Where(m => (id == 0 || (string)m["id"] == id.ToString()) && (string)m["reached"] == "1" && (string)m["get_reward"] == "0").ToList();
			if (id != 0 && take.Count == 0)
			{
				var m = all.FirstOrDefault(x => (string)x["id"] == id.ToString());
				throw new ApiError(m != null && (string)m["get_reward"] == "1" ? code + 2 : code + 1);
			}
			var added = new List<PresentData>();
			foreach (var m in take)
			{
				int mid = int.Parse((string)m["id"]);
				u.missions_taken.Add(mid);
				var p = new PresentData { id = State.NewId(), name = "Mission reward", description = "Mission " + mid,
					items = m["rewards"].AsArray().Select(x => new RewardData { item_type_id = int.Parse((string)x["item_type_id"]), item_id = int.Parse((string)x["item_id"]), num = int.Parse((string)x["num"]) }).ToList() };
				u.presents.Add(p);
				added.Add(p);
			}
			return A(added.Select(p => PresentJ(u, p)));
		}
	}
}
