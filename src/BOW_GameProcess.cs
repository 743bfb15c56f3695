/*
 * Runs one bowling match as a per-frame state machine keyed on the static GameStep. Awake resets
 * the shared static state and builds the players, pins and UI handles. StartGame moves to Show,
 * where chained coroutines play the intro, and Fight reads device messages and keys to aim and
 * throw. Pin and ball scripts report back through NotifyPingFall and NotifyOneHitOver, which start
 * a scoring timer. ProcessHitResult then scores the ball by GameMode, ResultUI and Result time the
 * scoreboard, and ProcessHitEnd picks the next ball, player or round until OverShow and Over end
 * the match.
 */
using UnityEngine;
using System.Collections;
using System.Text.RegularExpressions;

/// <summary>
/// Phases read by Update each frame. Show plays the intro and Fight takes aiming and throwing.
/// ResultUI waits before the scoreboard decision and Result shows the board. OverShow sways the
/// camera over both players after a two-player game, and Over holds the end menus. None means the
/// scene is loaded but StartGame has not yet run.
/// </summary>
public enum BOW_GameState {
    None,
    Show,
    Fight,
    ResultUI,
    Result,
    OverShow,
    Over
}

/// <summary>
/// Most state is static, so pin, ball and menu scripts can call the static notifications and read
/// values such as FirePower, RealBounceOfBall and GamePlayer. Static fields keep their values
/// across scene loads, which is why Awake resets them before play.
/// </summary>
public class BOW_GameProcess : MonoBehaviour {
	// 外部设置值
	static public int GameMode = 1;
	
	/// <summary>
	/// Indexes into BOW_GlobalProcess.g_Characters; Awake uses them to pick each player's prefab,
	/// and ShowEndMenu passes them to SaveLevel with the scores.
	/// </summary>
	static public int Game1P = 0;
	static public int Game2P = 1;
	/// <summary>
	/// One-based ball choice; outside teaching mode StartGame turns Game1PBall into the zero-based
	/// Ball.
	/// </summary>
	static public int Game1PBall = 1;
	static public int Game2PBall = 1;
	/// <summary>
	/// Handedness per player; InitHitVal copies the active player's value into IsRightHandMode and
	/// sends it to the device at every ball.
	/// </summary>
	static public bool Game1PRightHand = true;
	static public bool Game2PRightHand = true;
	
	/// <summary>
	/// In single mode only player 0 throws; otherwise GamePlayer alternates as ProcessPlayerHitOver
	/// decides.
	/// </summary>
	static public bool IsSingleMode = true;
	/// <summary>
	/// Target score of a mode 1 challenge run; zero means a normal game. ShowEndMenu maps 100, 200
	/// and 300 to challenge slots 0, 1 and 2.
	/// </summary>
	static public int ChallengeScore = 0;
	
	static public int Ball = 0;
	
	// 全局变量
	static public bool IsRightHandMode = false;

	static public float BounceOfBall = 0.65f;
	static public float BounceOfPing = 0.35f;
	/// <summary>
	/// Seconds between NotifyOneHitOver and ProcessHitResult, which gives falling pins time to
	/// report through NotifyPingFall before the ball is scored.
	/// </summary>
	static public float HitOverTime = 2.2f;
	/// <summary>
	/// Sideways camera shift used by updateCamera; it is added for a right-handed thrower and
	/// subtracted for a left-handed one.
	/// </summary>
	static public float BallOffset = -0.205f;
	
	/// <summary>
	/// Scene object names. The pin and pin-point names get a two-digit suffix from 01 to 10 in
	/// CreatePing.
	/// </summary>
	static public string PlaneName = "BowlingPlane";
	static public string BackWallName = "BowlingBackWall";
	static public string LeftWallName = "BowlingLeftWall";
	static public string RightWallName = "BowlingRightWall";
	static public string UpWallName = "BowlingUpWall";
	
	static public string LeftChannelName = "BowlingLeftChannel";
	static public string RightChannelName = "BowlingRightChannel";
	
	static public string TrackName = "BowlingTrack";
	static public string BallName = "BowlingBall";
	static public string SampleName = "BowlingBallSample";
	static public string TargetName = "BowlingBallTarget";
	static public string DirName = "BowlingDir";
	
	static public string CameraName = "BowlingBallCamera";
	
	static public string PingBaseName = "BowlingPing";
	static public string PointBaseName = "BowlingPingPoint";
	
	static public string Player1PName = "BowlingPlayer1P";
	static public string Player2PName = "BowlingPlayer2P";
	
	static public string ShadowName = "BowlingShadow";

	/// <summary>
	/// Bounce for the current throw; the throw parser sets it to BounceOfBall times 2, 1.5 or 1
	/// depending on the force value.
	/// </summary>
	static public float RealBounceOfBall = 0.65f;

	// 游戏状态
	static public bool IsGamePause = false;
	static public bool IsGameOver = false;
	/// <summary>
	/// Current phase, switched by StartGame, StartFirstHit, ProcessHitResult, updateResultUI,
	/// ProcessGameOver and SetGameOver.
	/// </summary>
	static public BOW_GameState GameStep = BOW_GameState.None;
	/// <summary>
	/// One-based frame number. In mode 1, rounds 11 and 12 stand for the tenth frame's bonus balls,
	/// so each score array has 12 slots.
	/// </summary>
	static private int GameRound = 1;
	/// <summary>
	/// Index of the player throwing now (0 or 1), which is also the index into PlayerResultArray.
	/// </summary>
	static public int GamePlayer = 0;
	/// <summary>
	/// True for the first ball of a frame; scoring, the scoreboard decision and the end-of-ball
	/// flow all branch on it.
	/// </summary>
	static private bool IsFirstHit = true;
	
	/// <summary>
	/// Held-button flags: set by a Down message or key and cleared by the matching Up, so moving
	/// and turning continue while the button is held.
	/// </summary>
	static private bool IsLeftMoveDown = false;
	static private bool IsRightMoveDown = false;
	static private bool IsLeftTurnDown = false;
	static private bool IsRightTurnDown = false;
	/// <summary>
	/// Aim value kept in 0..1000. InitHitVal resets it to 500 for each ball, and CheckAngle pushes
	/// it to the active player.
	/// </summary>
	static public float FireAngle = 0;
	/// <summary>
	/// Aim direction kept in -5..5 while turning in checkInput.
	/// </summary>
	static public float FireDirVal = 0;
	/// <summary>
	/// Spin and power read from the throw message; FirePower is 81 plus force/40.
	/// </summary>
	static public float FireRotateVal = 0;
	static public float FirePower = 0;
    /// <summary>
    /// Throw accuracy scaled into 0..2.2 from the fourth field of the throw message.
    /// </summary>
    static public float FireDirAccuracy = 1;
	
	/// <summary>
	/// FallNum counts NotifyPingFall calls since the ball began, and NeedHitNum counts the pins
	/// standing when it began. Equal values mean a strike on a first ball or a spare on a second.
	/// </summary>
	static private int FallNum = 0;
	static private int NeedHitNum = 0;
	/// <summary>
	/// Time stamps polled by the update methods; zero means no timer is running.
	/// </summary>
	static private float EndTime = 0;
	static private float ResultTimeUI = 0;
	static private float ResultTime = 0;
	
	/// <summary>
	/// Per-pin flags for pins 1..10 at indexes 0..9, where 1 means standing and still to be hit.
	/// NotifyPingFall clears entries, and StartSecondHit reuses the array to rebuild only the pins
	/// left.
	/// </summary>
	static private int[] PingArray = new int[10];
	/// <summary>
	/// PingList holds the ten pin objects, filled once by CreatePing. PointList holds their start
	/// positions, indexed like PingArray.
	/// </summary>
	static public ArrayList PingList = new ArrayList();
	static private ArrayList PointList = new ArrayList();
	
	static private GameObject player1PObject = null;
	static private BOW_PlayerProcess player1PProcess = null;
	static private GameObject player2PObject = null;
	static private BOW_PlayerProcess player2PProcess = null;
	static private GameObject numberBoard = null;
	
	/// <summary>
	/// Score sheets for players 0 and 1. Each array inside has 12 slots, one per round including
	/// the two bonus rounds.
	/// </summary>
	static public PlayerGameData[] PlayerResultArray = new PlayerGameData[2] { new PlayerGameData(), new PlayerGameData() };
	
	static private GameObject menuStartAnim = null;
	static private GameObject menuRecentlyScore = null;
	static private GameObject menuResultAnim = null;
	static private GameObject menuPause = null;
	static private GameObject menuOver = null;
	static private GameObject menuResult = null;
	static private GameObject menuBestAnim = null;
	static private GameObject menuRank = null;
	static private GameObject menuChallenge = null;
	
	/// <summary>
	/// Target ambient color during the light show, and the scene's own ambient color that
	/// SetLightActive restores afterwards.
	/// </summary>
	private Color environmentColor = Color.white;
    private Color environmentBase = Color.white;
    /// <summary>
    /// SmoothDamp velocity state and smoothing time used by updateCamera.
    /// </summary>
    private Vector3 cameraNowVelocity = Vector3.zero;
    private float cameraSmoothTime = 0.7f;

    private Transform ball;
	private BOW_BallProcess ballProcess;
	private Transform mainCamera;
	private BOW_SignProcess signProcess;
	private BOW_NpcProcess npcProcess;
	private BOW_ViewCamera viewProcess;
	
	/// <summary>
	/// Pin-setter bars and their motion steps. StartFrameAnim sets the steps and updateFrameAnim
	/// moves the bars; step 0 leaves a bar where it is.
	/// </summary>
	private Transform poleOutSide;
	private Transform poleInSide;
	private int outSideStep = 0;
	private int inSideStep = 0;
	
	private float environmentTime = 0;
	private bool isEnvironmentChange = false;
	
	/// <summary>
	/// Intro progress. Odd values mean a shot is playing; even values mean the shot ended and
	/// updateShow is waiting for the fade before starting the next coroutine.
	/// </summary>
	private int showStep = 0;
	private float overShowTime = 0;
	private float overCameraTime = 0;
	
	/// <summary>
	/// Set on the first Enter after the game ends, so the end menus are opened only once.
	/// </summary>
	private bool hideResultMenu = false;
	
	/// <summary>
	/// Hand-animation hint shown in Fight after five seconds in Ready or Force state while curIntro
	/// is 0; showing it resets curIndex and changeTime.
	/// </summary>
	private bool showIntroduce = false;
	private float introduceTime = 0;
	private int curIndex = 0;
	
	private float changeTime = 0;
	private GameObject playerTeachL;
	private GameObject playerTeachR;
	
	//新手引导 是否出现再做试一次
	private bool showMakeSure = false;
	/// <summary>
	/// Seconds spent in Init state without a throw; after three seconds showMakeSure is set and
	/// OnGUI draws its picture.
	/// </summary>
	private float makeSureTime = 0;
	private GameObject winEffect;
	
	private GameObject lightRightDown;
    private GameObject lightRightUp;
    private GameObject lightLeftDown;
    private GameObject lightLeftUp;
	
	private GameObject lightUp1;
    private GameObject lightUp2;
    private GameObject lightDown1;
    private GameObject lightDown2;
    private GameObject lightDown3;
	
	/// <summary>
	/// Camera angles captured when OverShow begins; the sway in updateOverShow is centered on them.
	/// </summary>
	private float startAngleX = 0;
	private float startAngleY = 0;
	
	/// <summary>
	/// Static state is reset first because it keeps the previous scene's values. Awake then creates
	/// the UI and players, caches scene objects, turns off the show lights and spawns the pins.
	/// Start, StartGame and the static notifications rely on these handles.
	/// </summary>
	private void Awake()
    {
		BOW_GlobalProcess.InitGlobal();

		BOW_LoadingProcess.LoadingStart();

		BOW_GlobalProcess.CreatePrefabObject("BOW/Main/BowlingUI");

		GameStep = BOW_GameState.None;
        IsGamePause = false;
        IsGameOver = false;
		GamePlayer = 0;
		GameRound = 1;
		ResultTime = 0;
        ResultTimeUI = 0;
		// Both lists are static. Without clearing, CreatePing would append after the previous
		// scene's entries, and indexes 0..9 would keep pointing at them.
		PingList.Clear();
		PointList.Clear();
		
		// 存储当前环境光
        environmentBase = RenderSettings.ambientLight;

		// Clears all 12 rounds for both players, including bonus rounds 11 and 12.
		for (int j = 0; j < 2; j++)
		{
			for (int i = 0; i < 12; i++)
			{
				PlayerResultArray[j].BallResult1[i] = string.Empty;
				PlayerResultArray[j].BallResult2[i] = string.Empty;
				PlayerResultArray[j].RoundScore[i] = 0;
				PlayerResultArray[j].BallCount[i] = 0;
				PlayerResultArray[j].BallScore[i] = 0;
			}
			
			PlayerResultArray[j].GameScore = 0;
		}
		
		menuStartAnim = GameObject.Find("Bowling_UI_tap");
		menuRecentlyScore = GameObject.Find("Bowling_UI_score");
		menuResultAnim = GameObject.Find("Bowling_UI_All fall");
		menuPause = GameObject.Find("Bowling_UI_pause");
		menuOver = GameObject.Find("Bowling_UI_The end");
		menuResult = GameObject.Find("Bowling_UI_results");
		menuBestAnim = GameObject.Find("Bowling_UI_Personal best");
		menuRank = GameObject.Find("Bowling_UI_title_rail");
		menuChallenge = GameObject.Find("Bowling_Congratulations on your");
		playerTeachL = GameObject.Find("PlayerTeachL");
		playerTeachR = GameObject.Find("PlayerTeachR");
		winEffect = GameObject.Find("shengli");
		
		// The teaching hand animations stay hidden until updateFight shows one.
		playerTeachL.SetActiveRecursively(false);
		playerTeachR.SetActiveRecursively(false);
		
		BOW_CharacterData character = null;
		
		// The second player is built in single mode too; StartShow leaves it inactive there and
		// InitHitVal deactivates it.
		character = (BOW_CharacterData)BOW_GlobalProcess.g_Characters[Game1P];
		player1PObject = BOW_GlobalProcess.CreatePrefabObject(character.PrefabName);
		player1PObject.name = "BowlingPlayer1P";
		player1PProcess = player1PObject.GetComponent<BOW_PlayerProcess>();
		player1PProcess.InitPlayer();

		character = (BOW_CharacterData)BOW_GlobalProcess.g_Characters[Game2P];
		player2PObject = BOW_GlobalProcess.CreatePrefabObject(character.PrefabName);
		player2PObject.name = "BowlingPlayer2P";
		player2PProcess = player2PObject.GetComponent<BOW_PlayerProcess>();
		player2PProcess.InitPlayer();

		poleOutSide = GameObject.Find("Bowling_poleOutSide").transform;
		poleInSide = GameObject.Find("Bowling_poleInSide").transform;
		
		// 获取两侧的照射光
		lightRightDown = GameObject.Find("Bowling_Light_R");
        lightRightUp = GameObject.Find("Bowling_Light_Effect_R");
        lightLeftDown = GameObject.Find("Bowling_Light_L");
        lightLeftUp = GameObject.Find("Bowling_Light_Effect_L");
						
		// 获取保龄球道光		
		lightUp1 = GameObject.Find("Bowling_Light_W1");
        lightUp2 = GameObject.Find("Bowling_Light_W2");
        lightDown1 = GameObject.Find("Bowling_Road_TX0");
        lightDown2 = GameObject.Find("Bowling_Road_TX1");
        lightDown3 = GameObject.Find("Bowling_Road_TX2");
		
		// 获取球道背后的数值背景板
		numberBoard = GameObject.Find("BowlingBackGroundWall");
        
		// 关闭两侧光
        lightLeftUp.SetActiveRecursively(false);
        lightRightUp.SetActiveRecursively(false);
        lightLeftDown.SetActiveRecursively(false);
        lightRightDown.SetActiveRecursively(false);
        
		// 关闭保龄球道光
        lightUp1.SetActiveRecursively(false);
        lightUp2.SetActiveRecursively(false);
        lightDown1.SetActiveRecursively(false);
        lightDown2.SetActiveRecursively(false);
        lightDown3.SetActiveRecursively(false);
		
		// Ball
		ball = GameObject.Find(BallName).transform;
		ballProcess = ball.GetComponent<BOW_BallProcess>();

		// Camera
		mainCamera = GameObject.Find(CameraName).transform;
		// The main camera stays off until StartShow enables it for the intro.
		mainCamera.camera.enabled = false;

		// Sign
		signProcess = GetComponent<BOW_SignProcess>();

		// Npc
		npcProcess = GetComponent<BOW_NpcProcess>();

		// 获取ViewCamera组件
		viewProcess = GetComponent<BOW_ViewCamera>();

		// Pins are spawned inactive; StartShow or StartFirstHit places them through InitPing.
		CreatePing();
	}
	
	/// <summary>
	/// Plays the start music, sets both FIFO channels to scene value 2 and clears queued messages,
	/// then ends the loading screen after two seconds.
	/// </summary>
	private void Start()
    {
		BOW_SoundProcess.PlayMusic("voc_starting");

		BOW_GlobalProcess.SetFifoScene(1, 2);
		BOW_GlobalProcess.SetFifoScene(2, 2);
		BOW_GlobalProcess.ClearFifoMessage();
		
		StartCoroutine(BOW_LoadingProcess.LoadingEnd(2));
		
		// Outside teaching mode, one play achievement is counted by mode (mode 1 split into normal
		// and challenge), plus one for the first player's hand.
		if (BOW_GlobalProcess.g_IsTeachMode == false)
		{
			if (GameMode == 1 && ChallengeScore == 0)
			{
				AchievementManager.AddVarCount("play nomal mode", 1);
			}
			else if (GameMode == 1 && ChallengeScore != 0)
			{
				AchievementManager.AddVarCount("play challenge mode", 1);
			}
			else if (GameMode == 2)
			{
				AchievementManager.AddVarCount("play spare mode", 1);
			}
			else if (GameMode == 3)
			{
				AchievementManager.AddVarCount("play strike mode", 1);
			}

			if (Game1PRightHand == true)
			{
				AchievementManager.AddVarCount("right hand", 1);
			}
			else
			{
				AchievementManager.AddVarCount("left hand", 1);
			}
		}
	}
	
    /// <summary>
    /// Nothing runs while loading. Input is read before the pause check, so Back and the pause menu
    /// still work while paused. Pausing sets Time.timeScale to 0, which also halts deltaTime-driven
    /// motion and WaitForSeconds waits.
    /// </summary>
    private void Update ()
    {
		if (BOW_LoadingProcess.IsLoading())
		{
			return;
		}
		
		checkInput();
		
		// A lost connection (state -1) forces a pause once the game has begun, but only if not
		// already paused, because PauseGame toggles.
		if (BOW_OffLineProcess.g_ConnectState == -1 && IsGamePause == false && GameStep != BOW_GameState.None)
		{
            PauseGame();
		}
		
		if (IsGamePause)
		{
			return;
		}
		
		updateFrameAnim();
		updateAmbientLight();
		
		switch (GameStep)
		{
		case BOW_GameState.Show:
			updateShow();
			break;
		case BOW_GameState.Fight:
			updateFight();
			break;
		case BOW_GameState.ResultUI:
			updateResultUI();
			break;
		case BOW_GameState.Result:
			updateResult();
			break;
		case BOW_GameState.OverShow:
			updateOverShow();
			break;
		case BOW_GameState.Over:
			updateOver();
			break;
		}
	}

    // Ball处于Init, Ready或Force状态下时, 将Ball挂接到Player上
    private void LateUpdate()
    {
        // LateUpdate runs after animation has posed the player, so the ball sits in the animated
        // hand model, right or left by IsRightHandMode, until it leaves the Init, Ready and Force
        // states.
        string state = ballProcess.GetBallState();
        if (state == "Init" || state == "Ready" || state == "Force")
        {
            if (GamePlayer == 0)
            {
                if (IsRightHandMode)
                {
                    ball.position = player1PProcess.ballModelRight.transform.position;
                    ball.rotation = player1PProcess.ballModelRight.transform.rotation;
                }
                else
                {
                    ball.position = player1PProcess.ballModelLeft.transform.position;
                    ball.rotation = player1PProcess.ballModelLeft.transform.rotation;
                }
            }
            else
            {
                if (IsRightHandMode)
                {
                    ball.position = player2PProcess.ballModelRight.transform.position;
                    ball.rotation = player2PProcess.ballModelRight.transform.rotation;
                }
                else
                {
                    ball.position = player2PProcess.ballModelLeft.transform.position;
                    ball.rotation = player2PProcess.ballModelLeft.transform.rotation;
                }
            }
        }
    }

    //
    // 帧动画流程开始
    // 出场执行、首击执行
    //
    private IEnumerator StartFrameAnim()
    {
        // 保龄球瓶升到第一高度(假设高度1)
        outSideStep = 1;

        // The waits set the order of the pin setter. The outer bar first moves to height 0.36.
        // After 0.5 s the inner bar and the pins lower; after 0.9 s more the inner bar rises and
        // the pins are activated; after 0.5 s more the outer bar rises to 1.2. updateFrameAnim
        // does the motion.
        yield return new WaitForSeconds(0.5f);

        // 移动两侧机械手依次下降(9次)到高度1
        inSideStep = 1;

        // 保龄球依次下降到高度0
        yield return new WaitForSeconds(0.9f);

        // 保龄球瓶从高度1升到高度0
        inSideStep = 2;

        // 依次激活保龄球瓶
        GameObject ping = null;
        // ActivePing is called on all ten pins, standing or not, once they have been lowered.
        for (int i = 0; i < 10; i++)
        {
            ping = PingList[i] as GameObject;
            ping.GetComponent<BOW_PingProcess>().ActivePing();
        }

        // 保龄球瓶升到第二高度(假设高度0)
        yield return new WaitForSeconds(0.5f);
        outSideStep = 2;
    }

    //
    // 更新环境光照
    //
    private void updateAmbientLight()
    {
        // Active only while SetLightActive runs. Each frame the ambient light moves a fraction
        // 6*deltaTime toward environmentColor, and every 0.5 s a new random color is picked; an
        // environmentTime of 0 stops new picks.
        if (isEnvironmentChange)
        {
            RenderSettings.ambientLight = Color.Lerp(RenderSettings.ambientLight, environmentColor, Time.deltaTime * 6);
            
            if (environmentTime != 0 && Time.time > environmentTime)
            {
                environmentTime = Time.time + 0.5F;
                environmentColor = new Color(Random.value, Random.value, Random.value, 1.0F);
            }
        }
    }
	
	private void updateFrameAnim()
	{
		// Speeds are in units per second. MoveTowards does not overshoot, so a step can stay set
		// after the bar arrives and the bar simply holds there.
		float speed = 1.55F;
		float speedIn = 1.3F;
		
		switch (outSideStep)
		{
		case 1:
			poleOutSide.position = Vector3.MoveTowards(poleOutSide.position, new Vector3(0, 0.36F, -19.5F), speed * Time.deltaTime);
			break;
			
		case 2:
			poleOutSide.position = Vector3.MoveTowards(poleOutSide.position, new Vector3(0, 1.2F, -19.5F), speed * Time.deltaTime);
			break;
		}
		
		switch (inSideStep)
		{
		case 1:
			poleInSide.position = Vector3.MoveTowards(poleInSide.position, new Vector3(0, 0.08F, -19.35F), speedIn * Time.deltaTime);

			Vector3 point = Vector3.zero;
			GameObject ping = null;
			// While the inner bar lowers, each pin moves straight down toward resting height 0.201
			// at the same speed, keeping its x and z.
			for (int i = 0; i < 10; i++)
			{
				ping = PingList[i] as GameObject;
				point.x = ping.transform.position.x;
				point.y = 0.201F;
				point.z = ping.transform.position.z;
				ping.transform.position = Vector3.MoveTowards(ping.transform.position, point, speedIn * Time.deltaTime);
			}
			break;
			
		case 2:
			poleInSide.position = Vector3.MoveTowards(poleInSide.position, new Vector3(0, 1.3F, -19.35F), speedIn * Time.deltaTime);
			break;
		}
	}
	
	private IEnumerator StartShow()
    {
		// Setting showStep to 1 before the first yield keeps updateShow from starting this
		// coroutine again on the next frame; each later shot follows the same pattern.
		AchievementManager.AddVarCount("logingame   1", 1);
		MAchivementUIManager.GetSingleAchievement();
		showStep = 1;
		
		// 辅助视图(用于播放动画)
		mainCamera.camera.enabled = true;
		mainCamera.position = new Vector3(0, 0.3f, -16.2f);
		mainCamera.rotation = Quaternion.Euler(0, 180, 0);
		mainCamera.camera.fov = 55;
		
		viewProcess.SetVisible(true);
		viewProcess.FadeOut(0.5f);
		
		GameObject dirObject = GameObject.Find(DirName);
		dirObject.SetActiveRecursively(false);
		
		player1PProcess.SetPlayerActive(true);
		player1PProcess.SetPlayerBallVisible(false);
		player1PObject.transform.position = new Vector3(0, 0, -0.2f);
		player1PObject.transform.rotation = Quaternion.identity;
		
		// In two-player mode the players stand side by side at x 0.35 and -0.35 instead of both at
		// x 0.
		if (IsSingleMode == false)
		{
			player2PProcess.SetPlayerActive(true);
			player2PProcess.SetPlayerBallVisible(false);
			player2PObject.transform.position = new Vector3(-0.35f, 0, -0.2f);
			player2PObject.transform.rotation = Quaternion.identity;
        
			player1PObject.transform.position = new Vector3(0.35f, 0, -0.2f);
			player1PObject.transform.rotation = Quaternion.identity;
		}

        // Mode 2 takes the round's 0/1 pin layout from g_PingList; other modes stand all ten pins.
        // The rack is placed here so the intro shows it, and StartFirstHit reuses it for the very
        // first ball.
        if (GameMode == 2)
		{
			int[] roundPings = BOW_GlobalProcess.g_PingList[GameRound - 1] as int[];
			
			for (int i = 0; i < 10; i++)
			{
				PingArray[i] = roundPings[i];
			}
        }
        else
        {
            for (int i = 0; i < 10; i++)
            {
                PingArray[i] = 1;
            }
        }
        // InitPing also adds to NeedHitNum, but StartFirstHit later zeroes it in InitHitVal and
        // counts again from PingArray.
        InitPing(PingArray);
		StartCoroutine(StartFrameAnim());
		
		// 播放除放球以外的出场动画
        yield return new WaitForSeconds(1.8f);
		// After 1.8 s the shot is marked finished and a fade starts; updateShow waits for
		// IsFadeOver before moving on.
		showStep = 2;
		viewProcess.FadeIn(0.5f);
	}
	
	private IEnumerator StartShow2()
    {
		// Second shot, a close view while the Npc plays its entry animation for 1.6 s.
		showStep =  3;
		
		mainCamera.position = new Vector3(0.3f, 0.32f, 0.7f);
		mainCamera.rotation = Quaternion.Euler(0, 180, 0);
		mainCamera.camera.fov = 36.0f;
		viewProcess.FadeOut(0.5f);
		
		// 播放Npc入场动画
		npcProcess.SetNpcState(BOW_NpcState.Into);
		
		yield return new WaitForSeconds(1.6f);
		showStep = 4;
		viewProcess.FadeIn(0.5f);
	}
	
	private IEnumerator StartShow3()
    {
        // Third shot plays the ball-placing animation once, for 1.8 s.
        BOW_SoundProcess.PlaySound("voc_text_starting_enu");

        showStep = 5;
        mainCamera.position = new Vector3(-1.05f, 0.8f, 1.5f);
        mainCamera.rotation = Quaternion.Euler(16, 180, 0);
        mainCamera.camera.fov = 55.0f;

        viewProcess.FadeOut(0.5f);

        // 播放球放球的出场动画
        Animation anim = GameObject.Find("BowLing_AnimBall").animation;
        AnimationState animState = anim["BowlingBall"];
        animState.wrapMode = WrapMode.Once;
        anim.Play("BowlingBall");
        
        yield return new WaitForSeconds(1.8f);
        showStep = 6;
        viewProcess.FadeIn(0.5f);
    }
	
	private IEnumerator StartShow4()
    {
        // Last shot: the players start their Start action, the Npc celebrates and the lights run.
        showStep = 7;
        mainCamera.position = new Vector3(0, 1.1f, 0.6f);
        mainCamera.rotation = Quaternion.Euler(-1, 180, 0);
        mainCamera.camera.fov = 55.0f;
        
        viewProcess.FadeOut(0.5f);

        player1PObject.transform.position = new Vector3(0, 0, -0.8f);
        player1PObject.transform.rotation = Quaternion.identity;
        player1PProcess.SetAction("Start");

        if (IsSingleMode == false)
        {
            player2PObject.transform.position = new Vector3(-0.35f, 0, -0.8f);
            player2PObject.transform.rotation = Quaternion.identity;
        
            player1PObject.transform.position = new Vector3(0.35f, 0, -0.8f);
            player1PObject.transform.rotation = Quaternion.identity;
            player2PProcess.SetAction("Start");
        }
        
        BOW_SoundProcess.PlaySound("Win");
        npcProcess.SetNpcState(BOW_NpcState.Turkey);
        // The light show lasts 3.5 s, so it overlaps the final fade.
        StartCoroutine(SetLightActive(true, 3.5f));
        
		// 2.5 s of celebration, then a fade, then step 8 after 1.2 s more; updateShow starts play
		// once that fade is over.
		yield return new WaitForSeconds(2.5f);		
        viewProcess.FadeIn(0.5f);

        yield return new WaitForSeconds(1.2f);
        showStep = 8;
    }
	
	private void updateShow()
    {
		// Each pair of steps shares one camera move, so the camera keeps drifting through a shot
		// and its fade, either easing the field of view toward 40, 50 or 60 or sliding slowly.
		// Only the even step with a finished fade starts the next coroutine, and step 8 ends the
		// intro with the first ball.
		if (showStep == 0)
		{
			StartCoroutine(StartShow());
		}
		else if (showStep == 1 || showStep == 2)
		{
			mainCamera.camera.fov = Mathf.Lerp(mainCamera.camera.fov, 40, Time.deltaTime * 0.5f);
			if(showStep == 2 && viewProcess.IsFadeOver())
			{
				StartCoroutine(StartShow2());
			}
		}
		else if (showStep == 3 || showStep == 4)
		{
			mainCamera.position = Vector3.MoveTowards(mainCamera.position, new Vector3(-0.3f, 0.32f, 0.7f), Time.deltaTime * 0.2F);
			if(showStep == 4 && viewProcess.IsFadeOver())
			{
				StartCoroutine(StartShow3());
			}
		}
		else if (showStep == 5 || showStep == 6)
		{
			mainCamera.camera.fov = Mathf.Lerp(mainCamera.camera.fov, 50, Time.deltaTime * 0.4F);
			if(showStep == 6 && viewProcess.IsFadeOver())
			{
				StartCoroutine(StartShow4());
			}
		}
		else if (showStep == 7 || showStep == 8)
		{
			mainCamera.camera.fov = Mathf.Lerp(mainCamera.camera.fov, 60, Time.deltaTime * 0.6F);
			mainCamera.Translate(0, 0, -0.1F * Time.deltaTime);
			if(showStep == 8 && viewProcess.IsFadeOver())
			{
				viewProcess.SetVisible(false);
				StartFirstHit();
                PlayMusic();
			}
		}
	}
	
	private void updateFight()
    {
        // EndTime is set by NotifyOneHitOver. Once HitOverTime has passed the ball is scored, and
        // zeroing EndTime first keeps it from being scored again on later frames.
        if (EndTime != 0 && Time.time >= EndTime)
        {
			EndTime = 0;
            ProcessHitResult();				
        }
		
		// Teaching mode skips the idle hints below.
		if (BOW_GlobalProcess.g_IsTeachMode)
		{
			return;
		}
		
		// 一定时间内没投放
		string state = ballProcess.GetBallState();
		// The hint timer grows only while the ball waits in Init and restarts as soon as the state
		// changes.
		if (state == "Init")
		{
			makeSureTime += Time.deltaTime;
			
			if (makeSureTime >= 3 && showMakeSure == false)
			{
				showMakeSure = true;
			}
		}
		else
		{
			makeSureTime = 0;
			showMakeSure = false;
		}

		// 新手引导
		if (BOW_OptionMenuProcess.curIntro == 0)
		{
			// The hand-animation hint appears after five seconds in Ready or Force and is hidden
			// again on any other state.
			if (state == "Ready" || state == "Force")
			{
				introduceTime += Time.deltaTime;
				
				if (introduceTime >= 5 && showIntroduce == false)
				{
					showIntroduce = true;
					curIndex = 0;
					changeTime = 0;
					
					if (IsRightHandMode)
						playerTeachR.SetActiveRecursively(true);
					else
						playerTeachL.SetActiveRecursively(true);					
				}
			}
			else
			{
				introduceTime = 0;
				showIntroduce = false;
				playerTeachL.SetActiveRecursively(false);
				playerTeachR.SetActiveRecursively(false);
			}
		}
				
		// Each hint animation is replayed at 1.5x speed whenever it stops, so it loops while
		// shown.
		if (showIntroduce)
		{	
			if (IsRightHandMode)
			{
				if (!playerTeachR.animation.IsPlaying("zhiqiu"))
				{
					playerTeachR.animation["zhiqiu"].speed = 1.5f;
					playerTeachR.animation.Play("zhiqiu");
				}
			}
			else
			{
				if (!playerTeachL.animation.IsPlaying("zhiqiu_left"))
				{
					playerTeachL.animation["zhiqiu_left"].speed = 1.5f;
					playerTeachL.animation.Play("zhiqiu_left");
				}
			}
		}
    }
	
	private void updateResultUI()
	{
		// After the 1.5 s (3.2 s in teaching) set by ProcessHitResult, this either moves to Result
		// and shows the scoreboard for 2.2 s, or goes straight to ProcessHitEnd when
		// NeedShowResult says no board is needed.
		if (ResultTimeUI != 0 && Time.time >= ResultTimeUI)
        {
            ResultTimeUI = 0;
			
			if (NeedShowResult())
			{
				GameStep = BOW_GameState.Result;
				ResultTime = Time.time + 2.2f;

				mainCamera.position = new Vector3(0.13f, 1, 1.7f);
				mainCamera.rotation = Quaternion.Euler(0, 180, 0);
				mainCamera.camera.fov = 40;
			}
			else
			{
				ProcessHitEnd();		
			}
        }
	}
	
	private void updateResult()
	{
		// The scoreboard hides when ResultTime passes, and then the next ball is chosen.
		if (ResultTime != 0 && Time.time >= ResultTime)
        {
			ResultTime = 0;
			
			menuResult.GetComponent<BOW_ResultMenuProcess>().HideResult();
			ProcessHitEnd();
        }
	}
	
	private void updateOverShow()
	{
		float range = 5;
		float rangeY = 4;
		
		// PingPong runs 0..10 and 0..8 at 1.2 per second, and subtracting the range centers the
		// sway on the start angles. For example, at Time.time 2.5, PingPong gives 3, so x is
		// startAngleX - 2.
		mainCamera.localRotation = Quaternion.Euler(
			(Mathf.PingPong(Time.time * 1.2f, range * 2) + startAngleX) - range,
			(Mathf.PingPong(Time.time * 1.2f, rangeY * 2) + startAngleY) - rangeY,
			0
			);
		
		// After five seconds of sway, SetGameOver moves to the Over phase.
		overShowTime += Time.deltaTime;
		if (overShowTime > 5)
		{
			SetGameOver();
		}
	}
	
	private void updateOver()
	{
		// overCameraTime grows 0.3 per second. PingPong over 3 makes x sweep from 1.5 down to -1.5
		// and back, each way taking 10 s.
		overCameraTime += Time.deltaTime * 0.3f;
		
		float value = Mathf.PingPong(overCameraTime, 3);
		mainCamera.position = new Vector3(1.5f - value, mainCamera.position.y, mainCamera.position.z);
	}
	
	private void updateCamera()
    {
        // Works only before the throw, in Fight with the ball in Init. The camera follows the
        // active player, sitting 1.8 behind at height 1.01 and looking at a point 1.6 ahead, in
        // the player's own space. Both points shift by BallOffset toward the throwing hand;
        // SmoothDamp eases the position over about 0.7 s and Slerp turns toward the target.
        if (GameStep == BOW_GameState.Fight && ballProcess.GetBallState() == "Init")
        {
            GameObject playerObject = null;

            if (GamePlayer == 0)
            {
                playerObject = player1PObject;
            }
            else
            {
                playerObject = player2PObject;
            }
            
            // 目标位置
            Vector3 target = playerObject.transform.TransformPoint(new Vector3(0, 1, 1.6f));

            // 位置
            Vector3 pos = playerObject.transform.TransformPoint(new Vector3(0, 1.01f, -1.8f));

            if (IsRightHandMode)
            {
                target.x += BallOffset;
                pos.x += BallOffset;
            }
            else
            {
                target.x -= BallOffset;
                pos.x -= BallOffset;
            }

            mainCamera.position = Vector3.SmoothDamp(mainCamera.position, pos, ref cameraNowVelocity, cameraSmoothTime);

            Quaternion newRotation = Quaternion.LookRotation(target - mainCamera.position);
            mainCamera.rotation = Quaternion.Slerp(mainCamera.rotation, newRotation, Time.deltaTime * 5);
        }
    }
	
	private void checkInput()
    {
		// Input is ignored while DYMsgManager is enabled or the connection is lost. Both FIFO
		// messages are taken once per frame and joined, so a menu key from either channel counts.
		if (DYMsgManager.IsEnable || BOW_OffLineProcess.g_ConnectState == -1)
			return;
		
		string msg1P = BOW_GlobalProcess.GetFifoMsg1P(true);
		string msg2P = BOW_GlobalProcess.GetFifoMsg2P(true);
		string msg = msg1P + msg2P;
		
		// 查看返回键操作
		if (msg.IndexOf("Back:Down") >= 0)
		{
			// During the intro Back skips it through CancelShow; elsewhere it toggles pause, so
			// Back also resumes.
			if (GameStep == BOW_GameState.Show)
			{
				CancelShow();
			}
			else
			{
				PauseGame();
			}
		}

		// 查看暂停菜单操作
		if (IsGamePause)
		{
			// Up and Left move the pause selection back, and Down and Right move it forward; only
			// the first match in this chain is acted on per frame.
			if (msg.IndexOf("Enter:Down") >= 0)
			{
				menuPause.SendMessage("onMenuSelect");
			}
			else if (msg.IndexOf("Up:Down") >= 0)
			{
				menuPause.SendMessage("onMenuMove", -1);
			}
			else if (msg.IndexOf("Down:Down") >= 0)
			{
				menuPause.SendMessage("onMenuMove", 1);
			}
			else if (msg.IndexOf("Left:Down") >= 0)
			{
				menuPause.SendMessage("onMenuMove", -1);
			}
			else if (msg.IndexOf("Right:Down") >= 0)
			{
				menuPause.SendMessage("onMenuMove", 1);
			}
            
			// A selection may have resumed the game; returning keeps the same Enter from also
			// reaching the throw controls this frame.
			if (msg.IndexOf("Enter:Down") >= 0)
			{
				return;
			}
		}
		else if (IsGameOver)
		{
			// The first Enter after game over starts ShowEndMenu (outside teaching) and is
			// consumed.
			if (hideResultMenu == false && msg.IndexOf("Enter:Down") >= 0)
			{
				hideResultMenu = true;
				
				if (BOW_GlobalProcess.g_IsTeachMode == false)
				{
					StartCoroutine(ShowEndMenu(6));
				}
				return;
			}

			// Achievement
			if (MAchivementUIManager.Instance().mInfoUI != null || MAchivementUIManager.Instance().mUI != null)
			{
				if (MAchivementUIManager.Instance().mInfoUI != null)
				{
					if (msg.IndexOf("Enter:Down") >= 0)
					{
						MAchivementUIManager.Instance().CleanInfoJob();
					}
					else if (msg.IndexOf("Back:Down") >= 0)
					{
						MAchivementUIManager.Instance().CleanInfoJob();
					}
					else if (msg.IndexOf("X:Down") >= 0)
					{
						MAchivementUIManager.Instance().CleanInfoJob();
					}
					else if (msg.IndexOf("Enter:Down") >= 0
						|| msg.IndexOf("Up:Down") >= 0
						|| msg.IndexOf("Down:Down") >= 0
						|| msg.IndexOf("Back:Down") >= 0
						|| msg.IndexOf("X:Down") >= 0)
					{
						MAchivementUIManager.Instance().CleanInfoJob();
					}
				}
			}
			else if (msg.IndexOf("Enter:Down") >= 0)
			{
				menuOver.SendMessage("onMenuSelect");
			}
			else if (msg.IndexOf("Up:Down") >= 0)
			{
				menuOver.SendMessage("onMenuMove", -1);
			}
			else if (msg.IndexOf("Down:Down") >= 0)
			{
				menuOver.SendMessage("onMenuMove", 1);
			}
		}
		
		// 查看菜单操作
		if (IsGameOver || IsGamePause || GameStep != BOW_GameState.Fight)
		{
			return;
		}

		// Throw controls work only in Fight with no pause or game over. Device input counts only
		// when the 1P channel carries the tag for the current player, 1P_Dev:0: or 1P_Dev:1:;
		// otherwise playerMsg stays empty and only keyboard keys apply.
		string playerMsg = string.Empty;
        if (GamePlayer == 0)
        {
            if (msg1P.IndexOf("1P_Dev:0:") >= 0)
            {
                playerMsg = msg;
            }
        }
		else
        {
            if (msg1P.IndexOf("1P_Dev:1:") >= 0)
            {
                playerMsg = msg;
            }
        }
		
		// Ball处于不同状态时输入的检测
		string state = ballProcess.GetBallState();
		if (state == "Init")
		{
			// Before charging the player can move, turn and press Enter. Each check groups as
			// (g_UseKeyBoardGame && key) || message, so keys count only in keyboard mode and
			// device messages count always.
			GameObject playerObject = null;
			
			if (GamePlayer == 0)
			{
				playerObject = player1PObject;
			}
			else
			{
				playerObject = player2PObject;
			}
			
			// 左右移动
			if (BOW_GlobalProcess.g_UseKeyBoardGame && Input.GetKeyDown(KeyCode.LeftArrow) || playerMsg.IndexOf(":Left:Down") >= 0)
			{
				IsLeftMoveDown = true;
			}
			if (BOW_GlobalProcess.g_UseKeyBoardGame && Input.GetKeyUp(KeyCode.LeftArrow) || playerMsg.IndexOf(":Left:Up") >= 0)
			{
				IsLeftMoveDown = false;
			}
			if (BOW_GlobalProcess.g_UseKeyBoardGame && Input.GetKeyDown(KeyCode.RightArrow) || playerMsg.IndexOf(":Right:Down") >= 0)
			{
				IsRightMoveDown = true;
			}
			if (BOW_GlobalProcess.g_UseKeyBoardGame && Input.GetKeyUp(KeyCode.RightArrow) || playerMsg.IndexOf(":Right:Up") >= 0)
			{
				IsRightMoveDown = false;
			}
			
			// 限制选手水平移动的位置
			float minX = -0.3f;
            // The horizontal range depends on the hand: right-handed players stay in -0.28..0.6
            // and left-handed players in -0.6..0.3, since both branches replace the first two
            // values.
            float maxX = 0.4f;
            if (IsRightHandMode == true)
			{
          		maxX = 0.6f;
				minX = -0.28f;
            }
			else
			{
				minX = -0.6f;
				maxX = 0.3f;
			}
			
			if (IsLeftMoveDown)
			{
				// The player moves 0.8 units per second along its own x axis and is then clamped.
				// For example, x 0.58 moving right with deltaTime 0.05 reaches 0.62 and is clamped
				// to 0.6 for a right-handed player.
				playerObject.transform.Translate(-Time.deltaTime * 0.8f, 0, 0);
                playerObject.transform.position = new Vector3(Mathf.Clamp(playerObject.transform.position.x, minX, maxX), playerObject.transform.position.y, playerObject.transform.position.z);
			}
			if (IsRightMoveDown)
			{
				playerObject.transform.Translate(Time.deltaTime * 0.8f, 0, 0);
                playerObject.transform.position = new Vector3(Mathf.Clamp(playerObject.transform.position.x, minX, maxX), playerObject.transform.position.y, playerObject.transform.position.z);
			}
			
			// 方向
			if (BOW_GlobalProcess.g_UseKeyBoardGame && Input.GetKeyDown(KeyCode.A) || playerMsg.IndexOf(":TurnLeft:Down") >= 0)
			{
				IsLeftTurnDown = true;
			}
			if (BOW_GlobalProcess.g_UseKeyBoardGame && Input.GetKeyUp(KeyCode.A) || playerMsg.IndexOf(":TurnLeft:Up") >= 0)
			{
				IsLeftTurnDown = false;
			}
			if (BOW_GlobalProcess.g_UseKeyBoardGame && Input.GetKeyDown(KeyCode.D) || playerMsg.IndexOf(":TurnRight:Down") >= 0)
			{
				IsRightTurnDown = true;
			}
			if (BOW_GlobalProcess.g_UseKeyBoardGame && Input.GetKeyUp(KeyCode.D) || playerMsg.IndexOf(":TurnRight:Up") >= 0)
			{
				IsRightTurnDown = false;
			}
			
			// Direction changes 5 per second, so a held turn goes from 0 to the limit of 5 in one
			// second.
			if (IsLeftTurnDown)
			{
				FireDirVal -= Time.deltaTime * 5;
				if (FireDirVal < -5)
				{
					FireDirVal = -5;
				}
			}
			if (IsRightTurnDown)
			{
				FireDirVal += Time.deltaTime * 5;
				if (FireDirVal > 5)
				{
					FireDirVal = 5;
				}
			}

			// The aiming sign is repositioned only on frames where a move or turn is held.
			if (IsLeftMoveDown || IsRightMoveDown || IsLeftTurnDown || IsRightTurnDown)
			{
				signProcess.NotifyPosition(playerObject.transform.position);
			}
			
			// 是否蓄力
			CheckAngle(playerMsg);
			// Aim is read every frame in Init, so the player's pose follows it before charging
			// starts.
			if (BOW_GlobalProcess.g_UseKeyBoardGame && Input.GetKeyDown(KeyCode.Return) || playerMsg.IndexOf(":Enter:Down") >= 0)
			{
				// At teaching step 0, Enter only advances the text. Steps 1 and 8 also play a
				// voice cue, then go on to start charging as outside teaching.
				if (BOW_GlobalProcess.g_IsTeachMode == true && GetComponent<BOW_TeachMenuProcess>().GetTeachLogic() == 0)
				{
	                GetComponent<BOW_TeachMenuProcess>().ChangeTeachText(true);
	            }
	            else
	            {
					if(BOW_GlobalProcess.g_IsTeachMode == true && GetComponent<BOW_TeachMenuProcess>().GetTeachLogic() == 1)
					{	
						GetComponent<BOW_TeachMenuProcess>().ChangeTeachText(false);
						BOW_SoundProcess.PlaySound("voc_guide_right");
					}
					if(BOW_GlobalProcess.g_IsTeachMode == true && GetComponent<BOW_TeachMenuProcess>().GetTeachLogic() == 8)
					{	
						GetComponent<BOW_TeachMenuProcess>().ChangeTeachText(false);
						BOW_SoundProcess.PlaySound("voc_guide_right");
					}
					
		            // Enter moves the ball through Ready to Force and tells the active device to
		            // reset its detection. It also fades the thrower to 40% alpha.
		            ballProcess.SetBallReady();
		            if (GamePlayer == 0)
		            {
                        BOW_GameFifo.SendMsg("Dev\t0\tResetDetect", "1P");
		            }
		            else
		            {
                        BOW_GameFifo.SendMsg("Dev\t1\tResetDetect", "1P");
		            }
		            ballProcess.SetBallForce();

		            if (GamePlayer == 0)
		            {
		                player1PProcess.SetAlpha(0.4f);
		            }
		            else
		            {
		                player2PProcess.SetAlpha(0.4f);
		            }
	            }
			}
		}
		else if (state == "Force")
		{
			// Aim stays adjustable while charging.
			CheckAngle(playerMsg);

			// Outside teaching a throw is accepted at once. In teaching it is accepted only at
			// steps 5 and 9; step 2 waits for Enter and step 3 for an aim of at least 800.
			bool canThrow = false;
			if (BOW_GlobalProcess.g_IsTeachMode == true)
			{
				if (GetComponent<BOW_TeachMenuProcess>().GetTeachLogic() == 2)
				{
					if (BOW_GlobalProcess.g_UseKeyBoardGame && Input.GetKeyDown(KeyCode.Return) || playerMsg.IndexOf(":Enter:Down") >= 0)
					{
						GetComponent<BOW_TeachMenuProcess>().ChangeTeachText(true);
					}
				}
				else if (GetComponent<BOW_TeachMenuProcess>().GetTeachLogic() == 3)
				{
					if (FireAngle >= 800)
					{
						GetComponent<BOW_TeachMenuProcess>().ChangeTeachText(false);
						BOW_SoundProcess.PlaySound("voc_guide_right");
					}
				}
				else if (GetComponent<BOW_TeachMenuProcess>().GetTeachLogic() == 5)
				{
					canThrow = true;
				}
				else if (GetComponent<BOW_TeachMenuProcess>().GetTeachLogic() == 9)
				{
					canThrow = true;
				}
			}
			else
			{
				canThrow = true;
			}
			
			// Keyboard Q, W and E build a throw message in the same Throw:spin:force:accuracy form
			// the device sends.
			if (BOW_GlobalProcess.g_UseKeyBoardGame && Input.GetKeyDown(KeyCode.Q))
			{
				playerMsg = "Throw:1:10:9999";
			}
			else if (BOW_GlobalProcess.g_UseKeyBoardGame && Input.GetKeyDown(KeyCode.W))
			{
				playerMsg = "Throw:5:500:500";
			}
			else if (BOW_GlobalProcess.g_UseKeyBoardGame && Input.GetKeyDown(KeyCode.E))
			{
				playerMsg = "Throw:10:1000:0";
			}
			
			if (canThrow && playerMsg.IndexOf("Throw") >= 0)
			{
				if (BOW_GlobalProcess.g_IsTeachMode == true)
				{
					if (GetComponent<BOW_TeachMenuProcess>().GetTeachLogic() == 5)
					{
						GetComponent<BOW_TeachMenuProcess>().ChangeTeachText(false);
						BOW_SoundProcess.PlaySound("voc_guide_right");
					}
					else if (GetComponent<BOW_TeachMenuProcess>().GetTeachLogic() == 9)
					{
						GetComponent<BOW_TeachMenuProcess>().ChangeTeachText(false);
						BOW_SoundProcess.PlaySound("voc_guide_right");
					}
				}
				
				// Everything before "Throw" is cut so the fields start at index 0, and the fourth
				// field keeps only its leading integer, dropping any text after it.
				playerMsg = playerMsg.Substring(playerMsg.IndexOf("Throw"));
				string[] throwParts = playerMsg.Split(":"[0]);
				string rotateStr = throwParts[1];
				string forceStr = throwParts[2];
				string dfaccuracyStr = Regex.Match(throwParts[3], "^-?\\d+").Value;

				int rotateVal;
				int forceVal;
                int dfaccuracyVal;

				// Fields that do not parse fall back to spin 1, force 500 and accuracy 5000.
				// Accuracy then maps 0..10000 onto 0..2.2: 5000 gives 1.1, 500 gives 0.11, and
				// 9999 gives about 2.2.
				if (!int.TryParse(rotateStr, out rotateVal)) rotateVal = 1;
				if (!int.TryParse(forceStr, out forceVal)) forceVal = 500;
				if (!int.TryParse(dfaccuracyStr, out dfaccuracyVal)) dfaccuracyVal = 5000;
                

                // 旋转值
                FireDirAccuracy = (dfaccuracyVal / 10000.0f) * 2.2f;

                // Spin 1 means none and 10 means -1; other values scale by -1/10, so 5 gives -0.5.
                // A left-handed throw mirrors the sign.
                if (rotateVal == 1)
                {
                    FireRotateVal = 0;
                }
                else if (rotateVal == 10)
                {
                    FireRotateVal = -1;
                }
                else
                {
                    FireRotateVal = -rotateVal / 10.0F;
                }
				
				if (IsRightHandMode == false)
				{
					FireRotateVal = -FireRotateVal;
				}

				// 力值
                float ballSpeed = 81;
                // Force picks the bounce tier. Above 600 doubles BounceOfBall to 1.3, above 300
                // multiplies it by 1.5 to 0.975, and anything else keeps 0.65.
                if (forceVal > 600)
                {
                    RealBounceOfBall = BounceOfBall * 2;
                    ballSpeed = 80;
                }
                else if (forceVal > 300)
                {
                    RealBounceOfBall = BounceOfBall * 1.5f;
                    ballSpeed = 70;
                }
                else
                {
                    RealBounceOfBall = BounceOfBall;
                    ballSpeed = 55;
                }
				// Power grows linearly with force: 1000 gives 106, 500 gives 93.5 and 10 gives
				// 81.25.
				FirePower = 81 + forceVal / 40.0F;
				
				Debug.Log(FireRotateVal);
				Debug.Log(FirePower);
				
				// 参数准备好, 投球动作开始
				npcProcess.SetNpcState(BOW_NpcState.Idle);
	            // The Throw action starts only after FirePower, FireRotateVal, FireDirAccuracy and
	            // RealBounceOfBall are all set.
	            if (GamePlayer == 0)
	            {
	                player1PProcess.SetAction("Throw");
	            }
				else
				{
	                player2PProcess.SetAction("Throw");
				}
			}
		}				

        // Ball处于Init, Ready或Force状态下时, 将Ball挂接到Player上
        if (state == "Init" || state == "Ready" || state == "Force")
        {
			// Same hand attachment as LateUpdate, applied right after input so the ball follows
			// the player's move this frame.
			if (GamePlayer == 0)
            {
                if (IsRightHandMode)
                {
                    ball.position = player1PProcess.ballModelRight.transform.position;
                    ball.rotation = player1PProcess.ballModelRight.transform.rotation;
                }
                else
                {
                    ball.position = player1PProcess.ballModelLeft.transform.position;
                    ball.rotation = player1PProcess.ballModelLeft.transform.rotation;
                }
            }
            else
            {
                if (IsRightHandMode)
                {
                    ball.position = player2PProcess.ballModelRight.transform.position;
                    ball.rotation = player2PProcess.ballModelRight.transform.rotation;
                }
                else
                {
                    ball.position = player2PProcess.ballModelLeft.transform.position;
                    ball.rotation = player2PProcess.ballModelLeft.transform.rotation;
                }
            }
        }
	}
	
	private void CheckAngle(string msg)
    {
        // Keyboard arrows change the aim by 1000 per second, so one full sweep takes one second.
        if (BOW_GlobalProcess.g_UseKeyBoardGame && Input.GetKey(KeyCode.UpArrow))
        {
            FireAngle -= Time.deltaTime * 1000;
            if (FireAngle < 0)
            {
                FireAngle = 0;
            }
        }
        if (BOW_GlobalProcess.g_UseKeyBoardGame && Input.GetKey(KeyCode.DownArrow))
        {
            FireAngle += Time.deltaTime * 1000;
            if (FireAngle > 1000)
            {
                FireAngle = 1000;
            }
        }
		// A device :Ang: value replaces the keyboard result. The leading integer after the tag is
		// clamped to 0..1000, so :Ang:1200: gives 1000.
		if (msg.IndexOf(":Ang:") >= 0)
		{
			int index = msg.IndexOf(":Ang:");
        	string angleStr = Regex.Match(msg.Substring(index + 5), "^-?\\d+").Value;
			int angle = int.Parse(angleStr);
			if(angle > 1000) 
				angle = 1000;
			if(angle < 0)
				angle = 0;
			FireAngle = angle;
		}
		
		// The result goes to the active player's pose on every call.
		if (GamePlayer == 0)
		{
			player1PProcess.NofityAngle(FireAngle);
		}
		else
		{
			player2PProcess.NofityAngle(FireAngle);
		}
    }
	
	private void PlayMusic()
    {
        // Music follows GameMode. Mode 1 picks the teaching, normal or challenge track, mode 2 has
        // its own, and any other mode gets the strike track.
        if (GameMode == 1)
        {
			if (BOW_GlobalProcess.g_IsTeachMode == true)
			{
				BOW_SoundProcess.PlayMusic("voc_guide_music");
			}
			else if (ChallengeScore == 0)
	        {
	            BOW_SoundProcess.PlayMusic("voc_game");
	        }
	        else
	        {
	            BOW_SoundProcess.PlayMusic("voc_game_challenge");
	        }
        }
        else if (GameMode == 2)
        {
            BOW_SoundProcess.PlayMusic("voc_game_spare");
        }
        else
        {
            BOW_SoundProcess.PlayMusic("voc_game_strike");
        }

		// The teaching script starts here, once the intro is over or skipped.
		if (BOW_GlobalProcess.g_IsTeachMode)
		{
			GetComponent<BOW_TeachMenuProcess>().StartTeach();
		}
    }
	
	private void CancelShow()
    {
		// Skipping works only from step 4 on, by which time StartShow has placed the pins; it then
		// starts the first ball the same way the end of the intro does.
		if (showStep < 4)
			return;
		
		mainCamera.camera.enabled = true;
		mainCamera.position = new Vector3(0, 0.3f, -16.2f);
		mainCamera.rotation = Quaternion.Euler(0, 180, 0);
		mainCamera.camera.fov = 55;
		npcProcess.SetNpcState(BOW_NpcState.Idle);
		viewProcess.SetVisible(false);
		
		StartFirstHit();
        PlayMusic();
    }
	
	private void InitHitVal()
    {
		// In teaching, the text is reset after one, two or three successes, or when a pair of
		// tries is over.
		if (BOW_GlobalProcess.g_IsTeachMode)
		{
			if (GetComponent<BOW_TeachMenuProcess>().GetSucceedNum() == 1)
			{
				GetComponent<BOW_TeachMenuProcess>().ResetTeachText();
			}
			else if (GetComponent<BOW_TeachMenuProcess>().GetSucceedNum() == 2)
			{
				GetComponent<BOW_TeachMenuProcess>().ResetTeachText();
			}
			else if (GetComponent<BOW_TeachMenuProcess>().GetSucceedNum() == 3)
			{
				GetComponent<BOW_TeachMenuProcess>().ResetTeachText();
			}
			else if (GetComponent<BOW_TeachMenuProcess>().IsOneOver())
			{
				GetComponent<BOW_TeachMenuProcess>().ResetTeachText();
			}
		}
		
		// Prepares one ball: held inputs and throw values are cleared, the aim is centered at 500,
		// and the pin counts and EndTime are zeroed. NeedHitNum is filled again by InitPing or by
		// StartFirstHit.
		IsLeftMoveDown = false;
        IsRightMoveDown = false;
        IsLeftTurnDown = false;
        IsRightTurnDown = false;
        FireAngle = 500;
        FireDirVal = 0;
        FireRotateVal = 0;
        FirePower = 0;

		FallNum = 0;
		NeedHitNum = 0;
		EndTime = 0;
		// Bonus rounds 11 and 12 appear as round 10 on the score display.
		int showRound = GameRound;
		if (showRound >= 10)
			showRound = 10;
		
		if (BOW_GlobalProcess.g_IsTeachMode == false)
		{
			StartCoroutine(menuRecentlyScore.GetComponent<BOW_ScoreMenuProcess>().ShowScore(GamePlayer, showRound));
		}
		
		// Queued messages are dropped, so nothing sent during the previous ball or animation is
		// read as input.
		BOW_GlobalProcess.ClearFifoMessage();
		// The device is told the active player's hand and IsRightHandMode follows it. The other
		// player is hidden and the aiming sign is placed at the thrower.
		if (GamePlayer == 0)
		{
			if (Game1PRightHand)
			{
                BOW_GameFifo.SendMsg("Dev\t0\tRightHand", "1P");
			}
			else
			{
                BOW_GameFifo.SendMsg("Dev\t0\tLeftHand", "1P");
			}
			IsRightHandMode = Game1PRightHand;
			
			player1PProcess.InitHit();
			player2PProcess.SetPlayerActive(false);
			signProcess.InitSign(player1PObject.transform.position);
		}
		else
		{
			if (Game2PRightHand)
			{
                BOW_GameFifo.SendMsg("Dev\t1\tRightHand", "1P");
			}
			else
			{
                BOW_GameFifo.SendMsg("Dev\t1\tLeftHand", "1P");
			}
			IsRightHandMode = Game2PRightHand;
			
			player2PProcess.InitHit();
			player1PProcess.SetPlayerActive(false);
			signProcess.InitSign(player2PObject.transform.position);
		}
		
		ballProcess.InitBall(GamePlayer);
		InitCamera();
    }
	
	private IEnumerator SetLightActive(bool adv, float second)
    {
		// Runs the light show for the given seconds: random ambient colors through
		// updateAmbientLight, side and lane lights, and particles on every child of winEffect.
		// Afterwards the ambient color saved in Awake is restored and all of it is turned off.
		isEnvironmentChange = true;
		environmentTime = Time.time + 0.5F;
		environmentColor = new Color(Random.value, Random.value, Random.value, 1.0F);
		
		// The upper lights are switched on only when adv is true; the lower ones always are.
		if (adv == true)
		{
			lightLeftUp.SetActiveRecursively(true);
        	lightRightUp.SetActiveRecursively(true);
		
			lightUp1.SetActiveRecursively(true);
        	lightUp2.SetActiveRecursively(true);
		}
		
        lightLeftDown.SetActiveRecursively(true);
        lightRightDown.SetActiveRecursively(true);
		
        lightDown1.SetActiveRecursively(true);
        lightDown2.SetActiveRecursively(true);
        lightDown3.SetActiveRecursively(true);
		
		foreach (Transform trans in winEffect.GetComponentsInChildren<Transform>())
		{
			trans.particleEmitter.emit = true;
		}
		
		yield return new WaitForSeconds(second);
		
		isEnvironmentChange = false;
		environmentTime = 0;
		environmentColor = Color.white;
		RenderSettings.ambientLight = environmentBase;
		
		lightLeftUp.SetActiveRecursively(false);
        lightRightUp.SetActiveRecursively(false);
        lightLeftDown.SetActiveRecursively(false);
        lightRightDown.SetActiveRecursively(false);
        lightUp1.SetActiveRecursively(false);
        lightUp2.SetActiveRecursively(false);
        lightDown1.SetActiveRecursively(false);
        lightDown2.SetActiveRecursively(false);
        lightDown3.SetActiveRecursively(false);
		
		foreach (Transform trans in winEffect.GetComponentsInChildren<Transform>())
		{
			trans.particleEmitter.emit = false;
		}
	}
	
	private void InitCamera()
	{
		// The view each ball starts from, before updateCamera takes over.
		mainCamera.position = new Vector3(0, 1.4F, 3.2F);
		mainCamera.rotation = Quaternion.Euler(0, 180, 0);
		mainCamera.camera.fov = 34;
	}
	
	private void CreatePing()
    {
		GameObject ping = null;
		GameObject point = null;
		
		// Pin 1 is red and pins 2..10 are white. Each pin is named with its two-digit number.
		for (int i = 1; i <= 10; i++)
		{
			if (i == 1)
			{
				ping = BOW_GlobalProcess.CreateSceneObject("BOW/Ping/BowlingPingRed", Vector3.up, Quaternion.identity);
			}
			else
			{
				ping = BOW_GlobalProcess.CreateSceneObject("BOW/Ping/BowlingPingWhite", Vector3.up, Quaternion.identity);
			}
			
			ping.name = PingBaseName + i.ToString("00");
			ping.SetActiveRecursively(false);
			PingList.Add(ping);
			
			point = GameObject.Find(PointBaseName + i.ToString("00"));
			// Each start point is the scene marker of the same number raised by 1.4, so the pins
			// begin above the lane and the setter animation lowers them to 0.201.
			PointList.Add(point.transform.position + new Vector3(0, 1.4F, 0));
		}
    }
	
	private void InitPing(int[] array)
    {
		// Only a ten-entry array is accepted.
		if (array.Length != 10)
		{
			return;
		}
		
		Vector3 pingPos = Vector3.zero;
		GameObject ping = null;
		
		// 将球道的数字UI提示隐藏
		MeshRenderer[] numberRenderers = numberBoard.GetComponentsInChildren<MeshRenderer>();
		// All lane number markers are hidden, then one is shown for each pin not in play, as
		// NotifyPingFall does when a pin falls.
		foreach(MeshRenderer numberRenderer in numberRenderers)
			numberRenderer.enabled = false;
		
		// 隐藏或激活自己需要打的保龄球瓶
		for (int i = 0; i < 10; i++)
		{
			ping = PingList[i] as GameObject;
			pingPos = (Vector3)PointList[i];

			// Standing pins are counted into NeedHitNum and put back upright at their start point,
			// then reset; absent pins are turned off.
			if (array[i] == 1)
			{
				NeedHitNum++;
				ping.SetActiveRecursively(true);
				ping.transform.position = pingPos;
				ping.transform.rotation = Quaternion.identity;
				ping.GetComponent<BOW_PingProcess>().InitBowlingPing();
			}
			else
			{
				ping.SetActiveRecursively(false);
				//显示开始隐藏的数字
				numberBoard.transform.Find("Rroject_Bowling_number" + (i + 1).ToString("00")).renderer.enabled = true;
			}
		}
    }
	
	private void StartFirstHit()
    {
		// Begins the first ball of frame GameRound for GamePlayer.
		npcProcess.SetNpcState(BOW_NpcState.Ready);
		GameStep = BOW_GameState.Fight;
		IsFirstHit = true;
		InitHitVal();

        if (IsSingleMode == false)
        {
            StartCoroutine(menuStartAnim.GetComponent<BOW_StartAnimMenuProcess>().ShowMessage(GamePlayer));
        }

		// The very first ball reuses the rack StartShow placed; in two-player mode only player 0's
		// round 1 does so. Any other first ball rebuilds the rack, using the mode 2 layout or all
		// ten pins, and replays the setter animation.
		bool needInitPing = true;
		
		if (IsSingleMode)
		{
			if (GameRound == 1)
				needInitPing = false;
		}
		else
		{
			if (GameRound == 1 && GamePlayer == 0)
				needInitPing = false;
		}
		
		Debug.Log("needInitPing = " + needInitPing);
		if (needInitPing)
		{
			if (GameMode == 2)
			{
                int[] roundPings = BOW_GlobalProcess.g_PingList[GameRound-1] as int[];
				
				for (int i = 0; i < 10; i++)
				{
					PingArray[i] = roundPings[i];
				}
			}
			else
			{
				for (int i = 0; i < 10; i++)
				{
					PingArray[i] = 1;
				}
			}
			
			// 初始化球瓶
    	    InitPing(PingArray);

        	StartCoroutine(StartFrameAnim());
		}
		else
		{
			// Without a rebuild, NeedHitNum is counted from PingArray, because InitHitVal zeroed
			// it.
			for (int i = 0; i < 10; i++)
			{
				if (PingArray[i] == 1)
				{
					NeedHitNum++;
				}
			}
		}
	}
	
	private void StartSecondHit()
    {
		// PingArray still holds the pins left after NotifyPingFall, so only they are set up again.
		// For example, if the first ball knocks down 7 of 10, NeedHitNum becomes 3, and clearing
		// those 3 is a spare.
		GameStep = BOW_GameState.Fight;
		IsFirstHit = false;
		InitHitVal();
		
		InitPing(PingArray);

		// 播放帧动画开始
        StartCoroutine(StartFrameAnim());
	}

    private bool IsTurkey()
    {
        // Applies only in mode 1 from round 3. It runs after CalculateResultMode1 has written this
        // round's mark, so three X marks in a row ending now count: strikes in rounds 4, 5 and 6
        // make round 6 a turkey.
        if (GameMode == 1 && GameRound >= 3 && GameRound <= 12)
        {
            string now = PlayerResultArray[GamePlayer].BallResult1[GameRound - 1];
            string last = PlayerResultArray[GamePlayer].BallResult1[GameRound - 2];
            string lastlast = PlayerResultArray[GamePlayer].BallResult1[GameRound - 3];
            if (now == "X" && last == "X" && lastlast == "X")
                return true;
            return false;
        }

        return false;
    }
	
	//
	// 结算流程开始
	//
    private void ProcessHitResult()
    {
		// In teaching, the first try of a pair only records the try. After four successes the
		// closing text shows; otherwise a try succeeds when every standing pin fell or at least
		// five did.
		if (BOW_GlobalProcess.g_IsTeachMode)
		{
			if (GetComponent<BOW_TeachMenuProcess>().IsOneOver() == false)
			{
				// 还未打够两次
				GetComponent<BOW_TeachMenuProcess>().OneOver();
				GetComponent<BOW_TeachMenuProcess>().AddSucceedNum();
			}
			else if (GetComponent<BOW_TeachMenuProcess>().GetSucceedNum() == 4)
			{
				// 四轮结束, 直接退出
				GetComponent<BOW_TeachMenuProcess>().ChangeTeachText3();
			}
			else if (FallNum == NeedHitNum || FallNum >= 5)
			{
				// 两轮结束, 并且打成功
				GetComponent<BOW_TeachMenuProcess>().AddSucceedNum();
				GetComponent<BOW_TeachMenuProcess>().ChangeTeachText2();
			}
			else
			{
				GetComponent<BOW_TeachMenuProcess>().ChangeTeachText(false);
				GetComponent<BOW_TeachMenuProcess>().Failed();
				BOW_SoundProcess.PlaySound("voc_guide_error");
			}
		}

        Debug.Log("FallNum = " + FallNum);
        // The ball is scored by the rules of GameMode before the reactions below, and IsTurkey
        // relies on that order.
        if (GameMode == 1)
        {
            CalculateResultMode1();
        }
        else if (GameMode == 2)
        {
            CalculateResultMode2();
        }
        else if (GameMode == 3)
        {
            CalculateResultMode3();
        }
		
        // Reactions: no pins is a miss, and every standing pin down is a strike or turkey on a
        // first ball or a spare on a second. Anything else shows the fallen count.
        if (FallNum == 0)
        {
			npcProcess.SetNpcState(BOW_NpcState.Miss);
			
            BOW_SoundProcess.PlaySound("Lose");

            if (GamePlayer == 0)
            {
                player1PProcess.SetAction("Unhappy");
				player1PObject.transform.rotation = Quaternion.identity;
            }
            else
            {
                player2PProcess.SetAction("Unhappy");
				player2PObject.transform.rotation = Quaternion.identity;
            }
        }
        else if (FallNum == NeedHitNum)
        {
			if (IsFirstHit)
			{
                if (IsTurkey())
                {
                    BOW_SoundProcess.PlaySound("voc_turkey");
                    BOW_SoundProcess.PlaySound("voc_text_turkey");
                    GameObject menuTurkeyAnim = GameObject.Find("Bowling_UI_turkey");
                    StartCoroutine(menuTurkeyAnim.GetComponent<BOW_ResultAnimMenuNew>().Show("Bowling_UI_turkey"));
                }
                else
                {
				    BOW_SoundProcess.PlaySound("voc_strike");
				    BOW_SoundProcess.PlaySound("voc_text_strike");
                    GameObject menuStrikeAnim = GameObject.Find("Bowling_UI_strike");
    				StartCoroutine(menuStrikeAnim.GetComponent<BOW_ResultAnimMenuNew>().Show("Bowling_UI_strike"));
                }

				npcProcess.SetNpcState(BOW_NpcState.Strike);
				StartCoroutine(SetLightActive(true, 5f));
			}
			else
			{
                BOW_SoundProcess.PlaySound("voc_text_spare");
				GameObject menuSpareAnim = GameObject.Find("Bowling_UI_strike2");
				StartCoroutine(menuSpareAnim.GetComponent<BOW_ResultAnimMenuNew>().Show("Bowling_UI_strike"));
				npcProcess.SetNpcState(BOW_NpcState.Spare);
			}
			
            BOW_SoundProcess.PlaySound("Win");

            if (GamePlayer == 0)
            {
                player1PProcess.SetAction("Happy");
				player1PObject.transform.rotation = Quaternion.identity;
            }
            else
            {
                player2PProcess.SetAction("Happy");
				player2PObject.transform.rotation = Quaternion.identity;
            }
        }
        else
        {
            StartCoroutine(menuResultAnim.GetComponent<BOW_ResultAnimMenuProcess>().ShowMessage(BOW_ResultType.PingZi, FallNum));
			npcProcess.SetNpcState(BOW_NpcState.Rand);
        }
		
		// ResultUI waits 1.5 s, or 3.2 s in teaching, before the scoreboard decision.
		GameStep = BOW_GameState.ResultUI;
		if (!BOW_GlobalProcess.g_IsTeachMode)
        {
			ResultTimeUI = Time.time + 1.5f;
        }
		else
        {
            // 添加提示\结果计时间
			ResultTimeUI = Time.time + 3.2f;
        }
    }
	
	private bool NeedShowResult()
    {
		// Mode 1 has its own rule; modes 2 and 3 always show the board, and any other mode skips
		// it.
		if (GameMode == 1)
		{
			return NeedShowResultMode1();
		}
		else if (GameMode == 2)
		{
			return NeedShowResultMode2();
		}
		else if (GameMode == 3)
		{
			return NeedShowResultMode3();
		}
		
		return false;
    }
	
	private bool NeedShowResultMode1()
    {
		// In frames 1..9 a first ball shows the board only on a strike, since the frame is then
		// over; a second ball always shows it. Round 10's first ball never shows it and its second
		// only when not a spare. Round 11's first ball shows it unless frame 10 was a strike, and
		// round 12 always shows it.
		if (IsFirstHit)
		{
			if (GameRound == 10)
			{
				return false;
			}
			else if (GameRound == 11)
			{
				if (PlayerResultArray[GamePlayer].BallResult1[9] == "X")
				{
					return false;
				}
				else
				{
					return true;
				}
			}
			else if (GameRound == 12)
			{
				return true;
			}
			else
			{
				if(FallNum == NeedHitNum)
					return true;
				else
					return false;
			}
		}
		else
		{
			if (GameRound == 10)
			{
				if (FallNum == NeedHitNum)
				{
					return false;
				}
				else
				{
					return true;
				}
			}
			else if (GameRound == 11)
			{
				return true;
			}
			else
			{
				return true;
			}
		}
    }

    private bool NeedShowResultMode2()
    {
        return true;
    }

    private bool NeedShowResultMode3()
    {
        return true;
    }

    private void CalculateResultMode1()
    {
		// Marks the ball: "-" for none, "X" for a strike on a first ball, "/" for a spare on a
		// second, otherwise the count. BallCount is how many balls still feed the frame's score: 3
		// for a strike (itself plus two), 2 otherwise, plus one on a spare.
		if (IsFirstHit)
		{
			if (FallNum == 0)
			{
				PlayerResultArray[GamePlayer].BallResult1[GameRound - 1] = "-";
			}
			else if(FallNum == NeedHitNum)
			{
				PlayerResultArray[GamePlayer].BallResult1[GameRound - 1] = "X";
				if (GameMode == 1 && ChallengeScore == 0)
				{
					AchievementManager.AddVarCount("strikeCount", 1);
				}
			}
			else
			{
				PlayerResultArray[GamePlayer].BallResult1[GameRound - 1] = FallNum.ToString();
			}
			
			if (PlayerResultArray[GamePlayer].BallResult1[GameRound - 1] == "X")
			{
				PlayerResultArray[GamePlayer].BallCount[GameRound - 1] = 3;
			}
			else
			{
				PlayerResultArray[GamePlayer].BallCount[GameRound - 1] = 2;
			}
		}
		else
		{
			if (FallNum == 0)
			{
				PlayerResultArray[GamePlayer].BallResult2[GameRound - 1] = "-";
			}
			else if(FallNum == NeedHitNum)
			{
				PlayerResultArray[GamePlayer].BallResult2[GameRound - 1] = "/";
				if (GameMode == 1 && ChallengeScore == 0)
				{
					AchievementManager.AddVarCount("spareCount", 1);
				}
			}
			else
			{
				PlayerResultArray[GamePlayer].BallResult2[GameRound - 1] = FallNum.ToString();
			}
			
			if (PlayerResultArray[GamePlayer].BallResult2[GameRound - 1] == "/")
			{
				PlayerResultArray[GamePlayer].BallCount[GameRound - 1]++;
			}
		}

		// Every frame up to the current one that still has a count takes this ball's pins and
		// counts down; a frame reaching zero is closed with its running total. Example: a strike
		// in frame 1 makes it 10 with count 2; then 7 in frame 2 makes frame 1 17; a spare 3
		// closes frame 1 at 20; then 5 in frame 3 closes frame 2 at 35.
		for (int i = 0; i < 10; i++)
		{
			// Slots 10 and 11, used by the bonus rounds, are outside this loop; their pins only
			// feed frame 10 and any earlier frame still counting.
			if (i <= GameRound - 1 && PlayerResultArray[GamePlayer].BallCount[i] > 0)
			{
				PlayerResultArray[GamePlayer].BallCount[i]--;
				PlayerResultArray[GamePlayer].BallScore[i] += FallNum;
				
				if (PlayerResultArray[GamePlayer].BallCount[i] == 0)
				{
					PlayerResultArray[GamePlayer].RoundScore[i] = PlayerResultArray[GamePlayer].GameScore + PlayerResultArray[GamePlayer].BallScore[i];
					PlayerResultArray[GamePlayer].GameScore = PlayerResultArray[GamePlayer].RoundScore[i];
				}
			}
		}
    }

    private void CalculateResultMode2()
    {
        // Only first balls score here: clearing every standing pin marks X and adds 10, otherwise
        // the count is recorded. In single play an achievement ticks at totals 10, 20 and 30.
        if (IsFirstHit)
        {
            if (FallNum == NeedHitNum)
            {
                PlayerResultArray[GamePlayer].BallResult1[GameRound - 1] = "X";
				PlayerResultArray[GamePlayer].GameScore += 10;
				
				if (IsSingleMode)
				{
					if (PlayerResultArray[0].GameScore == 10)
					{
						AchievementManager.AddVarCount("sparemode", 1);
					}
					else if (PlayerResultArray[0].GameScore == 20)
					{
						AchievementManager.AddVarCount("sparemode", 1);
					}
					else if (PlayerResultArray[0].GameScore == 30)
					{
						AchievementManager.AddVarCount("sparemode", 1);
					}
				}
            }
            else
            {
                PlayerResultArray[GamePlayer].BallResult1[GameRound - 1] = FallNum.ToString();
            }
        }
		else
		{
			Debug.LogError(IsFirstHit);
		}
    }

    private void CalculateResultMode3()
    {
        // Same rule as mode 2, but in single play the achievement ticks at totals 10 through 50.
        if (IsFirstHit)
        {
            if (FallNum == NeedHitNum)
            {
                PlayerResultArray[GamePlayer].BallResult1[GameRound - 1] = "X";
				PlayerResultArray[GamePlayer].GameScore += 10;
				
				if (IsSingleMode)
				{
					if (PlayerResultArray[0].GameScore == 10)
					{
						AchievementManager.AddVarCount("strikemode", 1);
					}
					else if (PlayerResultArray[0].GameScore == 20)
					{
						AchievementManager.AddVarCount("strikemode", 1);
					}
					else if (PlayerResultArray[0].GameScore == 30)
					{
						AchievementManager.AddVarCount("strikemode", 1);
					}
					else if (PlayerResultArray[0].GameScore == 40)
					{
						AchievementManager.AddVarCount("strikemode", 1);
					}
					else if (PlayerResultArray[0].GameScore == 50)
					{
						AchievementManager.AddVarCount("strikemode", 1);
					}
				}
            }
            else
            {
                PlayerResultArray[GamePlayer].BallResult1[GameRound - 1] = FallNum.ToString();
            }
        }
		else
		{
			Debug.LogError(IsFirstHit);
		}
    }
	
	private void ProcessHitEnd()
    {
		// In teaching, four successes end the game.
		bool teachOver = false;
		if (BOW_GlobalProcess.g_IsTeachMode && GetComponent<BOW_TeachMenuProcess>().GetSucceedNum() == 4)
		{
			teachOver = true;
			ProcessPlayerHitOver(true);
		}
		
		if (teachOver)
			return;
	
		// Each teaching try restarts as a first ball of round 2, so StartFirstHit rebuilds the
		// rack instead of reusing the intro's.
		if (BOW_GlobalProcess.g_IsTeachMode)
		{
			GameRound = 2;
			StartFirstHit();
		}
		else if (GameMode == 1)
		{
			ProcessEndMode1();
		}
		else if (GameMode == 2)
		{
			ProcessEndMode2();
		}
		else if (GameMode == 3)
		{
			ProcessEndMode3();
		}
    }
	
	private void ProcessEndMode1()
    {
        // Mode 1 frame flow. In frames 1..9 a strike or the second ball passes the turn on. In
        // frame 10 a strike or spare earns round 11, and a strike in round 10 followed by a strike
        // in round 11 earns round 12. For example, X in 10 then 6 in round 11 gives a second ball
        // in round 11, then the player is done.
        if (IsFirstHit)
		{
			if (GameRound == 10)
			{
				if (FallNum == NeedHitNum)
				{
					GameRound++;
					StartFirstHit();
				}
				else
				{
					StartSecondHit();
				}
			}
			else if (GameRound == 11)
			{
				if (PlayerResultArray[GamePlayer].BallResult1[9] == "X")
				{
					if (FallNum == NeedHitNum)
					{
						GameRound++;
						StartFirstHit();
					}
					else
					{
						StartSecondHit();
					}
				}
				else
				{
					ProcessPlayerHitOver(true);
				}
			}
			else if (GameRound == 12)
			{
				ProcessPlayerHitOver(true);
			}
			else
			{
				if (FallNum == NeedHitNum)
				{
					ProcessPlayerHitOver(false);
				}
				else
				{
					StartSecondHit();
				}
			}
		}
		else
		{
			if (GameRound == 10)
			{
				if (FallNum == NeedHitNum)
				{
					GameRound++;
					StartFirstHit();
				}
				else
				{
					ProcessPlayerHitOver(true);
				}
			}
			else if (GameRound == 11)
			{
				ProcessPlayerHitOver(true);
			}
			else
			{
				ProcessPlayerHitOver(false);
			}
		}
    }

    private void ProcessEndMode2()
    {
        // Modes 2 and 3 give one ball per round, and round 10 ends the player's game.
        if (GameRound == 10)
        {
            ProcessPlayerHitOver(true);
        }
        else
        {
            ProcessPlayerHitOver(false);
        }
    }

    private void ProcessEndMode3()
    {
        if (GameRound == 10)
        {
            ProcessPlayerHitOver(true);
        }
        else
        {
            ProcessPlayerHitOver(false);
        }
    }
	
	private void ProcessPlayerHitOver(bool lastRound)
    {
		// The player has finished their last round. In two-player mode, player 0 finishing hands
		// over to player 1, who plays round 10 from its start because GameRound is set back to 10.
		if (lastRound == true)
		{
			if (IsSingleMode == true)
			{
				ProcessGameOver();
			}
			else
			{
				if (GamePlayer == 0)
				{
					GamePlayer = 1;
					GameRound = 10;
					StartFirstHit();
				}
				else
				{
					ProcessGameOver();
				}
			}
		}
		else
		{
			// Two-player games alternate within each round, player 0 first, and the round number
			// rises after player 1 throws.
			if (IsSingleMode == true)
			{
				GameRound++;
				StartFirstHit();
			}
			else
			{
				if (GamePlayer == 0)
				{
					GamePlayer = 1;
					StartFirstHit();
				}
				else
				{
					GamePlayer = 0;
					GameRound++;
					StartFirstHit();
				}
			}
		}
    }
	
	private void ProcessGameOver()
    {
		// Single play goes straight to SetGameOver. Two-player games first show both players in
		// OverShow.
		if (IsSingleMode)
		{
			player1PObject.transform.position = new Vector3(0, 0, -0.8f);
			player1PObject.transform.rotation = Quaternion.identity;
			SetGameOver();
		}
		else
		{
			mainCamera.position = new Vector3(0, 1, 1);
			mainCamera.rotation = Quaternion.Euler(-2, 180, 0);
			mainCamera.camera.fov = 50;
			
			// Saved so that updateOverShow sways around this pose.
			startAngleX = mainCamera.localRotation.eulerAngles.x;
			startAngleY = mainCamera.localRotation.eulerAngles.y;

	        player1PProcess.SetPlayerActive(true);
	        player1PProcess.SetPlayerBallVisible(false);

	        player2PProcess.SetPlayerActive(true);
	        player2PProcess.SetPlayerBallVisible(false);

	        player2PObject.transform.position = new Vector3(-0.35f, 0, -0.8f);
	        player2PObject.transform.rotation = Quaternion.identity;
	        
	        player1PObject.transform.position = new Vector3(0.35f, 0, -0.8f);
	        player1PObject.transform.rotation = Quaternion.identity;
			
			BOW_SoundProcess.PlaySound("Win");
			
            npcProcess.SetNpcState(BOW_NpcState.Turkey);
			
			// The higher score gets Happy and the lower Unhappy; a tie makes both Happy.
			int sc1 = PlayerResultArray[0].GameScore;
			int sc2 = PlayerResultArray[1].GameScore;
			if (sc1 > sc2)
			{
				player1PProcess.SetAction("Happy");
				player2PProcess.SetAction("Unhappy");
			}
			else if (sc1 < sc2)
			{
				player1PProcess.SetAction("Unhappy");
				player2PProcess.SetAction("Happy");
			}
			else
			{
				player1PProcess.SetAction("Happy");
				player2PProcess.SetAction("Happy");
			}
			
			overShowTime = 0;
			GameStep = BOW_GameState.OverShow;
		}
    }
	
	private void SetGameOver()
    {
        // Ends play: marks the game over, switches both FIFO channels to scene value 1 and clears
        // messages. Then it shows the result menu, or in teaching goes straight to ShowEndMenu;
        // outside teaching, checkInput waits for Enter to open the end menus.
        BOW_SoundProcess.PlaySound("Win");

		npcProcess.SetNpcState(BOW_NpcState.Result);
		
        IsGamePause = false;
        IsGameOver = true;

		BOW_GlobalProcess.SetFifoScene(1, 1);
		BOW_GlobalProcess.SetFifoScene(2, 1);
		BOW_GlobalProcess.ClearFifoMessage();
		
		if (BOW_GlobalProcess.g_IsTeachMode)
		{
            StartCoroutine(ShowEndMenu(6));
		}
		else
		{
            menuResult.GetComponent<BOW_ResultMenuProcess>().ShowResult();
		}
        GameStep = BOW_GameState.Over;
		
		mainCamera.position = new Vector3(1.5f, 0.6f, 2.2f);
		mainCamera.rotation = Quaternion.Euler(0, 182, 0);
		mainCamera.camera.fov = 50;
		overCameraTime = 0;
    }
	
	private IEnumerator ShowEndMenu(float second)
    {
		// Shows the end screens in order, each held for the given seconds: challenge result,
		// teaching reward, new best and ranking, then the over menu or leaving after teaching.
		BOW_SoundProcess.PlaySound("MenuSelect");
		
		menuResult.GetComponent<BOW_ResultMenuProcess>().HideResult();
		BOW_GlobalProcess.ClearFifoMessage();

        if (GameMode == 1)
        {
			if (ChallengeScore != 0)
			{
				// Challenge slot: 100, 200 and 300 map to 0, 1 and 2; any other value keeps 0.
				int index = 0;
				
				if (ChallengeScore == 100)
					index = 0;
				else if (ChallengeScore == 200)
					index = 1;
				else if (ChallengeScore == 300)
					index = 2;
				
				// A challenge achievement is counted whenever the target is reached, even if
				// SaveChallenge below returns false.
				if (PlayerResultArray[0].GameScore >= ChallengeScore)
				{
					if (ChallengeScore == 100)
					{
						AchievementManager.AddVarCount("challenge mode 100", 1);
					}
					else if (ChallengeScore == 200)
					{
						AchievementManager.AddVarCount("challenge mode 200", 1);
					}
					else if (ChallengeScore == 300)
					{
						AchievementManager.AddVarCount("challenge mode 300", 1);
					}
				}
				
				// 挑战值获取成功
				if (PlayerResultArray[0].GameScore >= ChallengeScore && BOW_GlobalProcess.SaveChallenge(index))
				{
					// A reward is requested from the server only when shopping goes through the
					// server but balls are not sent by it. The failure screen below shows only
					// while that slot has never been won (g_ChallengeVal 0).
					if (BOW_GlobalProcess.g_ShoppingByServer && !BOW_GlobalProcess.g_SendBallByServer)
					{
						if (ChallengeScore == 100)
						{
							StartCoroutine(BOW_ServerProcess.BuyItemThred(1, BOW_GlobalProcess.g_SendBall_1));
						}
						else if (ChallengeScore == 200)
						{
							StartCoroutine(BOW_ServerProcess.BuyItemThred(1, BOW_GlobalProcess.g_SendBall_2));
						}
						else if (ChallengeScore == 300)
						{
							StartCoroutine(BOW_ServerProcess.BuyItemThred(1, BOW_GlobalProcess.g_SendBall_3));
						}
					}
					
					StartCoroutine(menuChallenge.GetComponent<BOW_ChallengeResMenuProcess>().ShowChallenge(index, true));
					yield return new WaitForSeconds(second);
				}
				else if (BOW_GlobalProcess.g_ChallengeVal[index] == 0 && PlayerResultArray[0].GameScore < ChallengeScore)
				{
					// 闯关失败
					StartCoroutine(menuChallenge.GetComponent<BOW_ChallengeResMenuProcess>().ShowChallenge(index, false));
					yield return new WaitForSeconds(second);
				}
			}
			// Finishing teaching for the first time records it, may request a reward, and shows
			// challenge screen slot 3.
			if (BOW_GlobalProcess.g_IsTeachMode == true && BOW_GlobalProcess.g_TeachOver == 0)
			{
				BOW_GlobalProcess.TeachOver();
				if (BOW_GlobalProcess.g_ShoppingByServer && !BOW_GlobalProcess.g_SendBallByServer)
				{
					StartCoroutine(BOW_ServerProcess.BuyItemThred(1, 1));
				}
				StartCoroutine(menuChallenge.GetComponent<BOW_ChallengeResMenuProcess>().ShowChallenge(3, true));
				yield return new WaitForSeconds(second);
			}
			
            // Normal games only: achievements, best score and ranking.
            if (ChallengeScore == 0 && BOW_GlobalProcess.g_IsTeachMode == false)
            {
                int resIndex1 = -1;
                int resIndex2 = -1;
				
				if (IsSingleMode)
				{
					Debug.Log(PlayerResultArray[0].GameScore);
					
					// The thresholds are independent, so a score of 250 counts both the 100 and
					// the 200 achievement.
					if (PlayerResultArray[0].GameScore >= 100)
					{
						AchievementManager.AddVarCount("nomal mode 100", 1);
					}
					if (PlayerResultArray[0].GameScore >= 200)
					{
						AchievementManager.AddVarCount("nomal mode 200", 1);
					}
					if (PlayerResultArray[0].GameScore >= 300)
					{
						AchievementManager.AddVarCount("nomal mode 300", 1);
					}
					
	                // SaveLevel reports whether the score is a new best and gives a rank index for
	                // ShowRank. resIndex2 stays -1 in single play, and in two-player mode the best
	                // animation shows the higher score.
	                if (BOW_GlobalProcess.SaveLevel(PlayerResultArray[0].GameScore, Game1P, out resIndex1))
	                {
	                    StartCoroutine(menuBestAnim.GetComponent<BOW_BestMenuProcess>().ShowBest(PlayerResultArray[0].GameScore));
	                }
				}
				else
				{
					bool res1 = BOW_GlobalProcess.SaveLevel(PlayerResultArray[0].GameScore, Game1P, out resIndex1);
					bool res2 = BOW_GlobalProcess.SaveLevel(PlayerResultArray[1].GameScore, Game2P, out resIndex2);
					
					if (res1 || res2)
					{
						int max = Mathf.Max(PlayerResultArray[0].GameScore, PlayerResultArray[1].GameScore);
	                    StartCoroutine(menuBestAnim.GetComponent<BOW_BestMenuProcess>().ShowBest(max));
					}
				}
				
                menuRank.GetComponent<BOW_RankMenuProcess>().ShowRank(resIndex1, resIndex2);
                yield return new WaitForSeconds(second);
                menuRank.SetActiveRecursively(false);
            }

			
			// 引导模式屏蔽
			if (BOW_GlobalProcess.g_IsTeachMode)
			{
                // In teaching the game leaves for the main menu one second after the last screen.
                yield return new WaitForSeconds(1);
				LeaveGame();
			}
			else
			{
				menuOver.SendMessage("setMenuActive", true);
			}
        }
        else
        {
            menuOver.SendMessage("setMenuActive", true);
        }
	
		if (BOW_GlobalProcess.g_IsTeachMode == false)
		{
			if (BOW_GlobalProcess.g_IsTeachMode == true)
			{
				GetComponent<BOW_TeachMenuProcess>().EndStory();
			}
			MAchivementUIManager.GetSingleAchievement();
		}
    }
	
	static public void NotifyOneHitOver()
    {
        // Starts the HitOverTime wait polled by updateFight, then restores the thrower's full
        // alpha and idle pose. Being static, it uses the player handles that Awake stored.
        EndTime = Time.time + HitOverTime;
		Debug.Log("------NotifyOneHitOver------");
		
		if (GamePlayer == 0)
		{
			player1PProcess.SetAlpha(1);
			player1PProcess.PlayAction("Idle");
		}
		else
		{
			player2PProcess.SetAlpha(1);
			player2PProcess.PlayAction("Idle");
		}
    }
	
	static public void NotifyPingFall(int index)
    {
		// index is the pin number 1..10. The first report for a standing pin clears its flag and
		// shows its lane number; a report for a pin not marked standing is logged instead.
		if (PingArray[index - 1] == 1)
		{
			PingArray[index - 1] = 0;
			//如果倒了一个则显示数字
			numberBoard.transform.Find("Rroject_Bowling_number" + index.ToString("00")).renderer.enabled = true;
		}
		else
		{
			Debug.LogError(index);
		}

        // FallNum counts every call, including reports logged above.
        FallNum++;
        
    }
	
	static public void StartGame()
    {
        // Clears the loader and starts the intro by moving to Show.
        BOW_LoadingProcess.LoadingClear();
		GameStep = BOW_GameState.Show;
		
		if (BOW_GlobalProcess.g_IsTeachMode == false)
		{
			// Outside teaching, Ball becomes the zero-based choice, so Game1PBall 1 gives 0. A
			// non-zero Ball counts an achievement named after it.
			Ball = Game1PBall - 1;
		}
		
		if (Ball != 0)
		{
			AchievementManager.AddVarCount("ball " + Ball.ToString(), 1);
		}
    }
	
	static public void RestartGame()
    {
        // 如果进入玩家池的第一声SOUND没有播放完，则退出该SOUND进入DIY将不播放
        BOW_SoundProcess.StopSound("voc_guide_content");
		
		// Per-game achievement counters are zeroed before reloading the level; sparemode is zeroed
		// only once AchievementManager has finished initializing.
		if (AchievementManager.mINitOK)
		{
			AchievementManager.SetVarCount("sparemode", 0);
		}
		
		AchievementManager.SetVarCount("strikemode", 0);
		AchievementManager.SetVarCount("strikeCount", 0);
		AchievementManager.SetVarCount("spareCount", 0);
    	
		BOW_GlobalProcess.LoadGameLevel();
    }
	
	static public void LeaveGame()
    {
		// Same counter reset as RestartGame, then a return to the main menu.
		if (AchievementManager.mINitOK)
		{
			AchievementManager.SetVarCount("sparemode", 0);
		}
		
		AchievementManager.SetVarCount("strikemode", 0);
		AchievementManager.SetVarCount("strikeCount", 0);
		AchievementManager.SetVarCount("spareCount", 0);
    	
		BOW_GlobalProcess.ReturnMainMenu();
    }
	
	static public void PauseGame()
    {
        // Toggling is ignored after game over.
        if (IsGameOver)
        {
            return;
        }

        // Time.timeScale 0 freezes deltaTime-driven movement and WaitForSeconds waits until
        // resume.
        IsGamePause = !IsGamePause;
        if (IsGamePause)
        {
            Time.timeScale = 0;
        }
        else
        {
            Time.timeScale = 1;
        }

        BOW_GlobalProcess.ClearFifoMessage();
        BOW_SoundProcess.PlaySound("MenuSelect");
		
        // While paused both FIFO channels use scene value 1 for menu input. On resume they go back
        // to 0 and the device is told the active player's hand again.
        if (IsGamePause)
        {
			BOW_GlobalProcess.SetFifoScene(1, 1);
			BOW_GlobalProcess.SetFifoScene(2, 1);
            menuPause.SendMessage("setMenuActive", true);
        }
        else
        {
			BOW_GlobalProcess.SetFifoScene(1, 0);
			BOW_GlobalProcess.SetFifoScene(2, 0);
			
            menuPause.SendMessage("setMenuActive", false);

            if (GamePlayer == 0)
            {
                if (Game1PRightHand)
                {
                    BOW_GameFifo.SendMsg("Dev\t0\tRightHand", "1P");
                }
                else
                {
                    BOW_GameFifo.SendMsg("Dev\t0\tLeftHand", "1P");
                }
            }
            else
            {
                if (Game2PRightHand)
                {
                    BOW_GameFifo.SendMsg("Dev\t1\tRightHand", "1P");
                }
                else
                {
                    BOW_GameFifo.SendMsg("Dev\t1\tLeftHand", "1P");
                }
            }
        }
    }
    
	private void OnGUI()
	{
		// Rects are in percent of the screen: both hints sit at the lower right, 60% across and
		// 85% down, 40% wide and 15% high. On a 1280x720 screen that is x 768, y 612, 512 by 108.
		float scaleX = Screen.width / 100.0f;
        float scaleY = Screen.height / 100.0f;
		
		// Both hints share one rect, so when both are set the second picture is drawn over the
		// first.
		if(showMakeSure)
		{
			GUI.DrawTexture(new Rect(scaleX * 60, scaleY * 85, scaleX * 40, scaleY * 15),  BOW_GUIProcess.GetLanguagePicture("jiaoxue2"));
		}    		
		
		if (showIntroduce)
		{			
			GUI.DrawTexture(new Rect(scaleX * 60, scaleY * 85, scaleX * 40, scaleY * 15),  BOW_GUIProcess.GetLanguagePicture("jiaoxue3"));			
		}	
	}
}
