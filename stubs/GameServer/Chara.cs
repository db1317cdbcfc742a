// Stand-in for the game's API server: characters (get, strengthen, evolution, awake), skills, the deck and the hero book.
// Rules come from the master tables: mItem.value is the exp an item gives, mLevel kind 2 the cumulative exp of a level,
// mAwake.max_level the level cap, mCharEvolution(Item)/mCharAwake(Item) the materials (require_value in coins), mSkillLevelItem/mSkillLevel
// skill exp (require_value coins a point of exp).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServerStandIn
{
	public partial class GameServer
	{
		const int DiaPerEvolution = 100;

		void RegisterChara()
		{
			On("char/get", CharGet);
			On("char/strengthen", CharStrengthen);
			On("char/evolution", (r, d) => CharEvolution(r, d, false));
			On("char/awake", CharAwake);
			On("char/strengthen_by_dia", CharStrengthenByDia);
			On("char/evolution_by_dia", (r, d) => CharEvolution(r, d, true));
			On("skill/strengthen", SkillStrengthen);
			On("skill/equip", SkillEquip);
			On("skill/generate", SkillGenerate);
			On("deck/change", DeckChange);
			On("book/get", (r, d) => d["enemy_book"] = A(State.Master("mChar").Where(m => GameState.I(m, "kind") != 1).Select(m =>
				O("m_char_id", GameState.I(m, "id"), "is_enable", r.User.chars.Exists(c => c.m_char_id == GameState.I(m, "id")) || r.User.defeated.Contains(GameState.I(m, "id"))))));
		}

		static void PutCharChange(JsonObject d, UserData u)
		{
			d["chars"] = CharsJ(u);
			d["skills"] = SkillsJ(u);
			d["currencies"] = CurrenciesJ(u);
			d["items"] = ItemsJ(u);
		}

		/// <summary>char/get: id = m_char_id; unlocks the character with its parts (mChar.required_*).</summary>
		void CharGet(Req r, JsonObject d)
		{
			var u = r.User;
			var m = State.MChar(r.Int("id"));
			if (m == null || GameState.I(m, "required_m_item_id") == 0) throw new ApiError(5001004);
			if (u.chars.Exists(c => c.m_char_id == GameState.I(m, "id"))) throw new ApiError(5001003);
			if (!TakeItem(u, GameState.I(m, "required_m_item_type_id"), GameState.I(m, "required_m_item_id"), GameState.I(m, "required_value"))) throw new ApiError(5001001);
			AddChar(u, GameState.I(m, "id"));
			PutCharChange(d, u);
		}

		void SetCharExp(CharData c, long exp)
		{
			int cap = State.CharLevelCap(c);
			c.exp = (int)Math.Min(exp, State.LevelExp(2, cap));
			c.level = State.LevelFor(2, c.exp, cap);
		}

		void CharStrengthen(Req r, JsonObject d)
		{
			var u = r.User;
			var c = u.Char(r.Int("char_id"));
			if (c == null) throw new ApiError(5002004);
			if (c.level >= State.CharLevelCap(c)) throw new ApiError(5002002);
			var ids = r.Indexed("items", "item_id");
			var nums = r.Indexed("items", "num");
			if (ids.Count == 0) throw new ApiError(5002005);
			var use = new List<(ItemData item, int num, int exp)>();
			for (int i = 0; i < ids.Count; i++)
			{
				var it = FindItem(u, int.Parse(ids[i]));
				int num = i < nums.Count ? int.Parse(nums[i]) : 1;
				var m = it == null ? null : State.MItem(it.item_id);
				if (it == null || m == null || num <= 0 || it.num < num || GameState.I(m, "value") <= 0) throw new ApiError(5002005);
				use.Add((it, num, GameState.I(m, "value")));
			}
			long exp = c.exp;
			foreach (var x in use) { x.item.num -= x.num; exp += (long)x.exp * x.num; }
			SetCharExp(c, exp);
			TutorialStep(u, 9, 11);	// LevelUp -> StoryQuest2
			PutCharChange(d, u);
		}

		/// <summary>char/strengthen_by_dia: level = how many levels to add, a diamond per 100 exp they need (as the client counts).</summary>
		void CharStrengthenByDia(Req r, JsonObject d)
		{
			var u = r.User;
			var c = u.Char(r.Int("char_id"));
			int up = r.Int("level");
			if (c == null || up <= 0) throw new ApiError(5007004);
			if (c.level + up > State.CharLevelCap(c)) throw new ApiError(5007002);
			if (!Pay(u, 50, 2, (int)Math.Ceiling((State.LevelExp(2, c.level + up) - c.exp) / 100.0))) throw new ApiError(5007001);
			SetCharExp(c, State.LevelExp(2, c.level + up));
			PutCharChange(d, u);
		}

		void CharEvolution(Req r, JsonObject d, bool byDia)
		{
			var u = r.User;
			var c = u.Char(r.Int("char_id"));
			int code = byDia ? 5008000 : 5003000;
			if (c == null) throw new ApiError(code + 1);
			var evo = State.MasterRow("mCharEvolution", x => GameState.I(x, "m_char_id") == c.m_char_id && GameState.I(x, "from_m_evolution_id") == c.m_evolution_id);
			if (evo == null) throw new ApiError(code + 2);
			if (byDia) { if (!Pay(u, 50, 2, DiaPerEvolution)) throw new ApiError(code + 3); }
			else
			{
				var items = State.Master("mCharEvolutionItem").Where(x => GameState.I(x, "m_char_evolution_id") == GameState.I(evo, "id")).ToList();
				if (items.Any(x => (u.items.Find(i => i.item_type_id == GameState.I(x, "m_item_type_id") && i.item_id == GameState.I(x, "m_item_id"))?.num ?? 0) < GameState.I(x, "value"))) throw new ApiError(code + 3);
				if (!Pay(u, 52, 4, GameState.I(evo, "require_value"))) throw new ApiError(code + 4);	// coins, as the client checks them (require_value)
				foreach (var x in items) TakeItem(u, GameState.I(x, "m_item_type_id"), GameState.I(x, "m_item_id"), GameState.I(x, "value"));
			}
			c.m_evolution_id = GameState.I(evo, "to_m_evolution_id");
			TutorialStep(u, 10, 0);	// Evolution -> Clear
			PutCharChange(d, u);
		}

		/// <summary>char/awake: type 1 = next awake stage, 2 = limit break (max_awake); materials from mCharAwakeItem, coins require_value.</summary>
		void CharAwake(Req r, JsonObject d)
		{
			var u = r.User;
			var c = u.Char(r.Int("char_id"));
			int type = r.Int("type", 1);
			if (c == null) throw new ApiError(5005004);
			if (type == 2 && c.max_awake != 0) throw new ApiError(5005007);
			var aw = State.MasterRow("mCharAwake", x => GameState.I(x, "m_char_id") == c.m_char_id && GameState.I(x, "from_m_awake_id") == (type == 2 ? 0 : c.m_awake_id) && GameState.I(x, "type") == type);
			if (aw == null) throw new ApiError(type == 2 ? 5005007 : 5005005);
			var items = State.Master("mCharAwakeItem").Where(x => GameState.I(x, "m_char_awake_id") == GameState.I(aw, "id")).ToList();
			if (items.Any(x => (u.items.Find(i => i.item_type_id == GameState.I(x, "m_item_type_id") && i.item_id == GameState.I(x, "m_item_id"))?.num ?? 0) < GameState.I(x, "value"))) throw new ApiError(5005001);
			if (!Pay(u, 52, 4, GameState.I(aw, "require_value"))) throw new ApiError(5005002);	// coins: the ultimate page shows require_value as its coin cost
			foreach (var x in items) TakeItem(u, GameState.I(x, "m_item_type_id"), GameState.I(x, "m_item_id"), GameState.I(x, "value"));
			if (type == 2) c.max_awake = 1;
			else c.m_awake_id = GameState.I(aw, "m_awake_id");
			PutCharChange(d, u);
		}

		static int SlotSkill(CharData c, int slot) => slot switch { 1 => c.skill_1, 2 => c.skill_2, 3 => c.skill_3, 4 => c.skill_4, _ => -1 };
		static void SetSlotSkill(CharData c, int slot, int id) { switch (slot) { case 1: c.skill_1 = id; break; case 2: c.skill_2 = id; break; case 3: c.skill_3 = id; break; case 4: c.skill_4 = id; break; } }

		int SkillMaxLevel(SkillData s)
		{
			var m = State.MasterRow(s.type == 1 ? "mSkillActive" : "mSkillPassive", x => GameState.I(x, "id") == s.m_skill_id);
			return m == null ? 1 : GameState.I(m, s.type == 1 ? "skill_max_level" : "max_level");
		}

		void SkillStrengthen(Req r, JsonObject d)
		{
			var u = r.User;
			var c = u.Char(r.Int("char_id"));
			var s = c == null ? null : u.skills.Find(x => x.id == SlotSkill(c, r.Int("slot")));
			if (s == null) throw new ApiError(6001006);
			int max = SkillMaxLevel(s);
			if (s.level >= max) throw new ApiError(6001010);
			var ids = r.Indexed("items", "item_id");
			var nums = r.Indexed("items", "num");
			if (ids.Count == 0) throw new ApiError(6001007);
			int exp = 0;
			var use = new List<(ItemData item, int num)>();
			for (int i = 0; i < ids.Count; i++)
			{
				var it = FindItem(u, int.Parse(ids[i]));
				int num = i < nums.Count ? int.Parse(nums[i]) : 1;
				var m = it == null ? null : State.MasterRow("mSkillLevelItem", x => GameState.I(x, "m_item_type_id") == it.item_type_id && GameState.I(x, "m_item_id") == it.item_id);
				if (m == null || num <= 0 || it.num < num) throw new ApiError(6001007);
				exp += GameState.I(m, "value") * num;
				use.Add((it, num));
			}
			int total = s.exp + exp, level = s.level;
			JsonObject Row(int lv) => State.MasterRow("mSkillLevel", x => GameState.I(x, "type") == s.type && GameState.I(x, "level") == lv);
			while (level < max && Row(level + 1) != null && GameState.I(Row(level + 1), "exp") <= total) level++;
			// coins as the popup counts them: the next level's require_value a point of exp (at the top level, of the exp it took)
			var price = Row(level < max ? level + 1 : level);
			if (price != null && !Pay(u, 52, 4, GameState.I(price, "require_value") * (level < max ? exp : exp - (total - GameState.I(price, "exp"))))) throw new ApiError(6001002);
			foreach (var x in use) x.item.num -= x.num;
			(s.exp, s.level) = (total, level);
			PutCharChange(d, u);
		}

		void SkillEquip(Req r, JsonObject d)
		{
			var u = r.User;
			var c = u.Char(r.Int("char_id"));
			int slot = r.Int("slot") + 2;	// the sub slots: 1 (active) is skill_3, 2 (passive) skill_4
			if (c == null || slot < 3 || slot > 4) throw new ApiError(6002004);
			var s = u.skills.Find(x => x.id == r.Int("skill_id"));
			if (s == null && r.Int("skill_id") != 0) throw new ApiError(6002005);	// 0 takes the skill off
			foreach (var other in u.chars) for (int i = 1; i <= 4; i++) if (s != null && SlotSkill(other, i) == s.id) SetSlotSkill(other, i, 0);
			SetSlotSkill(c, slot, s?.id ?? 0);
			d["chars"] = CharsJ(u);
			d["skills"] = SkillsJ(u);
		}

		/// <summary>skill/generate: the main skill in slot 1 or 2 makes a skill ball, a new skill of its kind at level 1 (the player equips it in a sub slot).</summary>
		void SkillGenerate(Req r, JsonObject d)
		{
			var u = r.User;
			var c = u.Char(r.Int("char_id"));
			int slot = r.Int("slot");
			var main = c == null || slot < 1 || slot > 2 ? null : u.skills.Find(x => x.id == SlotSkill(c, slot));
			if (main == null) throw new ApiError(6003005);
			u.skills.Add(new SkillData { id = NextSkillId(u), type = main.type, m_skill_id = main.m_skill_id });
			d["chars"] = CharsJ(u);
			d["skills"] = SkillsJ(u);
		}

		void DeckChange(Req r, JsonObject d)
		{
			var u = r.User;
			int main = r.Int("main_deck_no", 1);
			if (main < 1 || main > 3) throw new ApiError(20001001);
			for (int no = 1; no <= 3; no++)
			{
				if (!r.Has("change_deck_data[" + no + "][1]")) continue;
				var ids = Enumerable.Range(1, 4).Select(j => r.Int("change_deck_data[" + no + "][" + j + "]")).ToList();
				if (ids.Any(id => id != 0 && u.Char(id) == null)) throw new ApiError(20001002);
				if (ids.Where(id => id != 0).GroupBy(id => id).Any(g => g.Count() > 1)) throw new ApiError(20001003);
				var deck = u.deck.Find(x => x.no == no);
				if (deck == null) u.deck.Add(deck = new DeckData { no = no });
				deck.chars = ids;
			}
			foreach (var deck in u.deck) deck.main = deck.no == main ? 1 : 0;
			d["deck"] = DeckJ(u);
		}
	}
}
