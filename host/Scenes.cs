// What Unity's scene and prefab files held: each builder puts the game's scripts on the objects where the code looks for them and sets the fields the inspector held.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.RegularExpressions;
using CompleteProject;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scenes are built in code: roots start inactive, scripts are added and their public fields set by
/// name, and only then are the roots switched on. Persistent must run before Build, because several
/// scenes read fields of Settings.instance.
/// </summary>
static class Scenes
{
	/// <summary>
	/// Prefabs by key. Pop's key is the popup name plus the controller type, so "GameOverPopup"
	/// built for EndlessGameOverPopup and for ClasicGameOverPopup are two separate prefabs.
	/// </summary>
	static readonly Dictionary<string, GameObject> cache = new Dictionary<string, GameObject>();
	/// <summary>
	/// Holds the roots made by the current Persistent or Build call. Each call clears it first and
	/// activates every entry at its end.
	/// </summary>
	static readonly List<GameObject> roots = new List<GameObject>();
	/// <summary>
	/// Name/value pairs for Add: a field name, then the child path of the popup it points to. For
	/// example, buttonsYesNo resolves to the child ButtonsYesNo.
	/// </summary>
	static readonly object[] rewardedFields = { "filledImage", "filledImage", "infoText", "infoText", "buttonsYesNo", "ButtonsYesNo", "buttonsOkey", "ButtonsOkey", "goldText", "goldText" };
	/// <summary>
	/// StarText points at a nested child. Add turns each path into the component of the field's
	/// type found on that child.
	/// </summary>
	static readonly object[] continueFields = { "StarText", "ButtonsYesNo/ContinueWithStar/Text", "loadingBar", "loadingBar", "countDownText", "countDownText" };
	/// <summary>
	/// Fields of a level list block: active and locked are children of the block, and text is under
	/// active/Text.
	/// </summary>
	static readonly object[] listFields = { "active", "active", "locked", "locked", "text", "active/Text" };

	// The objects of the first scene that live on (DontDestroyOnLoad); made once.
	public static void Persistent()
	{
		// Returns while Settings.instance is live, so a later Start keeps the existing persistent
		// roots instead of making a second set.
		if (Settings.instance) return;
		roots.Clear();
		Root("Api").AddComponent<Api>();
		Root("AdSystem").AddComponent<AdSystem>();
		Root("Lang").AddComponent<Lang>();
		Root("ThemeManager").AddComponent<ThemeManager>();
		Root("SoundManager").AddComponent<SoundManager>();
		Root("Message").AddComponent<Message>();
		Add<GameManager>(Root("GameManager"), "sprites", Sprites(3));
		Root("SocialAPI").AddComponent<SocialAPI>();
		Root("FacebookManager").AddComponent<FacebookManager>();
		Root("LogOutputHandler").AddComponent<LogOutputHandler>();
		GameObject s = Root("Settings");
		s.AddComponent<PopupOpener>();
		var days = new object[14];
		// Builds seven pairs: field dayN with child path Days/dayN. For example, i = 0 gives
		// "day1" and "Days/day1".
		for (int i = 0; i < 7; i++)
		{
			days[2 * i] = "day" + (i + 1);
			days[2 * i + 1] = "Days/day" + (i + 1);
		}
		Add<DailyRewardCheck>(s, "dailyRewardPopup", Pop<DailyReward>("DailyRewardPopup", days));
		// Added before Settings because the googleAnalytics value below is s itself. If that field
		// is a component type, Add resolves s with GetComponent at that moment, so the component
		// must already be there.
		s.AddComponent<GoogleAnalyticsV4>();
		Add<Settings>(s, "rateUsPrefab", Pop<RateUs>("RateUsPopup"), "block_blank", Prefab("block_blank", g => g.AddComponent<Image>()),
			"messagePopup", Pop<Popup>("MessagePopup"), "inAppPopup", Pop<Purchaser>("InAppPopup"), "giftPopup", Pop<Popup>("GiftPopup"),
			"giftOnlyStarPopup", Pop<Popup>("GiftOnlyStarPopup"), "onQuitPopup", Pop<OnQuitPopupController>("OnQuitPopup"),
			"loadingPopup", Pop<Popup>("LoadingPopup", p => Add<LoadingAnimator>(C(p, "Image"), "sprites", Sprites(4))),
			"notificationPopup", Pop<NotificationPromt>("NotificationPopup"), "testAd", Pop<TestAd>("TestAd"), "googleAnalytics", s, "particle", Prefab("Particle"));
		// Activated only after DontDestroyOnLoad and after all fields are set, so each script's
		// Awake sees its popups and prefabs.
		foreach (GameObject r in roots)
		{
			UnityEngine.Object.DontDestroyOnLoad(r);
			r.SetActive(true);
		}
	}

	// Engine.sceneBuilder: the scene is made inactive, then switched on, so every Awake sees all its objects and fields.
	public static void Build(string scene)
	{
		// Persistent roots are not in the list here, so only this scene's new roots are switched
		// on at the end. A scene name with no case still gets a camera and an empty Canvas.
		roots.Clear();
		Root("MainCamera").AddComponent<Camera>();
		GameObject canvas = Root("Canvas");
		switch (scene)
		{
			case "Home":
				Add<HomeScene>(canvas, "leaderboardPopup", Pop<LeaderboardManager>("LeaderboardPopup", OwnRow, "Content", "Scroll/Content", "item", Prefab("LeaderboardItem"),
						"loading", "loading", "ownItem", "ownItem", "avatars", Sprites(4)),
					"langPopup", Pop<LangManager>("LangPopup", "Content", "Scroll/Content", "loading", "loading",
						"item", Prefab("LangItem", g => C(g, "changeLangButton").AddComponent<ChangeLangController>())));
				// Reads Settings.instance, which this code only provides once Persistent has run.
				Settings.instance.Splash = O("Canvas/Splash");
				Settings.instance.Splash.SetActive(false);
				// These popup prefabs come from the Settings fields set in Persistent, so the
				// buttons open the same cached prefabs.
				Add<PopupOpener>(O("Canvas/CenterGroup/Buttons/QuitButton"), "popupPrefab", Settings.instance.onQuitPopup);
				Add<PopupOpener>(O("Canvas/CenterGroup/Buttons/NotificationButton"), "popupPrefab", Settings.instance.notificationPopup);
				break;
			case "Mods":
				// Only Mod1 and Mod4 get a mod number. The three other modes get a ModController
				// with no field set.
				Add<ModController>(O("Canvas/CenterGroup/Mods/Mod1"), "mod", 1);
				Add<ModController>(O("Canvas/CenterGroup/Mods/Mod4"), "mod", 4);
				foreach (string m in new[] { "ClassicMode", "MakeFifteenMode", "BonusFifteenMode" }) Add<ModController>(O("Canvas/CenterGroup/Mods/" + m));
				canvas.AddComponent<ModsScene>();
				Back("Home");
				break;
			case "Mod1Groups":
				// Mod1GroupsScene also lists the easy groups of mods 2 and 3.
				Groups<Mod1GroupsScene>("Mod1_Easy", 1, "E", "Mod1_Medium", 1, "M", "Mod1_Hard", 1, "H", "Mod1_Iced", 1, "I", "Mod2_Easy", 2, "E", "Mod3_Easy", 3, "E");
				break;
			case "Mod4Groups":
				Groups<Mod4GroupsScene>("Mod4_Easy", 4, "E", "Mod4_Medium", 4, "M", "Mod4_Hard", 4, "H", "Mod4_Iced", 4, "I");
				break;
			case "Levels":
				LevelList<LevelsManager, LevelsBlockController>("GameLevel");
				break;
			case "MakeFifteenLevelsManager":
				// lockedGroup is the GameObject Canvas/LockedGroup, which Add resolves to a
				// component unless the field itself is a GameObject.
				LevelList<MakeFifteenLevelsManager, MakeFifteenLevelBlockController>("MakeFifteenLevel", "lockedGroup", O("Canvas/LockedGroup"));
				break;
			case "BonusFifteenLevelsManager":
				LevelList<BonusFifteenLevelsManager, BonusFifteenLevelBlockController>("BonusFifteenLevel", "lockedGroup", O("Canvas/LockedGroup"));
				break;
			// Both scene names build the same level game.
			case "GameLevel":
			case "DailyGame":
				GameObject lg = Game();
				Add<LevelManager>(lg, "levelPassedPrefab", Pop<LevelPassedController>("LevelPassedPrefab"),
					"gameOverPrefab", Pop<LevelGameOverController>("LevelGameOverPrefab"),
					"dailyPassedPrefab", Pop<Popup>("DailyPassedPrefab", p => Add<SceneTransition>(C(p, "ModsButton"), "scene", "Mods")),
					"dailyGameOverPrefab", Pop<Popup>("DailyGameOverPrefab", p =>
					{
						C(p, "RetryButton").AddComponent<RetryController>();
						Add<SceneTransition>(C(p, "ModsButton"), "scene", "Mods");
					}),
					"levelBlock1", Goal("B1"), "levelBlock2", Goal("B2"), "levelBlock3", Goal("B3"), "levelBlock4", Goal("B4"), "levelBlock5", Goal("B5"));
				Blocks(lg.AddComponent<LevelBoardManager>());
				// Each boost type names its button: a BoostButton goes on the BoostGroup child
				// with the enum's name, e.g. Thunderstorm.
				Boosts(lg, BoostType.Move, BoostType.Magnet, BoostType.Thunderstorm);
				break;
			case "EndslessGame":
				GameObject eg = Game();
				// GoalManager is added first because the goalManager field below is resolved from
				// the GoalGroup object when Add runs.
				O("Canvas/CenterGroup/GoalGroup").AddComponent<GoalManager>();
				Add<EndlessManager>(eg, "goalManager", O("Canvas/CenterGroup/GoalGroup"), "bonusMessageObject", O("Canvas/BonusMessage"),
					"gameOverPrefab", Pop<EndlessGameOverPopup>("GameOverPopup", p => Board(p, "BoardGroup/BoardImage", 6)),
					"rewardedVideoPopup", Pop<rewardedVideoPopup>("RewardedVideoPopup", rewardedFields),
					"rewardedContinuePopup", Pop<EndlessRewardedContinuePopup>("RewardedContinuePopup", continueFields));
				Blocks(eg.AddComponent<EndlessBoardManager>());
				Boosts(eg, BoostType.Thunderstorm);
				break;
			case "ClasicGame":
				GameObject cg = Game();
				// The classic game over board is 8x8 and sits directly under BoardImage. The other
				// modes put theirs under BoardGroup at 6x6 or 5x5.
				Add<ClasicManager>(cg, "gameOverPrefab", Pop<ClasicGameOverPopup>("GameOverPopup", p => Board(p, "BoardImage", 8)));
				Blocks(cg.AddComponent<ClasicBoardManager>());
				break;
			case "MakeFifteen":
				GameObject mg = Game();
				Add<MakeFifteenManager>(mg, "bonusMessageObject", O("Canvas/BonusMessage"),
					"gameOverPrefab", Pop<MakeFifteenGameOverPopup>("GameOverPopup", p => Board(p, "BoardGroup/BoardImage", 5)),
					"rewardedVideoPopup", Pop<MakeFifteenRewardedVideoPopup>("RewardedVideoPopup", rewardedFields),
					"rewardedContinuePopup", Pop<MakeFifteenRewardedContinuePopup>("RewardedContinuePopup", continueFields),
					"makeFifteenCompletedPopup", Pop<Popup>("MakeFifteenCompletedPopup"));
				Blocks(mg.AddComponent<MakeFifteenBoardManager>());
				Boosts(mg, BoostType.Thunderstorm);
				break;
			case "MakeFifteenLevel":
				GameObject ml = Game();
				Add<MakeFifteenLevelManager>(ml, "bonusMessageObject", O("Canvas/BonusMessage"), "levelBlock", Goal("M"),
					"levelPassedPrefab", Pop<MakeFifteenLevelPassedController>("LevelPassedPrefab"),
					"gameOverPrefab", Pop<MakeFifteenLevelGameOverController>("MakeFifteenLevelGameOverPrefab"));
				Blocks(ml.AddComponent<MakeFifteenLevelBoardManager>());
				Boosts(ml, BoostType.Move, BoostType.Thunderstorm);
				break;
			case "BonusFifteen":
				GameObject bg = Game();
				Add<BonusFifteenManager>(bg, "bonusMessageObject", O("Canvas/BonusMessage"),
					"gameOverPrefab", Pop<BonusFifteenGameOverPopup>("GameOverPopup", p => Board(p, "BoardGroup/BoardImage", 6)),
					"rewardedVideoPopup", Pop<BonusFifteenRewardedVideoPopup>("RewardedVideoPopup", rewardedFields),
					"rewardedContinuePopup", Pop<BonusFifteenRewardedContinuePopup>("RewardedContinuePopup", continueFields));
				Blocks(bg.AddComponent<BonusFifteenBoardManager>());
				Boosts(bg, BoostType.Thunderstorm);
				break;
			case "BonusFifteenLevel":
				GameObject bl = Game();
				Add<BonusFifteenLevelManager>(bl, "bonusMessageObject", O("Canvas/BonusMessage"), "levelBlock", Goal("M"),
					"levelPassedPrefab", Pop<BonusFifteenLevelPassedController>("LevelPassedPrefab"),
					"gameOverPrefab", Pop<BonusFifteenLevelGameOverController>("BonusFifteenLevelGameOverPrefab"));
				Blocks(bl.AddComponent<BonusFifteenLevelBoardManager>());
				Boosts(bl, BoostType.Move, BoostType.Thunderstorm);
				break;
		}
		// Switched on last, so Awake runs with every field set and every object of the scene in
		// place.
		foreach (GameObject r in roots) r.SetActive(true);
	}

	/// <summary>
	/// Each root starts inactive until the end of Persistent or Build, and every one is recorded in
	/// roots.
	/// </summary>
	static GameObject Root(string name)
	{
		var g = new GameObject(name);
		g.SetActive(false);
		roots.Add(g);
		return g;
	}

	static GameObject O(string path) { return GameObject.Find(path); }
	static GameObject C(GameObject g, string path) { return g.transform.Find(path).gameObject; }

	// Adds a script and sets its fields from name/value pairs. A string for an object field is a child path of g;
	// an object given for a component field stands for that component on it.
	static T Add<T>(GameObject g, params object[] f) where T : Component, new()
	{
		// The pairs must come in an even number, and each name must be a public field of T;
		// otherwise the loop throws.
		T c = g.AddComponent<T>();
		for (int i = 0; i < f.Length; i += 2)
		{
			FieldInfo field = typeof(T).GetField((string)f[i]);
			object v = f[i + 1];
			// A string for a non-string field becomes the child at that path, e.g. "infoText" on a
			// popup. A string-typed field keeps the text as given.
			if (v is string path && field.FieldType != typeof(string)) v = C(g, path);
			// Runs after the path step, so a path can end as a component: the object is replaced
			// by GetComponent of the field's type. Ints, enums and components pass through
			// unchanged.
			if (v is GameObject o && field.FieldType != typeof(GameObject))
				v = typeof(GameObject).GetMethod("GetComponent").MakeGenericMethod(field.FieldType).Invoke(o, null);
			field.SetValue(c, v);
		}
		return c;
	}

	static Sprite[] Sprites(int n)
	{
		var s = new Sprite[n];
		for (int i = 0; i < n; i++) s[i] = new Sprite();
		return s;
	}

	// Prefabs are made once and kept across scene loads (made again after Engine.Reset).
	static GameObject Prefab(string name, Action<GameObject> build = null)
	{
		GameObject g;
		// The !g check also catches a cached prefab that has been destroyed, so it gets rebuilt.
		// build runs only when the prefab is made, not on later cache hits.
		if (!cache.TryGetValue(name, out g) || !g)
		{
			cache[name] = g = Engine.Prefab(name);
			if (build != null) build(g);
		}
		return g;
	}

	static GameObject Pop<T>(string name, params object[] f) where T : Component, new() { return Pop<T>(name, null, f); }

	// A popup prefab: the kit's Popup, its controller with fields pointing at its own children, and any extra parts.
	static GameObject Pop<T>(string name, Action<GameObject> more, params object[] f) where T : Component, new()
	{
		// The cache key includes the controller type, but the object is renamed to the plain popup
		// name.
		return Prefab(name + "/" + typeof(T).Name, g =>
		{
			g.name = name;
			g.AddComponent<Popup>();
			// Popup is already added above, so a Popup controller is not added twice; any f given
			// with it is then unused.
			if (typeof(T) != typeof(Popup)) Add<T>(g, f);
			// more runs after the controller, for parts outside the controller's fields, such as
			// the HomeButton's SceneTransition.
			if (more != null) more(g);
		});
	}

	// The leaderboard's own row: rank, score, the name field with its save button, and the name label a save fills.
	static void OwnRow(GameObject popup)
	{
		foreach (string text in new[] { "score", "rank/text", "name" }) C(popup, "ownItem/" + text).AddComponent<Text>();
		C(popup, "ownItem/name_input").AddComponent<InputField>();
		C(popup, "ownItem/saveButton");
	}

	// A board block: Image, the four arms that draw its connections, the number Text.
	static void MakeBlock(GameObject g, string tag, int type)
	{
		g.AddComponent<Image>();
		// The field list starts with type. Each arm adds its name twice: once as the field name
		// and once as the child path of the same name.
		var f = new List<object> { "type", type };
		foreach (string arm in new[] { "rightBlock", "leftBlock", "upBlock", "downBlock" })
		{
			C(g, arm).AddComponent<Image>();
			// Each arm carries the block's tag, e.g. "B3" for a block3 prefab.
			C(g, arm).tag = tag;
			f.Add(arm);
			f.Add(arm);
		}
		C(g, "Text").AddComponent<Text>();
		// Added last so the arm fields can resolve to the Image components already on the arms.
		Add<BlockManager>(g, f.ToArray());
	}

	// Fills a board manager's block prefab fields (block1.., mblock1..) with blocks of that type; 11-13 are iced.
	static void Blocks(BoardManager b)
	{
		foreach (FieldInfo field in b.GetType().GetFields())
		{
			// Matches e.g. "block3" (tag B3, type 3) and "mblock2" (tag M2, type 2); other fields
			// are skipped.
			Match m = Regex.Match(field.Name, "^(m?)block(\\d+)$");
			if (!m.Success) continue;
			int type = int.Parse(m.Groups[2].Value);
			// Keyed by field name, so board managers that share a field name share one prefab.
			field.SetValue(b, Prefab(field.Name, g =>
			{
				MakeBlock(g, (m.Groups[1].Value == "m" ? "M" : "B") + type, type);
				// Only fields starting with block1 and typed above 10 are iced, e.g. block11 and
				// block13. block5 and mblock12 are never iced.
				C(g, "iced").SetActive(field.Name.StartsWith("block1") && type > 10);
				g.AddComponent<AnimatedBlock>();
			}));
		}
	}

	// The final board picture of a game over popup: block_XY children for a size x size board.
	static void Board(GameObject popup, string path, int size)
	{
		// Child names join the digits: x = 2, y = 3 gives block_23. Every cell is a type 1 block
		// tagged B1.
		for (int x = 1; x <= size; x++)
			for (int y = 1; y <= size; y++) MakeBlock(C(popup, path + "/block_" + x + y), "B1", 1);
	}

	static GameObject Goal(string tag)
	{
		// One cached prefab per tag, e.g. LevelBlockB1 for Goal("B1").
		return Prefab("LevelBlock" + tag, g =>
		{
			g.AddComponent<Image>();
			g.tag = tag;
			C(g, "Text").AddComponent<Text>();
		});
	}

	// The game object (manager, board manager, Boost), its Board, pause and retry buttons.
	static GameObject Game()
	{
		// The result is discarded. The call is kept for the Board path under Canvas, which
		// GameHost's tap looks up.
		O("Canvas/CenterGroup/Board");
		Add<PopupOpener>(O("Canvas/CenterGroup/Buttons/PauseButton"), "popupPrefab",
			Pop<Popup>("SettingsPopup", p => Add<SceneTransition>(C(p, "HomeButton"), "scene", "Home")));
		O("Canvas/CenterGroup/Buttons/RetryButton").AddComponent<RetryController>();
		// Made after the Canvas parts, as one more inactive root.
		return Root("Game");
	}

	static void Boosts(GameObject game, params BoostType[] types)
	{
		GameObject group = O("Canvas/BottomGroup/BoostGroup");
		// boostManager gets the Boost component itself, which Add sets as is because it is not a
		// GameObject.
		Boost boost = Add<Boost>(game, "boostGroup", group);
		foreach (BoostType t in types) Add<BoostButton>(C(group, t.ToString()), "type", t, "boostManager", boost);
	}

	static void Back(string scene) { Add<SceneTransition>(O("Canvas/TopGroup/BackButton"), "scene", scene); }

	// Groups scenes: GroupControllers (name, mod, group triples) and the scene script on Canvas.
	static void Groups<S>(params object[] g) where S : Component, new()
	{
		// g is read in triples of object name, mod and group. For example, "Mod1_Easy", 1, "E"
		// puts mod 1 and group "E" on Canvas/CenterGroup/Groups/Mod1_Easy.
		for (int i = 0; i < g.Length; i += 3) Add<GroupController>(O("Canvas/CenterGroup/Groups/" + g[i]), "mod", g[i + 1], "group", g[i + 2]);
		// Canvas is the root made at the start of Build.
		O("Canvas").AddComponent<S>();
		Back("Mods");
	}

	// Level lists: the manager with its list block prefab and the SceneTransition its blocks use, on "LevelsManager".
	static void LevelList<M, B>(string game, params object[] f) where M : Component, new() where B : Component, new()
	{
		GameObject lm = Root("LevelsManager");
		// The caller's pairs come first, then levelsBlock with the block prefab, which is cached
		// under the block controller's type name.
		var all = new List<object>(f) { "levelsBlock", Prefab(typeof(B).Name, g =>
		{
			g.AddComponent<Image>();
			// The prefab's active child starts switched off.
			C(g, "active").SetActive(false);
			Add<B>(g, listFields);
		}) };
		Add<M>(lm, all.ToArray());
		// The SceneTransition on the same root carries the game scene name, e.g. GameLevel for the
		// Levels scene.
		Add<SceneTransition>(lm, "scene", game);
		O("Canvas/CenterGroup/Mask/Scroll").AddComponent<ScrollSnapRect>();
	}
}
