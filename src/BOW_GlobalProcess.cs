/*
 * The game's global process: the flags of a TV build, the game data
 * (characters, spare-mode pin layouts, prices), the player state kept in PlayerPrefs, scene
 * changes, the controller input read from BOW_GameFifo, object creation, and the one-time global
 * set-up (InitGlobal) with the persistent object that carries the sound and loading behaviours.
 */
using UnityEngine;
using System.Collections;

public class BOW_GlobalProcess
{
	/// <summary>
	/// These are the values stored in BOW_OptionMenuProcess.curResolution, and InitResolution maps
	/// them to a full-screen size.
	/// </summary>
	public enum BOW_RESOLUTION
	{
		Low,
		Middle,
		High
	}

	/// <summary>
	/// InitQuality maps Fastest to quality level 0 and any other stored value to level 5.
	/// </summary>
	public enum BOW_QUALITY
	{
		Nice,
		Fastest
	}

	// 版本开关(TV版)
	static public bool g_OpenTeach = true;
	/// <summary>
	/// This is off here, so the end menu's touch raycasts never run.
	/// </summary>
	static public bool g_UseTouchMenu = false;
	static public bool g_UseKeyBoardGame = true;
	static public bool g_AlwaysKO = false;
	/// <summary>
	/// With server shopping on and server ball sending off, SaveChallenge and TeachOver unlock no
	/// reward ball locally.
	/// </summary>
	static public bool g_ShoppingByServer = true;
	static public bool g_SendBallByServer = false;

	// MDefine_Center 设定
	static public bool sShowDemoText = false;
	static public bool g_UseAchivment = false;
	static public bool g_ChinaMoveVerson = false;
	static public bool g_UseShopping = true;
	static public bool sIsDemo = false;

	static public bool g_IsTeachMode = false;
	static public bool mFirstInGame = false;
	static public int g_StoreType = 0;		// 0 主菜单商城, 1 1P, 2 2P
	static public int g_Language = 0;		// 1 中文, 2 日文, 其他 0

	// 数据
	static public ArrayList g_Characters = new ArrayList();
	static public ArrayList g_PingList = new ArrayList();
	/// <summary>
	/// Price of each ball, parallel to g_BallVal by index.
	/// </summary>
	static public int[] g_BallMoney = new int[18];
	static public int[] g_ModeMoney = new int[3];
	/// <summary>
	/// Ball indexes given for challenges 0, 1 and 2 by SaveChallenge.
	/// </summary>
	static public int g_SendBall_1 = 15;
	static public int g_SendBall_2 = 16;
	static public int g_SendBall_3 = 17;

	// 玩家存档
	static public int g_Money = 0;
	static public int[] g_BallVal = new int[18];	// 0 未解锁, 1 已拥有, 2 奖励球(未获得)
	static public int g_ModeLock1a = 0;
	static public int g_ModeLock1b = 0;
	static public int g_ModeLock2a = 0;
	static public int g_ModeLock2b = 0;
	static public int[] g_ChallengeVal = new int[3];
	static public int g_TeachOver = 0;
	/// <summary>
	/// Five best scores, highest first, with g_TopHead holding the character for the same rank.
	/// </summary>
	static public int[] g_TopRecord = new int[5];
	static public int[] g_TopHead = new int[5];
	static public int g_MaxSocre = 0;

	// 常驻物件(存在即已初始化)
	static MonoBehaviour g_GlobalBehaviour;

	//------------------------------------------------------------
	static public void InitGlobal()
	{
		// Runs once: g_GlobalBehaviour is set partway through, and any later call returns here.
		if (g_GlobalBehaviour != null)
			return;

		SystemLanguage language = Application.systemLanguage;
		if (language == SystemLanguage.Chinese || language == SystemLanguage.ChineseSimplified || language == SystemLanguage.ChineseTraditional)
			g_Language = 1;
		else if (language == SystemLanguage.Japanese)
			g_Language = 2;
		else
			g_Language = 0;

		// Player data and options load before InitQuality, which reads
		// BOW_OptionMenuProcess.curQuality, and the volumes load before the sound component is
		// added.
		InitData();
		BOW_TeachTextData.InitTeachText();
		LoadPlayerData();
		BOW_OptionMenuProcess.LoadOpition();
		InitQuality();
		BOW_SoundProcess.LoadConfig();
		AchievementManager.Init();

		// This object survives scene loads, so the sound component and the loading picture outlive
		// each ChangeLevel, and the loading component hosts coroutines for static code such as
		// Recharge.
		GameObject globalObject = new GameObject("BOW_GlobalProcess");
		Object.DontDestroyOnLoad(globalObject);
		globalObject.AddComponent<BOW_SoundProcess>();
		g_GlobalBehaviour = globalObject.AddComponent<BOW_LoadingProcess>();

		BOW_GameFifo.Connect();

		if (g_ShoppingByServer)
			g_GlobalBehaviour.StartCoroutine(BOW_ServerProcess.GetUserInfoThred());
	}

	static void InitData()
	{
		// Clearing first keeps a repeated call from adding the characters and layouts twice.
		g_Characters.Clear();
		BOW_CharacterData jack = new BOW_CharacterData();
		jack.Name = "Jack";
		jack.PrefabName = "BOW/Player/BowlingPlayerJack";
		g_Characters.Add(jack);
		BOW_CharacterData lili = new BOW_CharacterData();
		lili.Name = "LILI";
		lili.PrefabName = "BOW/Player/BowlingPlayerLILI";
		g_Characters.Add(lili);

		// 补中模式每局的球瓶(1-10号, 1 = 立着)
		g_PingList.Clear();
		g_PingList.Add(new int[] { 0, 0, 0, 0, 0, 0, 0, 0, 0, 1 });	// 10
		g_PingList.Add(new int[] { 0, 0, 0, 0, 0, 0, 1, 0, 0, 0 });	// 7
		g_PingList.Add(new int[] { 0, 0, 0, 0, 0, 1, 0, 0, 0, 1 });	// 6-10
		g_PingList.Add(new int[] { 0, 1, 0, 0, 0, 0, 0, 1, 0, 0 });	// 2-8
		g_PingList.Add(new int[] { 0, 0, 1, 0, 0, 1, 0, 0, 0, 1 });	// 3-6-10
		g_PingList.Add(new int[] { 0, 0, 0, 0, 1, 0, 0, 0, 0, 0 });	// 5
		g_PingList.Add(new int[] { 0, 1, 0, 1, 1, 0, 0, 1, 0, 0 });	// 2-4-5-8
		g_PingList.Add(new int[] { 1, 1, 0, 1, 0, 0, 1, 0, 0, 0 });	// 1-2-4-7
		g_PingList.Add(new int[] { 0, 0, 1, 0, 0, 1, 0, 0, 1, 1 });	// 3-6-9-10
		g_PingList.Add(new int[] { 0, 0, 0, 0, 0, 0, 1, 0, 0, 1 });	// 7-10

		// Prices are zero for ball 0 (owned from the start), ball 1 (given by TeachOver) and balls
		// 15 to 17 (the challenge rewards); there are 18 entries, matching g_BallMoney.
		int[] ballMoney = { 0, 0, 100, 100, 150, 150, 200, 200, 250, 250, 300, 300, 400, 400, 500, 0, 0, 0 };
		ballMoney.CopyTo(g_BallMoney, 0);
		g_ModeMoney[0] = 0;
		g_ModeMoney[1] = 200;
		g_ModeMoney[2] = 300;
	}

	//------------------------------------------------------------
	static void SetFirstRunData()
	{
		// First-run defaults: only ball 0 is owned, and ball 1 and the three reward balls wait as
		// 2 until TeachOver or SaveChallenge sets them to 1.
		g_Money = 0;
		for (int i = 0; i < g_BallVal.Length; i++)
			g_BallVal[i] = 0;
		g_BallVal[0] = 1;
		g_BallVal[1] = 2;
		g_BallVal[g_SendBall_1] = 2;
		g_BallVal[g_SendBall_2] = 2;
		g_BallVal[g_SendBall_3] = 2;
		g_ModeLock1a = 0;
		g_ModeLock1b = 0;
		g_ModeLock2a = 0;
		g_ModeLock2b = 0;
		for (int i = 0; i < g_ChallengeVal.Length; i++)
			g_ChallengeVal[i] = 0;
		g_TeachOver = 0;
		for (int i = 0; i < g_TopRecord.Length; i++)
		{
			g_TopRecord[i] = 0;
			g_TopHead[i] = 0;
		}
		g_MaxSocre = 0;
		BOW_GameProcess.Game1PBall = 1;
		BOW_GameProcess.Game2PBall = 1;
	}

	static void LoadPlayerData()
	{
		// Defaults are set first, so every key missing from PlayerPrefs keeps its first-run value.
		SetFirstRunData();
		g_Money = PlayerPrefs.GetInt("BOW_Money", g_Money);
		for (int i = 0; i < g_BallVal.Length; i++)
			g_BallVal[i] = PlayerPrefs.GetInt("BOW_BallVal" + i, g_BallVal[i]);
		g_ModeLock1a = PlayerPrefs.GetInt("BOW_ModeLock1a", g_ModeLock1a);
		g_ModeLock1b = PlayerPrefs.GetInt("BOW_ModeLock1b", g_ModeLock1b);
		g_ModeLock2a = PlayerPrefs.GetInt("BOW_ModeLock2a", g_ModeLock2a);
		g_ModeLock2b = PlayerPrefs.GetInt("BOW_ModeLock2b", g_ModeLock2b);
		for (int i = 0; i < g_ChallengeVal.Length; i++)
			g_ChallengeVal[i] = PlayerPrefs.GetInt("BOW_ChallengeVal" + i, g_ChallengeVal[i]);
		g_TeachOver = PlayerPrefs.GetInt("BOW_TeachOver", g_TeachOver);
		for (int i = 0; i < g_TopRecord.Length; i++)
		{
			g_TopRecord[i] = PlayerPrefs.GetInt("BOW_TopRecord" + i, g_TopRecord[i]);
			g_TopHead[i] = PlayerPrefs.GetInt("BOW_TopHead" + i, g_TopHead[i]);
		}
		g_MaxSocre = PlayerPrefs.GetInt("BOW_MaxScore", g_MaxSocre);
		BOW_GameProcess.Game1PBall = PlayerPrefs.GetInt("BOW_Game1PBall", BOW_GameProcess.Game1PBall);
		BOW_GameProcess.Game2PBall = PlayerPrefs.GetInt("BOW_Game2PBall", BOW_GameProcess.Game2PBall);
	}

	static public void SavePlayerData()
	{
		PlayerPrefs.SetInt("BOW_Money", g_Money);
		for (int i = 0; i < g_BallVal.Length; i++)
			PlayerPrefs.SetInt("BOW_BallVal" + i, g_BallVal[i]);
		PlayerPrefs.SetInt("BOW_ModeLock1a", g_ModeLock1a);
		PlayerPrefs.SetInt("BOW_ModeLock1b", g_ModeLock1b);
		PlayerPrefs.SetInt("BOW_ModeLock2a", g_ModeLock2a);
		PlayerPrefs.SetInt("BOW_ModeLock2b", g_ModeLock2b);
		for (int i = 0; i < g_ChallengeVal.Length; i++)
			PlayerPrefs.SetInt("BOW_ChallengeVal" + i, g_ChallengeVal[i]);
		PlayerPrefs.SetInt("BOW_TeachOver", g_TeachOver);
		for (int i = 0; i < g_TopRecord.Length; i++)
		{
			PlayerPrefs.SetInt("BOW_TopRecord" + i, g_TopRecord[i]);
			PlayerPrefs.SetInt("BOW_TopHead" + i, g_TopHead[i]);
		}
		// g_MaxSocre is stored under the key BOW_MaxScore, which is the key LoadPlayerData reads.
		PlayerPrefs.SetInt("BOW_MaxScore", g_MaxSocre);
		PlayerPrefs.SetInt("BOW_Game1PBall", BOW_GameProcess.Game1PBall);
		PlayerPrefs.SetInt("BOW_Game2PBall", BOW_GameProcess.Game2PBall);
	}

	static public void DebugResetPlayerData()
	{
		SetFirstRunData();
		SavePlayerData();
	}

	// 记录分数: 进入前五名时 index 为名次(0-4), 否则 -1; 刷新最高分时返回 true
	static public bool SaveLevel(int score, int character, out int index)
	{
		// Inserts the score at the first rank it strictly beats, shifting lower ranks down and
		// dropping the fifth. E.g. {300, 250, 200, 0, 0} with 220 gives {300, 250, 220, 200, 0}
		// and index 2; a tie goes below the equal score, and 0 never ranks.
		index = -1;
		for (int i = 0; i < g_TopRecord.Length; i++)
		{
			if (score > g_TopRecord[i])
			{
				for (int j = g_TopRecord.Length - 1; j > i; j--)
				{
					g_TopRecord[j] = g_TopRecord[j - 1];
					g_TopHead[j] = g_TopHead[j - 1];
				}
				g_TopRecord[i] = score;
				g_TopHead[i] = character;
				index = i;
				break;
			}
		}

		// The best score is tracked apart from the list, and the data is saved whether or not
		// anything changed.
		bool best = score > g_MaxSocre;
		if (best)
			g_MaxSocre = score;

		SavePlayerData();
		return best;
	}

	// 挑战首次成功时返回 true
	static public bool SaveChallenge(int i)
	{
		// i must be 0 to 2; only the first success marks the challenge and may grant its reward
		// ball.
		if (g_ChallengeVal[i] != 0)
			return false;

		g_ChallengeVal[i] = 1;
		if (!g_ShoppingByServer || g_SendBallByServer)
		{
			if (i == 0)
				g_BallVal[g_SendBall_1] = 1;
			else if (i == 1)
				g_BallVal[g_SendBall_2] = 1;
			else if (i == 2)
				g_BallVal[g_SendBall_3] = 1;
		}
		SavePlayerData();
		return true;
	}

	static public void TeachOver()
	{
		g_TeachOver = 1;
		// Ball 1 is unlocked under the same server-flag rule as in SaveChallenge.
		if (!g_ShoppingByServer || g_SendBallByServer)
			g_BallVal[1] = 1;
		SavePlayerData();
	}

	static public void Recharge()
	{
		// Asks the platform over the 1P channel, then fetches user info again; before InitGlobal
		// there is no object to run the fetch, so only the message is sent.
		BOW_GameFifo.SendMsg("Recharge", "1P");
		if (g_GlobalBehaviour != null)
			g_GlobalBehaviour.StartCoroutine(BOW_ServerProcess.GetUserInfoThred());
	}

	//------------------------------------------------------------
	static public void ChangeLevel(string name)
	{
		Application.LoadLevel(name);
	}

	static public void ReturnMainMenu()
	{
		// Time.timeScale outlasts a scene load, so it is reset to normal before leaving.
		Time.timeScale = 1;
		ChangeLevel("BOW_MainMenu");
	}

	static public void LoadGameLevel()
	{
		Time.timeScale = 1;
		// Routes to the 1P device scene until device 0 is Ready, then, outside single mode, to the
		// 2P scene until device 1 is Ready; the game scene loads only when every needed device is
		// Ready.
		if (BOW_GameFifo.Devices[0].Status != enumDeviceStatus.Ready)
		{
			ChangeLevel("BOW_Device1PMenu");
		}
		else if (!BOW_GameProcess.IsSingleMode && BOW_GameFifo.Devices[1].Status != enumDeviceStatus.Ready)
		{
			ChangeLevel("BOW_Device2PMenu");
		}
		else
		{
			// Loading is flagged before the scene change, so the persistent object draws the
			// loading picture until LoadingEnd runs StartGame.
			BOW_LoadingProcess.LoadingStart();
			ChangeLevel("BOW_GameAndroid");
		}
	}

	static public void ExitGame()
	{
		SavePlayerData();
		Application.Quit();
	}

	//------------------------------------------------------------
	static public void SetFifoScene(int channel, int scene)
	{
		BOW_GameFifo.SetScene(channel, scene);
	}

	static public string GetFifoMsg(bool clear)
	{
		return BOW_GameFifo.GetMsg(clear);
	}

	static public string GetFifoMsg1P(bool clear)
	{
		return BOW_GameFifo.GetMsg1P(clear);
	}

	static public string GetFifoMsg2P(bool clear)
	{
		return BOW_GameFifo.GetMsg2P(clear);
	}

	static public void ClearFifoMessage()
	{
		BOW_GameFifo.ClearMsg();
	}

	static public bool IsFingerDown()
	{
		// Touch is read through the mouse API with the left button only, so a finger press or a
		// mouse click both count.
		return Input.GetMouseButtonDown(0);
	}

	static public bool IsFingerUp()
	{
		return Input.GetMouseButtonUp(0);
	}

	static public Vector3 GetFingerPosition()
	{
		return Input.mousePosition;
	}

	//------------------------------------------------------------
	static public GameObject CreatePrefabObject(string path)
	{
		// Paths are relative to a Resources folder, e.g. BOW/Player/BowlingPlayerJack.
		return (GameObject)Object.Instantiate(Resources.Load(path, typeof(GameObject)));
	}

	static public GameObject CreateSceneObject(string path, Vector3 pos, Quaternion rot)
	{
		return (GameObject)Object.Instantiate(Resources.Load(path, typeof(GameObject)), pos, rot);
	}

	static public GameObject CreateEffectObject(string name, Vector3 pos, Quaternion rot)
	{
		GameObject effect = CreateSceneObject("BOW/Effect/" + name, pos, rot);
		// Effects destroy themselves after three seconds.
		Object.Destroy(effect, 3.0f);
		return effect;
	}

	//------------------------------------------------------------
	static public void InitResolution()
	{
		// Any value other than Low or High, Middle included, gives 1280 by 720.
		if (BOW_OptionMenuProcess.curResolution == (int)BOW_RESOLUTION.Low)
			Screen.SetResolution(960, 540, true);
		else if (BOW_OptionMenuProcess.curResolution == (int)BOW_RESOLUTION.High)
			Screen.SetResolution(1920, 1080, true);
		else
			Screen.SetResolution(1280, 720, true);
	}

	static public void InitQuality()
	{
		if (BOW_OptionMenuProcess.curQuality == (int)BOW_QUALITY.Fastest)
			QualitySettings.SetQualityLevel(0);
		else
			QualitySettings.SetQualityLevel(5);
	}
}
