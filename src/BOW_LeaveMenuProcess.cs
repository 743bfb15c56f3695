/*
 * Runs the quit confirmation screen: two options, index 0 returning to the main menu and index 1
 * exiting, with index 1 highlighted first. After Start plays the intro clip, Update ignores input
 * until the clip stops. Touch and FIFO input then move the highlight through onMenuMove or confirm
 * through onMenuSelect. Highlight changes are forwarded to each option's BOW_MenuObject rather
 * than toggled here. Confirming index 0 or pressing back queues the main menu for the next Update,
 * while confirming index 1 calls ExitGame at once.
 */
using UnityEngine;
using System.Collections;
using System;

public class BOW_LeaveMenuProcess : MonoBehaviour
{
	public Transform uiCamera;
	public Transform menuRoot;
	
	private string nextSceneName = string.Empty;
	
	private int menuIndex;
	private ArrayList menuList = new ArrayList(); //按鈕列表
	private float lastMoveTime = 0.0f;
	private float moveDelayTime; //移動間隔時間
	private GameObject curHilightMenu;

	private Transform curAnimMenu;
	private float curAnimTime = 0;
	private string curAnimName = string.Empty;
	private float menuAnimSpeed = 1.0f;

	GameObject leaveTitle ;

	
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
		// The title is looked up by name in the whole scene, not under menuRoot.
		leaveTitle=GameObject.Find("Are you sure to leave the game");

		// For languages 1 and 2 the title scale is rebuilt from this object's own localScale times
		// fixed factors. The negative x factor gives the title an x scale of opposite sign, and
		// other language values keep the scene's scale.
		if(BOW_GlobalProcess.g_Language==1){
			leaveTitle.transform.localScale = new Vector3(transform.localScale.x * -2.1f, transform.localScale.y * 1f, transform.localScale.z * 0.4f);
		}
		else if(BOW_GlobalProcess.g_Language==2){
			leaveTitle.transform.localScale = new Vector3(transform.localScale.x * -2.9f, transform.localScale.y * 1f, transform.localScale.z * 0.9f);
		}

		playMenuAnim(menuRoot, "Bowling_UI_Are you sure to quit the game", menuAnimSpeed, false, WrapMode.Once);
	}
	
	//--------------------------------------------
	void Update()
	{
		if(curAnimName != string.Empty)
		{
			updateUIAnim();
			return;
		}
		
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
		menuList.Add(menuRoot.Find("all_a/cancel").gameObject);//取消
		menuList.Add(menuRoot.Find("all_a/ok").gameObject);//確認
		
		// Starting on index 1 means an immediate Enter exits the game.
		menuIndex = 1;
		curHilightMenu = menuList[menuIndex] as GameObject;
		notifyMenuState(curHilightMenu, BOW_MenuState.Active, 0);
	}
	
	//================================================
	void onMenuMove(int row)
	{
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
		
		// With two entries every odd step toggles the highlight and every even step keeps it. For
		// example, row 1 at index 1 gives newIndex 2, so menuIndex becomes 1 + (1 - 2) = 0.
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
		// BOW_MenuObject handles how the highlight looks; the index argument is passed along
		// unchanged.
		hitMenu.GetComponent<BOW_MenuObject>().setMenuState(state, index);
	}
	//-------
	void moveToMenu(GameObject menu)
	{
		if(curHilightMenu == menu)
		{
			return;
		}
		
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
				// There are no separate back or confirm buttons here: tapping the other option
				// highlights it, and tapping the highlighted one confirms it.
				if(curHilightMenu != hitMenu)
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
		
		// A missing clip is only logged, which leaves curAnimName empty, so Update does not wait
		// on it.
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
		// When the clip ends, the lock is reset and ClearFifoMessage is called before input is
		// read again.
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
		// Checks run in order and only the first match acts, so back is honoured only when no
		// movement message matched.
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
		nextSceneName = "BOW_MainMenu";
	}
	
	void onMenuSelect()
	{
		BOW_SoundProcess.PlaySound("MenuSelect");
		// Index 0 returns to the main menu and index 1 exits; any other value does nothing after
		// the sound.
		if(menuIndex == 0)
		{
			nextSceneName = "BOW_MainMenu";
		}
		else if(menuIndex == 1)
		{
			BOW_GlobalProcess.ExitGame();
		}
	}
}
