// Stand-in for the game's API server: friends (list, search, requests), blocks, profiles, the world log (soliloquy)
// and direct messages. Both players' lists change together (a request shows in my_requests and the other's others_requests).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServerStandIn
{
	public partial class GameServer
	{
		const int DiaPerNameChange = 300;	// what UINameChangeWindow asks for and shows

		void RegisterSocial()
		{
			On("friend/top", (r, d) =>
			{
				var u = r.User;
				d["friends"] = UsersJ(u, u.friends, 1);
				d["my_requests"] = UsersJ(u, u.my_requests, 2);
				d["others_requests"] = UsersJ(u, u.others_requests, 2);
				d["blocks"] = UsersJ(u, u.blocks, 2);
				d["is_friend_multi"] = V(0);
			});
			On("friend/search", FriendSearch);
			On("friend/request", FriendRequest);
			On("friend/cancel", (r, d) =>
			{
				var o = Other(r, 11004002);
				if (!r.User.my_requests.Remove(o.id)) throw new ApiError(11004001);
				o.others_requests.Remove(r.User.id);
				d["my_requests"] = UsersJ(r.User, r.User.my_requests, 2);
			});
			On("friend/agree", (r, d) =>
			{
				var o = Other(r, 11005001);
				if (!r.User.others_requests.Remove(o.id)) throw new ApiError(11005001);
				o.my_requests.Remove(r.User.id);
				if (!r.User.friends.Contains(o.id)) r.User.friends.Add(o.id);
				if (!o.friends.Contains(r.User.id)) o.friends.Add(r.User.id);
				d["friends"] = UsersJ(r.User, r.User.friends, 1);
				d["others_requests"] = UsersJ(r.User, r.User.others_requests, 2);
			});
			On("friend/denial", (r, d) =>
			{
				var o = Other(r, 11006001);
				if (!r.User.others_requests.Remove(o.id)) throw new ApiError(11006001);
				o.my_requests.Remove(r.User.id);
				d["others_requests"] = UsersJ(r.User, r.User.others_requests, 2);
			});
			On("friend/delete", (r, d) =>
			{
				var o = Other(r, 11007001);
				if (!r.User.friends.Remove(o.id)) throw new ApiError(11007001);
				o.friends.Remove(r.User.id);
				d["friends"] = UsersJ(r.User, r.User.friends, 1);
			});
			On("block/add", (r, d) =>
			{
				var u = r.User;
				var o = Other(r, 12001002);
				if (o.id == u.id) throw new ApiError(12001001);
				if (u.blocks.Contains(o.id)) throw new ApiError(12001003);
				u.blocks.Add(o.id);
				u.friends.Remove(o.id); o.friends.Remove(u.id);
				u.my_requests.Remove(o.id); o.others_requests.Remove(u.id);
				u.others_requests.Remove(o.id); o.my_requests.Remove(u.id);
				d["blocks"] = UsersJ(u, u.blocks, 2);
			});
			On("block/delete", (r, d) =>
			{
				if (!r.User.blocks.Remove(r.Int("user_id"))) throw new ApiError(12002001);
				d["blocks"] = UsersJ(r.User, r.User.blocks, 2);
			});
			On("profile/get", (r, d) =>
			{
				var o = Other(r, 13001001);
				d["profile_detail_data"] = O("detail", HelpUserJ(r.User, o, 4), "friend_num", o.friends.Count);
			});
			On("profile/set", ProfileSet);
			On("soliloquy/get", (r, d) => PutSoliloquy(r, d, true));
			On("soliloquy/write", (r, d) =>
			{
				string c = r.Str("comment", "");
				if (c.Trim().Length == 0) throw new ApiError(18002002);
				if (c.Length > 100) throw new ApiError(18002003);
				State.Soliloquy.Add(new MessageData { id = State.Soliloquy.Count + 1, user_id = r.User.id, comment = c, time = GameState.Now });
				PutSoliloquy(r, d, false);
			});
			On("message/get", (r, d) => PutMessages(r, d));
			On("message/write", (r, d) =>
			{
				var o = Other(r, 19002001);
				string c = r.Str("comment", "");
				if (c.Trim().Length == 0) throw new ApiError(19002002);
				if (c.Length > 100) throw new ApiError(19002003);
				if (o.blocks.Contains(r.User.id) || r.User.blocks.Contains(o.id)) throw new ApiError(19002008);
				State.Messages.Add(new MessageData { id = State.Messages.Count + 1, user_id = r.User.id, to_user_id = o.id, comment = c, time = GameState.Now });
				PutMessages(r, d);
			});
		}

		/// <summary>The player named by user_id (not a new player without a name); unknownCode if there is none.</summary>
		UserData Other(Req r, int unknownCode) => State.FindById(r.Int("user_id")) ?? throw new ApiError(unknownCode);

		/// <summary>friend/search by open_id (exact) or user_name (part of the name); an empty name with is_favorite = 1 recommends everyone else.</summary>
		void FriendSearch(Req r, JsonObject d)
		{
			var u = r.User;
			IEnumerable<UserData> found;
			if (r.Has("open_id")) found = State.Users.Where(o => o.open_id == r.Str("open_id"));
			else
			{
				string name = r.Str("user_name", "");
				if (name == "" && r.Int("is_favorite") != 1) throw new ApiError(11002001);
				found = State.Users.Where(o => name == "" ? !u.friends.Contains(o.id) : o.name.Contains(name, StringComparison.OrdinalIgnoreCase));
			}
			d["profile_data"] = A(found.Where(o => o.id != u.id && o.name != "" && !u.blocks.Contains(o.id)).Select(o => HelpUserJ(u, o, 4)));
		}

		void FriendRequest(Req r, JsonObject d)
		{
			var u = r.User;
			var o = Other(r, 11003010);
			if (o.id == u.id) throw new ApiError(11003001);
			if (u.friends.Contains(o.id)) throw new ApiError(11003009);
			if (u.my_requests.Contains(o.id)) throw new ApiError(11003007);
			if (u.blocks.Contains(o.id) || o.blocks.Contains(u.id)) throw new ApiError(11003008);
			u.my_requests.Add(o.id);
			if (!o.others_requests.Contains(u.id)) o.others_requests.Add(u.id);
			d["my_requests"] = UsersJ(u, u.my_requests, 2);
		}

		void ProfileSet(Req r, JsonObject d)
		{
			var u = r.User;
			if (r.Form.Count == 0) throw new ApiError(13002004);
			if (r.Has("name"))
			{
				string name = r.Str("name");
				if (name.Trim().Length == 0) throw new ApiError(13002004);
				if (name.Length > 12) throw new ApiError(13002001);
				if (name.IndexOfAny(new[] { '<', '>', '\n', '\r', '\t', '&' }) >= 0) throw new ApiError(13002002);
				if (name == u.name) throw new ApiError(13002003);
			}
			if (r.Has("comment"))
			{
				string c = r.Str("comment");
				if (c.Trim().Length == 0) throw new ApiError(13002004);   // the client reads a profile comment as required
				if (c.Contains("http://") || c.Contains("https://")) throw new ApiError(13002015);
				if (c.Count(ch => ch == '\n') >= 8) throw new ApiError(13002016);
			}
			if (r.Has("profile_t_char_id") && u.Char(r.Int("profile_t_char_id")) == null) throw new ApiError(13002009);
			if (r.Has("bbs_t_char_id") && u.Char(r.Int("bbs_t_char_id")) == null) throw new ApiError(13002009);
			if (r.Has("name") && !Pay(u, 50, 2, DiaPerNameChange)) throw new ApiError(13002014);	// the caller's case for diamonds it cannot take
			if (r.Has("name")) { u.name = r.Str("name"); u.last_name_modified_time = GameState.Now; }
			if (r.Has("comment")) u.comment = r.Str("comment");
			if (r.Has("profile_t_char_id")) u.profile_t_char_id = r.Int("profile_t_char_id");
			if (r.Has("bbs_t_char_id")) u.helper_t_char_id = r.Int("bbs_t_char_id");
			if (r.Has("bbs_m_icon_item_id")) u.bbs_m_icon_item_id = r.Int("bbs_m_icon_item_id");
			d["user"] = UserJ(u);
			d["currencies"] = CurrenciesJ(u);
		}

		JsonObject CommentJ(UserData me, MessageData m)
		{
			var author = State.FindById(m.user_id);
			return O("comment_id", m.id, "comment", m.comment, "time_diff", Math.Max(0, GameState.Now - m.time),
				"profile_detail", author == null ? new JsonObject() : HelpUserJ(me, author, 3));
		}

		void PutSoliloquy(Req r, JsonObject d, bool withId)
		{
			d["soliloquy_log"] = A(State.Soliloquy.Where(m => !r.User.blocks.Contains(m.user_id)).Reverse().Take(50).Select(m => CommentJ(r.User, m)));
			d["soliloquy_interval"] = V(30);
			if (withId) d["new_message_id"] = V(State.Messages.Where(m => m.to_user_id == r.User.id).Select(m => m.id).DefaultIfEmpty(0).Max());
		}

		void PutMessages(Req r, JsonObject d)
		{
			var mine = State.Messages.Where(m => m.to_user_id == r.User.id || m.user_id == r.User.id).ToList();
			d["message_log"] = A(Enumerable.Reverse(mine).Take(50).Select(m => CommentJ(r.User, m)));
			d["new_message_id"] = V(mine.Select(m => m.id).DefaultIfEmpty(0).Max());
		}
	}
}
