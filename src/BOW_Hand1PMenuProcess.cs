/*
 * Runs the one-player handedness screen, where a left or right hand option is highlighted and
 * confirmed. Awake builds the two-entry option list and highlights the right-hand entry. Start
 * plays the intro clip, and Update stays locked until that clip stops. After that, each frame
 * animates the highlighted hand and passes touch and FIFO input to onMenuMove, moveToMenu,
 * onMenuSelect or onMenuEsc. Those handlers record the choice in BOW_GameProcess and set
 * nextSceneName, which the next Update turns into a scene change; in teach mode onMenuSelect loads
 * the game level at once instead.
 */
using UnityEngine;
using System.Collections;

public class BOW_Hand1PMenuProcess : MonoBehaviour
{
	public Transform uiCamera;
	public Transform menuRoot;

	private string nextSceneName = string.Empty;

	private int menuIndex = 0;
	private ArrayList menuList = new ArrayList(); //按鈕列表
	private float lastMoveTime = 0.0f;
	private float moveDelayTime;
	private GameObject curHilightMenu;

	private int handFrame = 1;
	private int rightIndex = 1;

	private Transform curAnimMenu;
	private float curAnimTime = 0;
	private string curAnimName = string.Empty;
	private float menuAnimSpeed = 1.0f;

	private GameObject backButtonMenu;
	private GameObject okButtonMenu;

	private Transform activeHand;

	private float changeTime;


	//--------------------------------------------
	void Awake()
	{
		BOW_GlobalProcess.InitGlobal();
		initMenu();
	}


	//--------------------------------------------
	void Start()
	{
		BOW_SoundProcess.PlayMusic("MainMenu");

		BOW_GlobalProcess.SetFifoScene(1, 1);
		BOW_GlobalProcess.SetFifoScene(2, 1);
		BOW_GlobalProcess.ClearFifoMessage();
		BOW_LoadingProcess.LoadingClear();

		playMenuAnim(menuRoot, "Bowling_UI_strong hand", menuAnimSpeed, false, WrapMode.Once);
	}
	
	//--------------------------------------------
	void Update()
	{
		// While an intro clip is set, input and pending scene changes are skipped, and
		// updateUIAnim only watches for the clip to end.
		if(curAnimName != string.Empty)
		{
			updateUIAnim();
			return;
		}
		
		// Once a handler has set nextSceneName, input is no longer read. The main menu goes
		// through ReturnMainMenu and any other scene through ChangeLevel.
		if(nextSceneName != string.Empty)
		{
			if(nextSceneName == "BOW_MainMenu")
			{
				BOW_GlobalProcess.ReturnMainMenu();
			}
			else
			{
				BOW_GlobalProcess.ChangeLevel(nextSceneName);
			}
			return;
		}
		
		// Ping-pongs the hand frame between 1 and 5 at ten steps a second. At Time.time 0.3 the
		// value is 3, so the frame is 4. At 0.7, PingPong(7,5) gives 3, so the frame is again 4.
		// The clamp catches the peak of exactly 5, which would give 6.
		handFrame = (int)Mathf.PingPong(Time.time * 10, 5) + 1;
		handFrame = Mathf.Clamp(handFrame, 1, 5);

		if(activeHand)
		{
			activeHand.renderer.material.mainTexture = BOW_GUIProcess.GetPicture("hand" + handFrame);
		}

		if(BOW_GlobalProcess.g_UseTouchMenu)
		{
			checkTouchInput();
		}
		
		checkFifoMenu();
	}
	
	//------------------------
	void initMenu()
	{
		menuList.Clear();
		// Entry order matters: index 0 is left and index 1 is right, and onMenuSelect maps these
		// indexes onto Game1PRightHand.
		menuList.Add(menuRoot.Find("Left handedness/Left handedness").gameObject);//左手
		menuList.Add(menuRoot.Find("Right handedness_n/Right handedness_n").gameObject);//右手
		
		backButtonMenu = menuRoot.Find("return").gameObject;
		okButtonMenu = menuRoot.Find("confirm").gameObject;

		menuIndex = 1;
		curHilightMenu = menuList[menuIndex] as GameObject;
		notifyMenuState(curHilightMenu, BOW_MenuState.Active, 0);
	}
	
	//================================================
	void onMenuMove(int row)
	{
		// Moves are ignored until Time.time reaches lastMoveTime. The move sound plays before the
		// empty-list check.
		if(Time.time < lastMoveTime)
		{
			return;
		}
		lastMoveTime = Time.time + moveDelayTime;
		BOW_SoundProcess.PlaySound("MenuMove");
		
		if(menuList.Count == 0)
		{
			return;
		}
		
		// Wraps the index around the list. With two entries, row 1 at index 1 gives newIndex 2, so
		// menuIndex becomes 1 + (1 - 2) = 0. Row -1 at index 0 keeps C#'s negative remainder -1,
		// so menuIndex becomes 0 + (-1 + 2) = 1.
		int dir = row % menuList.Count;
		int newIndex = menuIndex + dir;
		if(newIndex < 0) menuIndex += (dir + menuList.Count);
		else if(newIndex > menuList.Count - 1) menuIndex += (dir - menuList.Count);
		else menuIndex = newIndex;
		
		GameObject menu = menuList[menuIndex] as GameObject;
		notifyMenuState(curHilightMenu, BOW_MenuState.DisActive, 0);
		notifyMenuState(menu, BOW_MenuState.Active, 0);
		curHilightMenu = menu;
	}
	
	//-------
	void notifyMenuState(GameObject hitMenu, BOW_MenuState state, int index)
	{
		if(state == BOW_MenuState.Active)
		{
			activeHand = hitMenu.transform.parent.Find("hand");
			hitMenu.transform.parent.Find("300").renderer.enabled = true;
		}
		else if(state == BOW_MenuState.DisActive)
		{
			hitMenu.transform.parent.Find("300").renderer.enabled = false;
		}
	}
	//-------
	void moveToMenu(GameObject menu)
	{
		if(curHilightMenu == menu)
		{
			return;
		}
		
		// Turns the tapped object into a relative step, e.g. index 1 to tapped index 0 gives row
		// -1. An object not in menuList matches nothing, and nothing happens.
		for(int i=0; i<menuList.Count; i++)
		{
			if(menuIndex == i)
			{
				continue;
			}
			
			GameObject go = menuList[i] as GameObject;
			if(go == menu)
			{
				onMenuMove(i - menuIndex);
				return;
			}
		}
	}
	
	//================================================
	void checkTouchInput()
	{
		if(!uiCamera)
		{
			return;
		}
		
		if(BOW_GlobalProcess.IsFingerDown())
		{
			Ray ray = uiCamera.camera.ScreenPointToRay(BOW_GlobalProcess.GetFingerPosition());
			RaycastHit hitInfo;
			
			if(Physics.Raycast(ray, out hitInfo, float.PositiveInfinity))
			{
				GameObject hitMenu = hitInfo.transform.gameObject;
				// The back and confirm buttons act directly; tapping another option highlights it,
				// and tapping the highlighted one selects it.
				if(hitMenu == backButtonMenu)
				{
					onMenuEsc();
				}
				else if(hitMenu == okButtonMenu)
				{
					onMenuSelect();
				}
				else if(curHilightMenu != hitMenu)
				{
					moveToMenu(hitMenu);
				}
				else
				{
					onMenuSelect();
				}
			}
		}
	}
	
	//--------
	void playMenuAnim(Transform menu, string animName, float speed, bool mid, WrapMode mode)
	{
		if(speed == 0)
		{
			return;
		}
		
		AnimationState state = menu.animation[animName];
		if(state)
		{
			state.speed = speed;
			state.wrapMode = mode;
			if(speed < 0)
			{
				state.time = state.length;
			}
			else
			{
				state.time = 0;
			}
			
			float spd = Mathf.Abs(state.speed);
			curAnimMenu = menu;
			curAnimName = animName;
			curAnimTime = state.length / spd;
			if(mid)
			{
				state.time = state.length / 2;
				curAnimTime /= 2;
			}
			menu.animation.Play(animName);
		}
		else
		{
			Debug.Log("Can not found anim: " + animName);
		}
	}
	//------
	void updateUIAnim()
	{
		if(!curAnimMenu.animation.IsPlaying(curAnimName))
		{
			curAnimName = string.Empty;
			curAnimTime = 0;
			curAnimMenu = null;
			BOW_GlobalProcess.ClearFifoMessage();
		}
	}
	
	//======
	void checkFifoMenu()
	{
		string msg = BOW_GlobalProcess.GetFifoMsg(true);
		if(msg.IndexOf("Left:Down") >= 0)
		{
			onMenuMove(-1);
		}
		else if(msg.IndexOf("Right:Down") >= 0)
		{
			onMenuMove(1);
		}
		else if(msg.IndexOf("Up:Down") >= 0)
		{
			onMenuMove(-1);
		}
		else if(msg.IndexOf("Down:Down") >= 0)
		{
			onMenuMove(1);
		}
		else if(msg.IndexOf("Back:Down") >= 0)
		{
			onMenuEsc();
		}
		else if(msg.IndexOf("Enter:Down") >= 0)
		{
			onMenuSelect();
		}
	}
	
	//======
	void onMenuEsc()
	{
		BOW_SoundProcess.PlaySound("MenuSelect");

		if(BOW_GlobalProcess.g_IsTeachMode)
		{
			nextSceneName = "BOW_MainMenu";
		}
		else
		{
			nextSceneName = "BOW_Character1PMenu";
		}
	}
	
	void onMenuSelect()
	{
		BOW_SoundProcess.PlaySound("MenuSelect");
		
		if(menuIndex == 0)
		{
			BOW_GameProcess.Game1PRightHand = false;
		}
		else if(menuIndex == 1)
		{
			BOW_GameProcess.Game1PRightHand = true;
		}

		// Teach mode skips the store: it forces player 0 in single mode and loads the game level
		// directly, without setting nextSceneName.
		if(BOW_GlobalProcess.g_IsTeachMode)
		{
			BOW_GameProcess.Game1P = 0;
			BOW_GameProcess.IsSingleMode = true;
			BOW_GlobalProcess.LoadGameLevel();
		}
		else
		{
			BOW_GlobalProcess.g_StoreType = 1;
			nextSceneName = "BOW_StoreMenu";
		}
	}
}
