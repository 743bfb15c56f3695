/*
 * The host's scene table: what the Unity editor's scenes and prefabs hold, as code. Each scene is
 * the objects that carry that scene's scripts, with the fields the scene would set; everything else
 * a script finds by name is a blank placeholder made by the engine stand-in.
 */
using UnityEngine;

namespace Example
{
	/// <summary>
	/// Register creates no objects itself. It only hands Host a builder for each scene name and
	/// prefab path, and the objects appear when Host invokes a builder. Prefab builders fill in a
	/// root object they are given, while scene builders create every object from scratch.
	/// </summary>
	public static class Scenes
	{
		/// <summary>
		/// Holds the same 18 names that Register passes to Host.RegisterScene, so adding a scene
		/// means keeping both lists in step.
		/// </summary>
		static public readonly string[] Names = {
			"BOW_MainMenu", "BOW_ModeMenu", "BOW_ChallengeMenu", "BOW_Character1PMenu", "BOW_Character2PMenu",
			"BOW_Hand1PMenu", "BOW_Hand2PMenu", "BOW_StoreMenu", "BOW_BallBuyMenu", "BOW_ModeBuyMenu",
			"BOW_AddMoneyMenu", "BOW_OptionMenu", "BOW_LeaveMenu", "BOW_Device1PMenu", "BOW_Device2PMenu",
			"BOW_GameAndroid", "BOW_CharacterMenu", "BOW_IntroduceMenu" };

		/// <summary>
		/// Read by End each time a scene is built, so a change affects only scenes built
		/// afterwards; Program sets it from --debug before Register runs.
		/// </summary>
		static public bool ShowDebug = false;

		static public void Register()
		{
			Host.RegisterScene("BOW_MainMenu", () => Menu<BOW_MainMenuProcess>("Bowling_UI_Menu",
				"menu_play", "menu_guide", "menu_setting", "menu_exit", "Button_mall"));
			// Menu returns the script after End has already run, so the seven ad textures mode_ad0
			// through mode_ad6 are assigned once the whole scene exists, still inside the same
			// builder call.
			Host.RegisterScene("BOW_ModeMenu", () => Menu<BOW_ModeMenuProcess>("Bowling_UI_Mode selection").adTex = Textures("mode_ad", 7));
			Host.RegisterScene("BOW_ChallengeMenu", BuildChallenge);
			// The 1P and 2P pairs here and below share a root object name and differ only in the
			// script placed on Menu.
			Host.RegisterScene("BOW_Character1PMenu", () => Menu<BOW_Character1PMenuProcess>("Bowling_UI_title_role selection"));
			Host.RegisterScene("BOW_Character2PMenu", () => Menu<BOW_Character2PMenuProcess>("Bowling_UI_title_role selection"));
			Host.RegisterScene("BOW_Hand1PMenu", () => Menu<BOW_Hand1PMenuProcess>("Bowling_UI_strong hand"));
			Host.RegisterScene("BOW_Hand2PMenu", () => Menu<BOW_Hand2PMenuProcess>("Bowling_UI_strong hand"));
			Host.RegisterScene("BOW_StoreMenu", BuildStore);
			// The two buy menus differ only in their script and in the folder prefix of their item
			// paths, all/ versus ALL_g/; the paths are passed to Transform.Find as written.
			Host.RegisterScene("BOW_BallBuyMenu", () => Menu<BOW_BallBuyMenuProcess>("Bowling_UI_buy", "all/general_button_remove_normal", "all/confirm"));
			Host.RegisterScene("BOW_ModeBuyMenu", () => Menu<BOW_ModeBuyMenuProcess>("Bowling_UI_buy", "ALL_g/general_button_remove_normal", "ALL_g/confirm"));
			Host.RegisterScene("BOW_AddMoneyMenu", () => Menu<BOW_AddMoneyMenuProcess>("Bowling_UI_Your amount is insufficient, please recharge",
				"all/general_button_remove_normal", "all/confirm"));
			Host.RegisterScene("BOW_OptionMenu", BuildOption);
			Host.RegisterScene("BOW_LeaveMenu", () => Menu<BOW_LeaveMenuProcess>("Bowling_UI_Are you sure to quit the game", "all_a/cancel", "all_a/ok"));
			Host.RegisterScene("BOW_Device1PMenu", () => Menu<BOW_Device1PMenuProcess>("Bowling_UI_device"));
			Host.RegisterScene("BOW_Device2PMenu", () => Menu<BOW_Device2PMenuProcess>("Bowling_UI_device"));
			Host.RegisterScene("BOW_CharacterMenu", () => Menu<BOW_CharacterProcess>("Bowling_UI_role"));
			Host.RegisterScene("BOW_IntroduceMenu", () => Menu<BOW_IntroduceMenuProcess>("Bowling_UI_Somatosensory action instructions"));
			Host.RegisterScene("BOW_GameAndroid", BuildGame);

			// The two player prefabs share one builder, as do the two pin prefabs, so each variant
			// differs here only in its path.
			Host.RegisterPrefab("BOW/Main/BowlingUI", BuildBowlingUI);
			Host.RegisterPrefab("BOW/Player/BowlingPlayerJack", BuildPlayer);
			Host.RegisterPrefab("BOW/Player/BowlingPlayerLILI", BuildPlayer);
			Host.RegisterPrefab("BOW/Ping/BowlingPingRed", BuildPing);
			Host.RegisterPrefab("BOW/Ping/BowlingPingWhite", BuildPing);
		}

		// Objects every scene has: MDefine_Center first, the offline and debug overlays last.
		static void Begin()
		{
			MDefine_Center center = Add<MDefine_Center>(Obj("MDefine_Center"));
			center.mShowDymsn = true;
		}

		static void End()
		{
			// All three debug flags copy ShowDebug, so the overlay is either fully on or fully
			// off.
			Add<BOW_OffLineProcess>(Obj("BOW_OffLineProcess"));
			BOW_DebugProcess debug = Add<BOW_DebugProcess>(Obj("BOW_DebugProcess"));
			debug.isShowLOG = ShowDebug;
			debug.isShowFPS = ShowDebug;
			debug.isResetRecord = ShowDebug;
		}

		// A menu scene: its script on an object, menuRoot and uiCamera set, BOW_MenuObject on the
		// items the script highlights.
		static T Menu<T>(string rootName, params string[] items) where T : MonoBehaviour
		{
			Begin();
			GameObject uiCamera = Obj("UICamera");
			Add<Camera>(uiCamera);
			GameObject menuObject = Obj("Menu");
			Transform menuRoot = Obj(rootName).transform;
			// Items runs before the script is added, so every highlighted item already carries
			// BOW_MenuObject when the menu script exists.
			Items(menuRoot, items);
			T menu = Add<T>(menuObject);
			// Set uses reflection because T is only known as MonoBehaviour; a script without a
			// public field of that name is left unchanged.
			Set(menu, "menuRoot", menuRoot);
			Set(menu, "uiCamera", uiCamera.transform);
			End();
			return menu;
		}

		static void BuildStore()
		{
			BOW_StoreMenuProcess store = Menu<BOW_StoreMenuProcess>("Bowling_UI_mall", "return", "recharge", "start");
			// Textures appends the index, so moneyTex holds money0 through money9.
			store.moneyTex = Textures("money", 10);
			store.typeTex = Textures("type", 3);
			store.stateTex = Textures("state", 4);
			store.adTex = Textures("ball_ad", 18);
			store.ballTex = Textures("ball_name", 18);
			store.iconTex = Textures("ball_icon", 18);
		}

		// The frames of won challenges are hidden until the menu shows them.
		static void BuildChallenge()
		{
			BOW_ChallengeMenuProcess challenge = Menu<BOW_ChallengeMenuProcess>("Bowling_UI_Select the challenge score");
			for (int i = 1; i <= 3; i++)
			{
				// challenge.menuRoot is the transform Menu stored through Set, so these lookups
				// run under the Bowling_UI_Select the challenge score root.
				challenge.menuRoot.Find("Special frame_Res" + i).renderer.enabled = false;
			}
		}

		/// <summary>
		/// Builds this scene by hand rather than through Menu: its script's fields are optionMenu
		/// and uiCamera, assigned directly, and UICamera here gets no Camera component.
		/// </summary>
		static void BuildOption()
		{
			Begin();
			GameObject uiCamera = Obj("UICamera");
			Transform optionMenu = Obj("Bowling_UI_Game settings").transform;
			Items(optionMenu, "Option setting/title bar 1", "Option setting/title bar 2", "Option setting/title bar 3",
				"Option setting/title bar 4", "Option setting/title bar 5",
				"push-button/return", "push-button/Buttion_Restore default", "push-button/Buttion_hold");
			for (int i = 3; i <= 9; i++)
			{
				// Adds seven items, bowling bowl_3 through bowling bowl_9.
				Items(optionMenu, "Option setting/bowling bowl_" + i);
			}
			BOW_OptionMenuProcess option = Add<BOW_OptionMenuProcess>(Obj("Menu"));
			option.optionMenu = optionMenu;
			option.uiCamera = uiCamera.transform;
			End();
		}

		static void BuildGame()
		{
			Begin();
			// The lane and what the ball and pins touch.
			foreach (string name in new string[] { BOW_GameProcess.TrackName, BOW_GameProcess.PlaneName, BOW_GameProcess.BackWallName,
				BOW_GameProcess.LeftWallName, BOW_GameProcess.RightWallName, BOW_GameProcess.UpWallName,
				BOW_GameProcess.LeftChannelName, BOW_GameProcess.RightChannelName })
			{
				// Each lane part is a named object with no components; the names come from
				// BOW_GameProcess constants, so the builder and the game script share one
				// spelling.
				Obj(name);
			}
			// Pin spots, in ten-pin order from the head pin.
			float[,] spots = { { 0, 0 }, { 0.152f, -0.264f }, { -0.152f, -0.264f }, { 0.305f, -0.528f }, { 0, -0.528f },
				{ -0.305f, -0.528f }, { 0.457f, -0.792f }, { 0.152f, -0.792f }, { -0.152f, -0.792f }, { -0.457f, -0.792f } };
			for (int i = 0; i < 10; i++)
			{
				// Index i gets suffix i + 1 in two digits and sits at z = -18.3 plus its offset.
				// For example, i = 0 gives 01 at (0, 0, -18.3), and i = 9 gives 10 at (-0.457, 0,
				// -19.092).
				Obj(BOW_GameProcess.PointBaseName + (i + 1).ToString("00")).transform.position = new Vector3(spots[i, 0], 0, -18.3f + spots[i, 1]);
			}
			GameObject numbers = Obj("BowlingBackGroundWall");
			for (int i = 1; i <= 10; i++)
			{
				// Number plates 01 to 10 are children of the back wall, each with a MeshRenderer.
				Add<MeshRenderer>(Obj("Rroject_Bowling_number" + i.ToString("00"), numbers.transform));
			}
			GameObject npc = Obj("BowLing_ball_NPC");
			for (int i = 1; i <= 3; i++)
			{
				Add<Animation>(Obj("People" + i, npc.transform));
			}
			for (int i = 1; i <= 7; i++)
			{
				// x runs from -0.45 for sight 1 to 0.45 for sight 7 in steps of 0.15. The name is
				// built as "0" plus i, so it stays two digits only while i is below 10.
				Obj("Bowling_Front_sight0" + i).transform.position = new Vector3((i - 4) * 0.15f, 0, -4.5f);
			}

			// The ball, its two trails and its camera.
			GameObject ball = Obj(BOW_GameProcess.BallName);
			Add<Rigidbody>(ball);
			foreach (string trailName in new string[] { "BowlingBallTrailLeft", "BowlingBallTrailRight" })
			{
				// With two entries, UpdateTrail takes its plain Lerp branches: width tapers from
				// 0.06 to 0.02 and colour fades from white to transparent with age.
				BOW_BallTrail trail = Add<BOW_BallTrail>(Obj(trailName, ball.transform), (t) =>
				{
					t.material = new Material();
					t.widthArray = new float[] { 0.06f, 0.02f };
					t.colorArray = new Color[] { Color.white, new Color(1, 1, 1, 0) };
				});
			}
			Add<BOW_BallProcess>(ball);
			Obj(BOW_GameProcess.SampleName);
			Obj(BOW_GameProcess.TargetName);
			Obj(BOW_GameProcess.DirName);
			Obj(BOW_GameProcess.ShadowName);
			GameObject ballCamera = Obj(BOW_GameProcess.CameraName);
			// The ball camera object carries both a Camera and BOW_BallCamera.
			Add<Camera>(ballCamera);
			Add<BOW_BallCamera>(ballCamera);

			// The game itself, with its teaching models.
			GameObject game = Obj("BowlingGame");
			// All the game scripts share the BowlingGame object, with BOW_GameProcess added last
			// after the other five.
			Add<BOW_GUIProcess>(game);
			Add<BOW_SignProcess>(game);
			Add<BOW_NpcProcess>(game);
			Add<BOW_ViewCamera>(game);
			Add<BOW_TeachMenuProcess>(game, (teach) =>
			{
				// The six teaching objects are created inside the callback, which Add runs after
				// the component exists.
				teach.teachCam = Obj("TeachCamera");
				teach.teachModel = Obj("TeachModel");
				teach.handModel1 = Obj("TeachHandLeft");
				teach.handModel2 = Obj("TeachHandRight");
				teach.leftPhone = Obj("TeachPhoneLeft");
				teach.rightPhone = Obj("TeachPhoneRight");
			});
			Add<BOW_GameProcess>(game);
			End();
		}

		/// <summary>
		/// Every UI object is parented under the prefab's root, so the whole interface moves and is
		/// destroyed with that root.
		/// </summary>
		static void BuildBowlingUI(GameObject root)
		{
			Transform ui = root.transform;
			Add<Camera>(Obj("UICamera", ui));
			Add<BOW_StartAnimMenuProcess>(Obj("Bowling_UI_tap", ui)).textureList = Textures("tap", 2);
			BOW_ScoreMenuProcess score = Add<BOW_ScoreMenuProcess>(Obj("Bowling_UI_score", ui));
			score.normalBG = Texture("score_normal");
			score.specialBG = Texture("score_special");
			score.boyHead = Texture("head_boy");
			score.girlHead = Texture("head_girl");
			// score_num0 to score_num13 and score_round0 to score_round10.
			score.numTexture1 = Textures("score_num", 14);
			score.numTexture2 = Textures("score_round", 11);
			Add<BOW_ResultAnimMenuProcess>(Obj("Bowling_UI_All fall", ui)).textureList = Textures("all_fall", 12);
			GameObject pause = Obj("Bowling_UI_pause", ui);
			Items(pause.transform, "Continue game", "recommence", "Controldevice_button_home_normal");
			Add<BOW_PauseMenuProcess>(pause);
			// The leave dialog's items get BOW_MenuObject, but the object itself gets no script.
			Items(Obj("LeaveMenu", ui).transform, "all_a/return", "all_a/ok");
			GameObject end = Obj("Bowling_UI_The end", ui);
			Items(end.transform, "Buttion_hold", "The end of the game", "Controldevice_button_home_normal");
			Add<BOW_EndMenuProcess>(end);
			BOW_ResultMenuProcess result = Add<BOW_ResultMenuProcess>(Obj("Bowling_UI_results", ui));
			result.normalBG = Texture("result_normal");
			result.specialBG = Texture("result_special");
			result.boyHead = Texture("head_boy");
			result.girlHead = Texture("head_girl");
			result.numTexture = Textures("result_num", 14);
			Add<BOW_BestMenuProcess>(Obj("Bowling_UI_Personal best", ui)).numTexture = Textures("best_num", 10);
			BOW_RankMenuProcess rank = Add<BOW_RankMenuProcess>(Obj("Bowling_UI_title_rail", ui));
			rank.boyHead = Texture("head_boy");
			rank.girlHead = Texture("head_girl");
			rank.numTexture = Textures("rank_num", 10);
			// The two challenge outcome objects are plain named children with no components.
			Obj("Bowling_UI_Select a successful challenge", ui);
			Obj("Bowling_UI_Select the challenge failed", ui);
			BOW_ChallengeResMenuProcess challenge = Add<BOW_ChallengeResMenuProcess>(Obj("Bowling_Congratulations on your", ui));
			challenge.numTexture = Textures("challenge_num", 10);
			challenge.iconTexture = Textures("challenge_icon", 4);
			challenge.bgTexture = Textures("challenge_bg", 2);
			// The three animation objects share one script type and no fields are set on any of
			// them.
			Add<BOW_ResultAnimMenuNew>(Obj("Bowling_UI_turkey", ui));
			Add<BOW_ResultAnimMenuNew>(Obj("Bowling_UI_strike", ui));
			Add<BOW_ResultAnimMenuNew>(Obj("Bowling_UI_strike2", ui));
			Obj("PlayerTeachL", ui);
			Obj("PlayerTeachR", ui);
			GameObject win = Obj("shengli", ui);
			for (int i = 1; i <= 2; i++)
			{
				// shengli1 and shengli2 each get a ParticleEmitter under shengli.
				Add<ParticleEmitter>(Obj("shengli" + i, win.transform));
			}
		}

		static void BuildPlayer(GameObject root)
		{
			GameObject model = Obj("PlayerModel", root.transform);
			Add<Animation>(model);
			Add<SkinnedMeshRenderer>(Obj("Object01", model.transform));
			Add<SkinnedMeshRenderer>(Obj("Object02", model.transform));
			BOW_PlayerProcess player = Add<BOW_PlayerProcess>(root);
			// Both ball models are children of PlayerModel, not of the root, and get their
			// renderers after the player script holds them.
			player.ballModelLeft = Obj("BallLeft", model.transform);
			player.ballModelRight = Obj("BallRight", model.transform);
			Add<MeshRenderer>(player.ballModelLeft);
			Add<MeshRenderer>(player.ballModelRight);
		}

		static void BuildPing(GameObject root)
		{
			// A pin is its root alone: renderer, body, then BOW_PingProcess, all on the same
			// object.
			Add<MeshRenderer>(root);
			Add<Rigidbody>(root);
			Add<BOW_PingProcess>(root);
		}

		/// <summary>
		/// Every call creates a new object, even for a name already used; with a null parent the
		/// object stays at the top level.
		/// </summary>
		static GameObject Obj(string name, Transform parent = null)
		{
			GameObject go = new GameObject(name);
			if (parent != null)
			{
				go.transform.parent = parent;
			}
			return go;
		}

		/// <summary>
		/// set runs after AddComponent returns, so values it assigns come after the component is
		/// created.
		/// </summary>
		static T Add<T>(GameObject go, System.Action<T> set = null) where T : Component
		{
			T component = go.AddComponent<T>();
			if (set != null)
			{
				set(component);
			}
			return component;
		}

		static void Items(Transform root, params string[] paths)
		{
			foreach (string path in paths)
			{
				// A path containing "/" is read by Transform.Find as a chain of child names
				// beneath root.
				Add<BOW_MenuObject>(root.Find(path).gameObject);
			}
		}

		static void Set(object target, string field, object value)
		{
			// Type.GetField(string) finds only public fields, so a private or misspelt field is
			// skipped silently.
			System.Reflection.FieldInfo info = target.GetType().GetField(field);
			if (info != null)
			{
				info.SetValue(target, value);
			}
		}

		static Texture2D Texture(string name)
		{
			// Each call makes a separate 4 by 4 texture distinguished only by its name, so
			// head_boy built three times gives three distinct objects.
			Texture2D texture = new Texture2D(4, 4);
			texture.name = name;
			return texture;
		}

		static Texture2D[] Textures(string name, int count)
		{
			// A count of zero gives an empty array. Names are not zero padded, so entry 10 of
			// ball_ad is ball_ad10.
			Texture2D[] textures = new Texture2D[count];
			for (int i = 0; i < count; i++)
			{
				textures[i] = Texture(name + i);
			}
			return textures;
		}
	}
}
