// The editor's part of the game: the first scene's objects, GameManager's table of game states, and what each
// scene holds (its root components and tags). The art and layout in those scenes are placeholders (DESIGN.md).
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Scenes
{
	public const string First = CommonScene.CommonSceneName;

	/// <summary>Each scene: its name, then its root components ("Type" or "Type#Tag").</summary>
	static readonly string[][] _table =
	{
		new[] { "Title", "Title" },
		new[] { "EntryName", "EntryName" },
		new[] { "Home", "UIHomeManager#UIManager", "HomeCharaStatus", "UILoginBonus", "UIBannerManager", "UIMenuBar#MenuBar", "UIMenuDock#UIMenuDock", "UIUserInfo#UIUserInfo" },
		new[] { "Menu", "UIMenuManager#UIManager", "UIMenuBar#MenuBar", "UIUserInfo#UIUserInfo" },
		new[] { "Chara", "UICharaManager#UIManager", "UIChara_CharaListPanel", "UIChara_PowupPanel", "UIChara_CommonUIs", "UIChara_PowupUIs",
			"UIChara_AwakeUIs", "UICharaContants_Level", "UICharaContants_PowUp", "UICharaContants_Skill", "UICharaContants_Ougi", "UICharaContants_Awake",
			"UIMenuBar#MenuBar", "UIUserInfo#UIUserInfo" },
		new[] { "Gacha", "UIGachaManager#UIManager", "UIMenuBar#MenuBar", "UIUserInfo#UIUserInfo" },
		new[] { "Gacha_Direction", "UIGachaDirection", "UIGachaCutIn" },
		new[] { "Friend", "UIFriendManager#UIManager", "UIMenuBar#MenuBar", "UIUserInfo#UIUserInfo" },
		new[] { "Shop", "UIShopManager#UIManager", "UIMenuBar#MenuBar", "UIUserInfo#UIUserInfo" },
		new[] { "Mission", "UIMissionManager#UIManager", "UIMenuBar#MenuBar", "UIUserInfo#UIUserInfo" },
		new[] { "Campaign", "UICampaignManager#UIManager", "UIMenuBar#MenuBar", "UIUserInfo#UIUserInfo" },
		new[] { "Quest", "UIQuestManager#UIManager", "UIMenuBar#MenuBar", "UIMenuDock#UIMenuDock", "UIUserInfo#UIUserInfo" },
		new[] { "ExtraQuest", "UIExQuestManager#UIManager", "UIMenuBar#MenuBar", "UIUserInfo#UIUserInfo" },
		new[] { "MultiMain", "UIMultiManager#UIManager", "UIMenuBar#MenuBar", "UIUserInfo#UIUserInfo" },
		new[] { "StoryPart", "UIStoryManager#UIManager" },
		new[] { "Battle", "BattleManager#BattleManager", "PlayerController#PlayerController", "CameraController#MainCamera", "HateController#HateController", "CombineManager#CombineController" },
		new[] { "Result", "UIResultManager#UIManager" },
		new[] { "Tut01_PreOp", "Tut01_PreOp" },
		new[] { "Tut03_PostOp", "Tut03_PostOp" },
		new[] { "Tut04_Opening", "Tut04_Opening" },
		new[] { "Tut05_Story", "Tut05_Story" },
		new[] { "SampleSceneSelect", "SampleSceneSelect" },
		new[] { "StoryDebug", "StoryDebug" },
	};

	/// <summary>
	/// Scene parts that the editor put inside another part (the code shows and hides them with it): the part (or the scene), then
	/// those inside it; "-" marks one that starts hidden. The Chara scene opens on its list: the power-up panel shows when a
	/// character is picked, with its common part and either its tabs' contents (SetContent shows one, hides the one before) or awakening.
	/// A script's own part ("Owner._field") holds others of its fields: another player's profile hides the player's own controls,
	/// the Menu's password page its inputs once issued.
	/// </summary>
	static readonly string[][] _inside =
	{
		new[] { "Chara", "-UIChara_PowupPanel" },
		new[] { "UIChara_PowupPanel", "UIChara_CommonUIs", "UIChara_PowupUIs", "UIChara_AwakeUIs" },
		new[] { "UIChara_PowupUIs", "-UICharaContants_Level", "-UICharaContants_PowUp", "-UICharaContants_Skill", "-UICharaContants_Ougi" },
		new[] { "UIChara_AwakeUIs", "UICharaContants_Awake" },
		new[] { "UIProfileWindow._playerProfObj", "_commentInput" },
		new[] { "UIProfileWindow._configTab", "_confBgmOnBtn", "_confBgmOffBtn", "_confSeOnBtn", "_confSeOffBtn", "_confBbsIcon", "_confBbsFrame", "_confBbsKira", "_confSolOnBtn", "_confSolOffBtn" },
		new[] { "UIMenuContent_IssuePass.pass1_object", "_pass_input1" }, new[] { "UIMenuContent_IssuePass.pass2_object", "_pass_input2" },
	};
	static void Nest(GameObject root)
	{
		var parts = root.transform.Cast<Transform>().Append(root.transform).ToLookup(t => t.name.TrimStart('@'));
		foreach (string[] p in _inside.Where(p => parts.Contains(p[0])))
			foreach (string name in p.Skip(1))
			{
				Transform part = parts[name.TrimStart('-')].First();
				part.SetParent(parts[p[0]].First(), false);
				part.gameObject.SetActive(name[0] != '-');
			}
	}
	static void NestParts(Component c)
	{
		foreach (string[] p in _inside.Where(p => p[0].StartsWith(c.GetType().Name + ".")))
			foreach (string name in p.Skip(1)) Part(c, name).transform.SetParent(Part(c, p[0].Substring(p[0].IndexOf('.') + 1)).transform, false);
	}

	/// <summary>Sub-scenes, loaded over their main scene (LanritecSceneManager's list).</summary>
	static readonly string[][] _subScenes = { new[] { "Battle", "Result" }, new[] { "Gacha", "Gacha_Direction" } };

	/// <summary>The first scene: the game's singletons, the UI root and its camera (CommonScene starts the boot).</summary>
	static readonly string[] _firstScene =
	{
		"GameManager", "CommonScene", "LanritecSceneManager", "LanritecAppCfg", "LanritecAppData",
		"LanritecErrorEvent", "LanritecDebug", "LanritecDebugInfo", "LanritecDebugWindow", "LanritecTimeScale", "LanritecSndChannel", "SnkpSndData",
		"LanritecFadeAnimationScript", "CommonDialogManager", "LocalizeText", "CharaUVRects", "Api_LogManager", "PhotonManager#PhotonManager",
	};

	static Type GameType(string name) { return typeof(GameManager).Assembly.GetType(name, true); }

	/// <summary>A scene object the editor made: a placeholder holding the component (its serialized fields get placeholders).</summary>
	public static GameObject SceneObject(string spec)
	{
		string[] p = spec.Split('#');
		var go = new GameObject("@" + p[0]) { isPlaceholder = true };
		if (p.Length > 1) go.tag = p[1];
		Engine.AddSceneComponent(go, GameType(p[0]));
		return go;
	}

	static void UIRoot()
	{
		var root = new GameObject("UI Root") { isPlaceholder = true, tag = "UIRoot" };
		root.AddComponent<UIRoot>();
		// NGUI's UI camera is untagged: a scene's own camera is the main one (the battle's holds CameraController)
		var cam = new GameObject("Camera");
		cam.transform.SetParent(root.transform, false);
		cam.AddComponent<Camera>();
		cam.AddComponent<UICamera>();
	}

	/// <summary>
	/// The inspector's wiring of the pop-up windows (SnkpPopWindow's events), the same in every window prefab:
	/// each event calls the window's own public handler of the matching name.
	/// </summary>
	static readonly string[][] _popWindowWiring =
	{
		new[] { "_popupEventOKButton", "PushOK", "PushRight", "PushRightt" },
		new[] { "_popupEventCancelButton", "PushCancel", "PushLeft" },
		new[] { "_popupEventCloseButton", "PushClose", "OnPushCloseBtn" },
		new[] { "_popupEventBackMask", "PushBackMask" },
		new[] { "_popupEventFinishedPopup", "OnFinishedPopup" },
		new[] { "_popupEventFinishedPopdown", "OnFinishedPopdown" },
	};
	static void WireEvents(Component c)
	{
		if (!(c is SnkpPopWindow)) return;
		foreach (string[] w in _popWindowWiring)
		{
			string handler = w.Skip(1).FirstOrDefault(m => c.GetType().GetMethod(m, BindingFlags.Instance | BindingFlags.Public, null, Type.EmptyTypes, null) != null);
			var ev = (UnityEngine.Events.UnityEvent)typeof(SnkpPopWindow).GetField(w[0], BindingFlags.Instance | BindingFlags.NonPublic).GetValue(c);
			if (handler != null && ev != null) ev.AddPersistentListener(c, handler);
		}
	}

	/// <summary>
	/// The window prefabs and scene parts that scene fields point to and that the code opens without asking for their script
	/// (NGUITools.AddChild, SetActive): "Owner._field" and the script the prefab holds (a prefab asked for a script grows it).
	/// </summary>
	static readonly string[][] _prefabs =
	{
		new[] { "UIHomeManager._presentBoxWindowPref", "UIPresentBoxWindow" },
		new[] { "UIHomeManager._newsWindowPrefab", "UINewsWindow" },
		new[] { "UIHomeManager._profileWindowPref", "UIProfileWindow" },
		new[] { "UIMenuDock._presentBoxWindowPref", "UIPresentBoxWindow" },
		new[] { "UIUserInfo._sutaminaWdwPrefab", "UIPurchaseWindow_Stamina" },
		new[] { "UIUserInfo._coinWdwPrefab", "UIPurchaseWindow_Coin" },
		new[] { "UIQuestWindow._sutaminaWdwPrefab", "UIPurchaseWindow_Stamina" },
		new[] { "UIMultiManager._multiMainObj", "UIMultiContent_Main" }, new[] { "UIMultiManager._hostObj", "UIMultiContent_Host" },
		new[] { "UIMenuContent_Menu._currencyInfoWindowPref", "UICurrencyWindow" },
		new[] { "UIMenuContent_TakeOver._takeoverWindowPref", "UITakeoverWindow" },
		new[] { "UIMenuBar._messageLogWindowPref", "UIMessageLogWindow" }, new[] { "UIProfileWindow._messageLogWdwPref", "UIMessageLogWindow" },
	};
	/// <summary>Fields that point to a prefab though their name does not say so ("Owner._field").</summary>
	static readonly string[] _prefabFields = { "UIQuestItem_Quest._questSweepWindow", "UIExQuest_Difficult._questSweepWindow", "UIBannerManager._bannerItem", "UIBannerManager._bannerBtnItem" };
	static void HoldPrefabs(Component c)
	{
		foreach (string p in _prefabFields.Where(p => p.StartsWith(c.GetType().Name + ".")))
		{
			FieldInfo f = c.GetType().GetField(p.Substring(p.IndexOf('.') + 1), BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
			GameObject blank = Part(c, f.Name);
			if (blank == null) continue;
			UnityEngine.Object.DestroyImmediate(blank);
			GameObject prefab = Engine.CreatePlaceholderAsset(f.Name);
			f.SetValue(c, f.FieldType == typeof(GameObject) ? prefab : (object)prefab.GetComponent(f.FieldType));
		}
		foreach (string[] p in _prefabs.Where(p => p[0].StartsWith(c.GetType().Name + ".")))
		{
			FieldInfo f = c.GetType().GetField(p[0].Substring(p[0].IndexOf('.') + 1), BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
			if (f?.GetValue(c) is GameObject prefab) prefab.GetComponent(GameType(p[1]));
		}
	}

	/// <summary>Scene objects whose name the code reads (the editor's names): "Owner._field" and the object's name.</summary>
	static readonly string[][] _objectNames =
	{
		new[] { "UIMenuBar._btn_Home", "Home" }, new[] { "UIMenuBar._btn_Quest", "Quest" }, new[] { "UIMenuBar._btn_Event", "Event" },
		new[] { "UIMenuBar._btn_Multi", "Multi" }, new[] { "UIMenuBar._btn_Chara", "Charactor" }, new[] { "UIMenuBar._btn_Gacha", "Gacha" },
		new[] { "UIMenuBar._btn_Shop", "Shop" },
		new[] { "UIMessageLogWindow._worldTab", "World Tab" }, new[] { "UIMessageLogWindow._privateTab", "Private Tab" },
	};
	static void NameObjects(Component c)
	{
		foreach (string[] p in _objectNames.Where(p => p[0].StartsWith(c.GetType().Name + ".")))
		{
			FieldInfo f = c.GetType().GetField(p[0].Substring(p[0].IndexOf('.') + 1), BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
			if (f?.GetValue(c) is Component part) part.gameObject.name = p[1];
		}
	}

	/// <summary>
	/// Tab bars that only the editor's wiring reaches: the owner, then its handlers. One UIToggle a handler, named after it, in
	/// one group (the first on at start), whose onChange calls the handler with the tab.
	/// </summary>
	static readonly string[][] _tabBars =
	{
		new[] { "UIFriendManager", "Tab_FriendList", "Tab_RequestReceive", "Tab_RequestSend", "Tab_Search", "Tab_Block" },
	};
	/// <summary>Tab bars made of scene parts: "Owner.Handler", then the tabs' fields; each tab's UIToggle (one group) calls the handler with the tab.
	/// A prefab's toggle (the character icons) puts each copy in its group (the code sets the copy's call).</summary>
	static readonly string[][] _tabFields =
	{
		new[] { "UIChara_PowupUIs.OnChangeTab", "_tabObj_Level", "_tabObj_PowUp", "_tabObj_Skill", "_tabObj_Ougi" },
		new[] { "UIMessageLogWindow.OnChangeTab", "_worldTab", "_privateTab" },
		new[] { "UIChara_CommonUIs.OnChangeChara", "_charaIconPrefab" }, new[] { "CharaSelectWindow.OnChangeChara", "_charaIconPrefab" },
	};
	/// <summary>Buttons and input fields that the editor wired to their owner's handler: "Owner._field", the handler (a button's onClick, an input's onChange).</summary>
	static readonly string[][] _controls =
	{
		new[] { "UITakeoverWindow._btn", "OnPushTakeover" }, new[] { "UITakeoverWindow._codeInput", "OnChangeInput" }, new[] { "UITakeoverWindow._passInput", "OnChangeInput" },
		new[] { "StoryDebug._btnStart", "OnPushStart" },
		new[] { "UIProfileWindow._confBgmOnBtn", "SetBgmOn" }, new[] { "UIProfileWindow._confBgmOffBtn", "SetBgmOff" }, new[] { "UIProfileWindow._confSeOnBtn", "SetSeOn" },
		new[] { "UIProfileWindow._confSeOffBtn", "SetSeOff" }, new[] { "UIProfileWindow._confSolOnBtn", "SetSolOn" }, new[] { "UIProfileWindow._confSolOffBtn", "SetSolOff" },
	};
	/// <summary>Input fields inside a scene part that handlers take as arguments: "Owner._field", the fields; the part starts hidden.</summary>
	static readonly string[][] _inputs =
	{
		new[] { "UIFriendManager._searchViewObj", "NameInput", "IDInput" },
		new[] { "UIMultiManager._hostObj", "WatchwordInput" },
	};
	static void MakeTabsAndInputs(Component c)
	{
		foreach (string[] p in _tabBars.Where(p => p[0] == c.GetType().Name))
			for (int i = 1; i < p.Length; i++)
			{
				var tab = new GameObject(p[i]) { isPlaceholder = true };
				tab.transform.SetParent(c.transform, false);
				UIToggle toggle = tab.AddComponent<UIToggle>();
				toggle.group = Array.IndexOf(_tabBars, p) + 1;
				toggle.startsActive = i == 1;
				var call = new EventDelegate((MonoBehaviour)c, p[i]);
				call.parameters[0].value = tab;
				toggle.onChange.Add(call);
			}
		foreach (string[] p in _tabFields.Where(p => p[0].StartsWith(c.GetType().Name + ".")))
			foreach (string name in p.Skip(1))
			{
				GameObject tab = Part(c, name);
				UIToggle toggle = tab.GetComponent<UIToggle>();
				toggle.group = 100 + Array.IndexOf(_tabFields, p);
				var call = new EventDelegate((MonoBehaviour)c, p[0].Substring(p[0].IndexOf('.') + 1));
				call.parameters[0].value = tab;
				toggle.onChange.Add(call);
			}
		foreach (string[] p in _controls.Where(p => p[0].StartsWith(c.GetType().Name + ".")))
		{
			object part = Field(c, p[0].Substring(p[0].IndexOf('.') + 1));
			(part is UIInput input ? input.onChange : ((UIButton)part).onClick).Add(new EventDelegate((MonoBehaviour)c, p[1]));
		}
		foreach (string[] p in _inputs.Where(p => p[0].StartsWith(c.GetType().Name + ".")))
		{
			FieldInfo f = c.GetType().GetField(p[0].Substring(p[0].IndexOf('.') + 1), BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
			if (!(f?.GetValue(c) is GameObject part)) continue;
			foreach (string name in p.Skip(1)) new GameObject(name) { isPlaceholder = true }.AddComponent<UIInput>().transform.SetParent(part.transform, false);
			part.SetActive(false);
		}
	}

	/// <summary>Serialized arrays and lists the editor filled with the scene's own parts: "Owner._field", then the parts' names ("Group/Name": under a group).</summary>
	static readonly string[][] _arrays =
	{
		new[] { "UIQuestManager._starTfs", "0", "1", "2" },
		new[] { "UIQuestItem_Quest._stars", "Star1", "Star2", "Star3" },
		new[] { "UIQuest_Info._stars", "Star1", "Star2", "Star3" },
		new[] { "UIMultiItem_Quest._stars", "Star1", "Star2", "Star3" },
		new[] { "UIQuest_Party._teamContainers", "Leader", "Member1", "Member2", "Member3" },
		new[] { "UIMultiContent_Main._charaIcon", "Chara1", "Chara2", "Chara3" }, new[] { "UIMultiContent_Main._noCharaObj", "NoChara1", "NoChara2", "NoChara3" },
		new[] { "UIMulti_QuestSelect._difficultBtns", "Normal", "Hard", "Expert", "Master" },
		new[] { "UIMulti_PartyWait._partySlot", "Host", "Guest1", "Guest2", "Guest3" },
		new[] { "UICharaContants_Level._itemIconList", "Item1", "Item2", "Item3", "Item4", "Item5" },
		new[] { "UICharaContants_Level._itemExpList", "Exp1", "Exp2", "Exp3", "Exp4", "Exp5" },
		new[] { "UICharaContants_Skill._skills", "Main1", "Main2", "Sub1", "Sub2" }, new[] { "UICharaContants_Skill._slot", "Slot1", "Slot2", "Slot3", "Slot4" },
		new[] { "PlayerController._tresureValue", "TresureWh", "TresureBl", "TresureGd" },
		new[] { "ResultStar._starObj", "Star1", "Star2", "Star3" },
		new[] { "ResultStar._starLabel", "StarLabel1", "StarLabel2", "StarLabel3" },
		new[] { "UIExQuest_Difficult._diffBtns", "Difficult/Normal", "Difficult/Hard", "Difficult/Expert", "Difficult/Master" },
		new[] { "UIExQuest_Difficult._sweepBtns", "Sweep/Normal", "Sweep/Hard", "Sweep/Expert", "Sweep/Master" },
		new[] { "UIExQuest_Info._stars", "Star1", "Star2", "Star3" },
	};
	static void FillArrays(Component c)
	{
		foreach (string[] p in _arrays.Where(p => p[0].StartsWith(c.GetType().Name + ".")))
		{
			FieldInfo f = c.GetType().GetField(p[0].Substring(p[0].IndexOf('.') + 1), BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
			Type t = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType.GetGenericArguments()[0];
			var parts = Array.CreateInstance(t, p.Length - 1);
			for (int i = 1; i < p.Length; i++)
			{
				int slash = p[i].LastIndexOf('/');
				var go = new GameObject(p[i].Substring(slash + 1)) { isPlaceholder = true };
				go.transform.SetParent(slash < 0 ? c.transform : c.transform.Find(p[i].Substring(0, slash)), false);
				parts.SetValue(t == typeof(GameObject) ? go : (object)go.GetComponent(t), i - 1);
			}
			f.SetValue(c, f.FieldType.IsArray ? parts : Activator.CreateInstance(f.FieldType, parts));
		}
	}

	/// <summary>
	/// The quest window prefab (UIQuestWindow): its four contents start hidden; a change of content is a fade of the
	/// contents played by PopWindow's UIPlayTween, at whose end the old content closes and the new one opens; the first
	/// content opens once the window has popped up.
	/// </summary>
	static void QuestWindowLayout(Component c)
	{
		if (!(c is UIQuestWindow w) || !w.gameObject.isPlaceholder) return;
		Transform pop = w.transform.Find("PopWindow"), contents = pop.Find("Contents");
		foreach (string n in new[] { "QuestSelect", "QuestInfo", "HelperSelect", "PartySelect" }) contents.Find(n).gameObject.SetActive(false);
		TweenAlpha fade = contents.gameObject.AddComponent<TweenAlpha>();
		fade.duration = 0.1f;
		fade.enabled = false;
		UIPlayTween play = pop.gameObject.AddComponent<UIPlayTween>();
		play.tweenTarget = contents.gameObject;
		EventDelegate.Add(play.onFinished, new EventDelegate(w, "OnFinishTween_Close"));
		EventDelegate.Add(play.onFinished, new EventDelegate(w, "OnFinishTween_Open"));
		((UnityEngine.Events.UnityEvent)typeof(SnkpPopWindow).GetField("_popupEventFinishedPopup", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(w))
			.AddPersistentListener(w, "OnFinishTween_Open");
	}

	/// <summary>The multiplayer window prefab (UIMultiWindow): the script of each of its contents (PopWindow/Contents/NAME), hidden until shown.</summary>
	static readonly string[][] _multiContents =
	{
		new[] { "QuestSelect", "UIMulti_QuestSelect" }, new[] { "RoomSelect", "UIMulti_RoomSelect" }, new[] { "AutoMatching", "UIMulti_AutoMatching" },
		new[] { "NoMatch", "UIMulti_NoMatch" }, new[] { "Search", "UIMulti_Matching" }, new[] { "PartyWait", "UIMulti_PartyWait" },
	};
	static void MultiWindowLayout(Component c)
	{
		if (!(c is UIMultiWindow w) || !w.gameObject.isPlaceholder) return;
		foreach (string[] p in _multiContents)
		{
			GameObject content = w.transform.Find("PopWindow/Contents/" + p[0]).gameObject;
			content.SetActive(false);
			content.GetComponent(GameType(p[1]));
		}
	}

	/// <summary>The prefabs the code loads from Resources and adds without asking for their script: path, script.</summary>
	static readonly string[][] _resourcePrefabs =
	{
		new[] { "Prefabs/MetaGame/Story/StoryParts", "StoryBase" },
	};

	/// <summary>Public parts that the code sets at run time and the editor left empty: the script, then its fields.</summary>
	static readonly string[][] _leftEmpty =
	{
		new[] { "PlayerController", "UseSpUnit", "_activePlayerUnit" },
		new[] { "BattleManager", "AttackTargetObjBT" },
		new[] { "UISpButton", "_ctrlUnit" },
		new[] { "Unit", "AtkAbility", "SAtkAbility", "SpAbility", "_baseCondition", "_bulletInstance", "_atkPosIconInstance", "AttackTargetObj" },
		new[] { "UnitAbility", "b_Unit" },
		new[] { "UnitCondition", "b_Unit" },
	};

	/// <summary>The story parts prefab's buttons (StoryBase): the part (the full-screen mask releases a message), then the handler its touch calls.</summary>
	static readonly string[][] _storyButtons =
	{
		new[] { "_colliderMask", "OnMessageRelease" }, new[] { "_objSkip", "OnPushSkip" },
		new[] { "_objBtnClose", "OnPushClose" }, new[] { "_objBtnMission", "OnPushMission" },
	};

	/// <summary>The editor's data of scene parts that the code does not hold (lists of parts, animation clip events).</summary>
	static void EditorData(Component c)
	{
		if (c is StoryBase story)
		{
			// the message window opens (tween group 0) and closes (group 1) by its height; the end of either tells StoryBase
			var window = (GameObject)Field(story, "_objWindow");
			foreach (int group in new[] { 0, 1 })
			{
				TweenScale t = window.AddComponent<TweenScale>();
				t.tweenGroup = group;
				t.from = new Vector3(1f, group, 1f);
				t.to = new Vector3(1f, 1 - group, 1f);
				t.duration = 0.2f;
				t.enabled = false;
			}
			var play = (UIPlayTween)Field(story, "_playTween");
			play.tweenTarget = window;
			play.onFinished.Add(new EventDelegate(story, "OnWindowAnimFinish"));
			// the buttons start hidden: the script shows them
			foreach (string[] b in _storyButtons)
			{
				var button = (GameObject)Field(story, b[0]);
				button.AddComponent<UIButton>().onClick.Add(new EventDelegate(story, b[1]));
				button.SetActive(false);
			}
		}
		if (c is StoryDebug storyDebug)
		{
			// the story number is typed in an input field that shows it on this label
			var number = (UILabel)Field(storyDebug, "_storyNumber");
			number.gameObject.AddComponent<UIInput>().label = number;
		}
		if (c is UILoginBonus bonus)
		{
			// the calendar's seven days, and the clips that tell the calendar and each day when they end
			var items = (System.Collections.Generic.List<LoginBonusItem>)Field(bonus, "_itemList");
			for (int day = 1; items.Count < 7; day++)
			{
				var go = new GameObject("Day" + day) { isPlaceholder = true };
				go.transform.SetParent(bonus.transform, false);
				LoginBonusItem item = go.GetComponent<LoginBonusItem>();
				items.Add(item);
				ClipEvents.For((Animator)Field(item, "_anim"), go).On("Hanko", "PlaySE", "SetEndStamp", "AnimationEnd");
			}
			ClipEvents e = ClipEvents.For((Animator)Field(bonus, "_loginAnim"), bonus.gameObject);
			foreach (string state in new[] { "FadeOut", "SlideIn", "Fukidashi", "Fukidashi2", "SlideOut", "FadeIn" }) e.On(state, "AnimationEnd");
			bonus.gameObject.SetActive(false);	// hidden until Init shows it (its last step hides it again)
		}
		if (c is UIQuestManager questMap)
		{
			// the map's title animation, played as the scene opens: its clip's event tells the manager that the map has moved
			Animator title = ((UILabel)Field(questMap, "_mapName")).gameObject.AddComponent<Animator>();
			title.Play("MapTitle");
			ClipEvents.For(title, questMap.gameObject).On("MapTitle", "OnFinishJpnAnime");
		}
		if (c is BattleManager bm)
		{
			// the unit prefabs hold five UnitAbility: Unit.Init takes attack, rush, special and two active skills by their order
			foreach (GameObject prefab in new[] { bm.UnitPrefab, bm.EnemyPrefab })
				for (int i = 0; i < 5; i++) prefab.AddComponent<UnitAbility>();
			// the prefabs' tags tell a party member from an enemy (AddDestrouCnt, HateController, a touch on an enemy)
			bm.UnitPrefab.tag = "PlayerUnit";
			bm.EnemyPrefab.tag = "EnemyUnit";
			// the first tutorial battle's two waves, one enemy each (InitTutorialUnitData sets their stats; the seed's enemies and stage)
			bm.TutorialBattleData.AllBattleData = new[] { 901, 903 }.Select(id => new DataBattle.BattleData.WaveData {
				WaveEnemyData = { new Unit_Base.StageEnemyData { UnitMID = id, Lv = 1 } }, StageBGname = "stage_bg_01", StageBGM = "bgm_005",
			}).ToList();
			// the tutorial's click guides (timeline, attack button, transform gauge, enemy, skill tap, skill) and applause prefabs
			for (int i = 0; i < 6; i++) ((System.Collections.Generic.List<GameObject>)Field(bm, "attentionObj")).Add(Engine.CreatePlaceholderAsset("Attention" + i));
			for (int i = 0; i < 2; i++) ((System.Collections.Generic.List<GameObject>)Field(bm, "applauseObj")).Add(Engine.CreatePlaceholderAsset("Applause" + i));
		}
		if (c is SnkpPopTween popTween && (c.GetComponents<UIBattlePauseWindow>().Length > 0 || c.GetComponents<UIBattleErrorWindow>().Length > 0))
			// the battle's pause and error windows pop up while LanritecTimeScale holds the time still: their tweens ignore the time scale
			popTween.IgnoreTimescale = true;
		if (c is PlayerController hud && hud.ActiveSkillIcon.Length == 0)
		{
			// the HUD's two active-skill buttons (a unit holds two active skills), each with its icon, shade, light and collider
			var buttons = Enumerable.Range(1, 2).Select(i => new GameObject("ActiveSkill" + i) { isPlaceholder = true }).ToArray();
			foreach (GameObject b in buttons) b.transform.SetParent(hud.transform, false);
			hud.ActiveSkillIcon = buttons.Select(b => b.transform.Find("Icon").GetComponent<UISprite>()).ToArray();
			hud.ActiveSkillBlack = buttons.Select(b => b.transform.Find("Black").GetComponent<UISprite>()).ToArray();
			hud.ActiveSkillLight = buttons.Select(b => b.transform.Find("Light").GetComponent<UISprite>()).ToArray();
			hud.ActiveSkillCol = buttons.Select(b => b.GetComponent<BoxCollider>()).ToArray();
			// the attack button on its back plate, in the HUD's bottom bar (the tutorial lifts the plate's bar over its talk)
			hud.AttackButtonBack.transform.SetParent(hud.BottomUI.transform, false);
			hud.AttackButton.transform.SetParent(hud.AttackButtonBack.transform, false);
		}
		if (c is PhotonManager pm && Field(pm, "_roomManager") is PhotonRoomManager room)
		{
			// the room's sync object beside PhotonManager: tagged RoomManager, off until a room is joined
			room.tag = "RoomManager";
			room.gameObject.SetActive(false);
		}
		if (c is UIChara_SkillItem skill)
			// a skill's icon: a touch released on it opens the skill change (a long press shows the details)
			skill.GetComponent<UIEventTrigger>().onRelease.Add(new EventDelegate(skill, "OnReleaseIcon"));
		if (c is UIChara_SkillDamaItem || c is UIChara_SkillDamaRelease)
			c.GetComponent<BoxCollider>();	// the skill change list's balls take a touch (OnClick)
		if (c is UICharaContants_Ougi ougi)
		{
			// the release's coin cost sits in its frame, which UpdateParam hides once the ultimate is released
			var frame = new GameObject("_maxAwakeCoin") { isPlaceholder = true };
			frame.transform.SetParent(ougi.transform, false);
			((UILabel)Field(ougi, "_maxAwakeCoinLabel")).transform.SetParent(frame.transform, false);
		}
		if (c is UICharaContants_Skill || c is UICharaContants_Ougi)
		{
			// their first-visit guides' story parts go on the UI root, which stays on when another tab hides this content
			UnityEngine.Object.DestroyImmediate(Part(c, "_objUIRoot"));
			Serialized(c, "_objUIRoot", GameObject.FindGameObjectWithTag("UIRoot"));
		}
		if (c is UIChara_SkillUpPopup skillUp)
			// the exp gauge's flash: two alpha tweens that the first item added plays
			for (int i = 0; i < 2; i++) ((GameObject)Field(skillUp, "_gaugeFlashObj")).AddComponent<TweenAlpha>().enabled = false;
		if (c is UIMenuManager menu)
		{
			// the menu's three contents hold their scripts; the pass content is the one _pass_wnd points to
			((GameObject)Field(menu, "_contentMenu")).GetComponent<UIMenuContent_Menu>();
			((GameObject)Field(menu, "_contentTake")).GetComponent<UIMenuContent_TakeOver>();
			UnityEngine.Object.DestroyImmediate((GameObject)Field(menu, "_contentPass"));
			Serialized(menu, "_contentPass", ((Component)Field(menu, "_pass_wnd")).gameObject);
		}
		if (c is UIExQuestManager exQuest)
			// the event list, difficulty and info contents hold their scripts, hidden until the manager shows one
			foreach (string[] p in new[] { new[] { "_listContent", "UIExQuest_List" }, new[] { "_difficultContent", "UIExQuest_Difficult" }, new[] { "_infoContent", "UIExQuest_Info" } })
			{
				var content = (GameObject)Field(exQuest, p[0]);
				content.SetActive(false);
				content.GetComponent(GameType(p[1]));
			}
		if (c is EnemySweeper || c is UIQuestSweepPopup)
			// a sweep's runs lay their reward boxes out five to a row: each run reckons its height by its rows, the popup the sweep mark's place
			((UIGrid)Field(c, "_grid")).maxPerLine = 5;
		if (c is UIBannerManager banners)
		{
			// a banner (a copy of the banner prefab) takes a touch: its press holds the scrolling, its release opens the banner's news
			UIEventTrigger touch = ((GameObject)Field(banners, "_bannerItem")).GetComponent<UIEventTrigger>();
			touch.onPress.Add(new EventDelegate(banners, "OnPushBanner"));
			touch.onRelease.Add(new EventDelegate(banners, "OnReleaseBanner"));
		}
		if (c is CommonDialogManager dialogs)
		{
			// a balloon's alpha tween runs the duration that Init sets; its end calls OnFinishedBalloon, which destroys the balloon
			GameObject balloon = Part(dialogs, "_balloonPrefab");
			balloon.GetComponent<TweenAlpha>().onFinished.Add(new EventDelegate(balloon.GetComponent<CommonBalloonPopup>(), "OnFinishedBalloon"));
		}
		if (c is UIMenuContent_IssuePass pass)
			// the two password fields show what is typed on their labels
			foreach (string name in new[] { "_pass_input1", "_pass_input2" })
			{
				var input = (UIInput)Field(pass, name);
				input.label = input.transform.Find("Label").GetComponent<UILabel>();
			}
		foreach (string[] p in _leftEmpty.Where(p => p[0] == c.GetType().Name))
			foreach (string name in p.Skip(1))
			{
				// the editor left these empty: the code sets them (no blank part stands there)
				GameObject part = Field(c, name) is Component pc ? pc.gameObject : Field(c, name) as GameObject;
				if (part != null && part.isPlaceholder && part.transform.parent == c.transform) UnityEngine.Object.DestroyImmediate(part);
				c.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(c, null);
			}
		if ((c is UISpButton || c is UIUnitPanel) && ((System.Collections.Generic.List<GameObject>)Field(c, "_AttrPrefab")).Count == 0)
			// the attribute icon prefabs, one for each Unit_Base.eAttribute in its order (the HUD's and the result's unit panels add the unit's one)
			foreach (object a in Enum.GetValues(typeof(Unit_Base.eAttribute)))
				((System.Collections.Generic.List<GameObject>)Field(c, "_AttrPrefab")).Add(Engine.CreatePlaceholderAsset("attr_" + a));
	}
	static object Field(object target, string name) { return target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target); }
	/// <summary>The object that a field points to (the field holds it or one of its components).</summary>
	static GameObject Part(object target, string name) { return Field(target, name) is Component pc ? pc.gameObject : Field(target, name) as GameObject; }

	/// <summary>Registers every scene and loads the first one.</summary>
	public static void Start(string bootTo = null)
	{
		_bootTo = bootTo == null ? GameManager.eGameState.Title : (GameManager.eGameState)Enum.Parse(typeof(GameManager.eGameState), bootTo);
		foreach (Action<Component> set in new Action<Component>[] { WireEvents, HoldPrefabs, EditorData, NameObjects, FillArrays, QuestWindowLayout, MultiWindowLayout, MakeTabsAndInputs, NestParts })
		{
			Engine.SceneComponentCreated -= set;
			Engine.SceneComponentCreated += set;
		}
		foreach (string[] s in _table)
		{
			string[] roots = s.Skip(1).ToArray();
			foreach (string r in roots) Engine.SceneScripts.Add(GameType(r.Split('#')[0]));
			string name = s[0];
			SceneManager.RegisterScene(name, () => {
				// the scene's objects sit under its root, as they did in the editor (code looks at transform.parent)
				var root = new GameObject(name) { isPlaceholder = true };
				if (!_subScenes.Any(sub => sub[1] == name))
				{
					// each main scene holds its own MetaSceneManager: its UI event manager starts afresh with the scene
					SceneObject("MetaSceneManager").transform.SetParent(root.transform, false);
					// the windows that a main scene opened on the UI root were its own (each scene held its UI root): they go with it, at once
					foreach (Transform w in GameObject.FindGameObjectWithTag("UIRoot").transform.Cast<Transform>().Where(t => t.name != "Camera").ToArray()) UnityEngine.Object.DestroyImmediate(w.gameObject);
				}
				foreach (string r in roots) SceneObject(r).transform.SetParent(root.transform, false);
				Nest(root);
			});
		}
		foreach (string[] p in _resourcePrefabs)
		{
			GameObject prefab = Engine.CreatePlaceholderAsset(p[0].Split('/').Last());
			prefab.GetComponent(GameType(p[1]));
			Resources.Register(p[0], prefab);
		}
		SceneManager.RegisterScene(First, BuildFirstScene);
		SceneManager.RegisterScene("BootLogo", () => {
			// the company logo shown at boot (its texture is art)
			SceneObject("BootLogo").GetComponent<BootLogo>().LogoList.Add(new BootLogo.LogoParamClass { LogoFadeInOutTime = 0.5f, LogoDispTime = 1f });
		});
		SceneManager.LoadScene(First);
	}

	static void BuildFirstScene()
	{
		UIRoot();
		foreach (string name in _firstScene) SceneObject(name);
		SceneObject("Fade").transform.SetParent(new GameObject("FadeCanvas") { isPlaceholder = true }.transform, false);
		GameObject common = GameObject.Find("@CommonScene");
		common.AddComponent<InterfaceCommonScene>();
		LanritecApiErrCode codes = ScriptableObject.CreateInstance<LanritecApiErrCode>();
		JsonUtility.FromJsonOverwrite(ReadData("LanritecApiErrCode.json"), codes);
		common.GetComponent<CommonScene>().LanritecApiErrCodeList = codes;

		GameObject.Find("@SnkpSndData").GetComponent<SnkpSndData>().SoundInfoData = SoundTable();

		// the loading screen's layout (Loading looks for its parts by name)
		var loading = (GameObject)typeof(GameManager).GetField("_loading", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(GameObject.Find("@GameManager").GetComponent<GameManager>());
		loading.transform.Find("BBg");

		LanritecAppCfg cfg = GameObject.Find("@LanritecAppCfg").GetComponent<LanritecAppCfg>();
		cfg.AppCfg.AppID = "game";
		cfg.CommCfg.TimeoutApi = 30f;
		cfg.CommCfg.TimeoutDlRes = 60f;

		GameObject.Find("@LanritecSceneManager").GetComponent<LanritecSceneManager>().AllSceneList = _table
			.Where(t => !_subScenes.Any(sub => sub[1] == t[0])).Append(new[] { "BootLogo" })
			.Select(t => new LanritecSceneManager.MainScene {
				SceneName = t[0],
				SubScene = _subScenes.Where(sub => sub[0] == t[0]).Select(sub => new LanritecSceneManager.SubScene { SceneName = sub[1] }).ToList(),
			}).ToList();
		Serialized(GameObject.Find("@GameManager").GetComponent<GameManager>(), "_stateInfo", StateTable());
	}

	/// <summary>Sets a serialized field as the editor's scene data would (Unity's deserialization, before Awake).</summary>
	static void Serialized(object target, string field, object value)
	{
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
	}
	public static string ReadData(string file) { return File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data", file)); }

	/// <summary>The sound table (RTA_SnkpSndInfo): one row per sound name, in LanritecSndEnum's order; the clips are art.</summary>
	static LanritecSndInfo SoundTable()
	{
		LanritecSndInfo info = ScriptableObject.CreateInstance<LanritecSndInfo>();
		foreach (LanritecSndEnum.eName n in Enum.GetValues(typeof(LanritecSndEnum.eName)).Cast<LanritecSndEnum.eName>().Where(n => n >= 0).OrderBy(n => (int)n))
		{
			string name = n.ToString();
			info.param.Add(new LanritecSndInfo.Param {
				Code = name, Name = n, SrcName = "Sound/" + name, Volume = 1f, PitchMin = 1f, PitchMax = 1f,
				SubGroup = name.StartsWith("bgm") ? LanritecSndGroup.eSubGroup.BGM : name.StartsWith("se_ui_bt") ? LanritecSndGroup.eSubGroup.SE_ui_battle
					: name.StartsWith("se_ui") ? LanritecSndGroup.eSubGroup.SE_ui : LanritecSndGroup.eSubGroup.SE_spn_common,
				LoopNum = name.StartsWith("bgm") ? -1 : 1, LoopEndTime = 60f,
			});
		}
		return info;
	}

	/// <summary>
	/// GameManager's table of game states. NextState was the editor's data: it follows the game's own order
	/// (Boot, Title, Login, EntryName, the tutorial, Home) and is Home for the others. Boot and Login load no scene.
	/// </summary>
	static GameManager.eGameState _bootTo;
	static GameManager.StateInfo[] StateTable()
	{
		return Enum.GetValues(typeof(GameManager.eGameState)).Cast<GameManager.eGameState>().Select(s => new GameManager.StateInfo {
			NowState = s,
			NoScene = s == GameManager.eGameState.Boot || s == GameManager.eGameState.Login,
			SwitchEffect = GameManager.eSwitchEffect.FadeInOut,
			NextState = Next(s),
		}).ToArray();
	}
	static GameManager.eGameState Next(GameManager.eGameState s)
	{
		switch (s)
		{
			case GameManager.eGameState.Boot: return _bootTo;
			case GameManager.eGameState.Title: return GameManager.eGameState.Login;
			case GameManager.eGameState.EntryName: return GameManager.eGameState.Tut01_PreOp;
			case GameManager.eGameState.Tut03_PostOp: return GameManager.eGameState.Tut04_Opening;
			case GameManager.eGameState.Tut04_Opening: return GameManager.eGameState.Tut05_Story;
			default: return GameManager.eGameState.Home;
		}
	}
}
