/*
 * Drives the main menu: it keeps one of five menu objects highlighted and moves or selects it from
 * touch raycasts and from text messages read off the global FIFO queue. Update is the single loop.
 * It waits for a playing UI animation to end, then performs any scene change chosen earlier, and
 * only then reads input. Selection never loads a scene itself; it sets nextSceneName, which the
 * next Update turns into a level change. The FIFO handler sends keys to the message dialog or the
 * achievement list whenever either one is open.
 */
using UnityEngine;
using System;
using System.Collections;

public class BOW_MainMenuProcess : MonoBehaviour {
	/// <summary>
	/// Empty means stay on this screen. Any other value is the scene Update loads, and while it is
	/// set all input is ignored.
	/// </summary>
	string nextSceneName = string.Empty;
	public Transform uiCamera;
	public Transform menuRoot;
	ArrayList menuList = new ArrayList();
	/// <summary>
	/// Index into menuList of the highlighted entry; onMenuSelect uses it to pick the action.
	/// </summary>
	int menuIndex;
	string curAnimName = string.Empty;
	float lastMoveTime;
	float moveDelayTime;
	GameObject curHilightMenu;
	Transform curAnimMenu;
	float curAnimTime;
	float menuAnimSpeed = 1.3f;
	//----------------------------------------------------

	void Awake() {
        BOW_GlobalProcess.InitGlobal();
		// mFirstInGame limits the message dialog to one showing per run, not one on each return to
		// this menu.
		if (!BOW_GlobalProcess.mFirstInGame)
		{
			DYMsgManager.Show();
			BOW_GlobalProcess.mFirstInGame = true;
		}
		initMenu();
		BOW_GlobalProcess.InitResolution();
	}

	void Start() {
        BOW_SoundProcess.PlayMusic("MainMenu");

        BOW_GlobalProcess.SetFifoScene(1, 1);//Controller
        BOW_GlobalProcess.SetFifoScene(2, 1);//Mouse
        BOW_GlobalProcess.ClearFifoMessage();
        BOW_LoadingProcess.LoadingClear();
        BOW_GameProcess.IsSingleMode = true;
        BOW_GameProcess.GameMode = 1;
        BOW_GameProcess.ChallengeScore = 0;
        BOW_GlobalProcess.g_IsTeachMode = false;

        BOW_SoundProcess.StopSound("voc_guide_content");

        // Starts the intro animation, which blocks menu input in Update until it finishes.
        playMenuAnim(menuRoot, "Bowling_UI_Menu", menuAnimSpeed, false, WrapMode.Once);		
        BOW_GameFifo.GetDeviceState();

	}
	void Update() {
		if (curAnimName != string.Empty) {
			updateUIAnim();
			return;
		}
		if (nextSceneName != string.Empty) {
            if (nextSceneName == "BOW_MainMenu")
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

	//------------------------------------
	void initMenu() {
		// Order matters: index 0 plays, 1 starts the tutorial, 2 opens options, 3 the store and 4
		// the leave screen, as mapped in onMenuSelect.
		menuList.Clear();
		menuList.Add(menuRoot.Find("menu_play").gameObject);
        menuList.Add(menuRoot.Find("menu_guide").gameObject);
		menuList.Add(menuRoot.Find("menu_setting").gameObject);
        menuList.Add(menuRoot.Find("Button_mall").gameObject);
		menuList.Add(menuRoot.Find("menu_exit").gameObject);
		menuIndex = 0;
		curHilightMenu = menuList[menuIndex] as GameObject;
		notifyMenuState(curHilightMenu, BOW_MenuState.Active, 0);
	}
    private void OnGUI()
    {
    }

    void onMenuMove(int row)
    {
        if(Time.time < lastMoveTime)
            return;

        lastMoveTime = Time.time + moveDelayTime;    

		BOW_SoundProcess.PlaySound("MenuMove");

		if (menuList.Count == 0)
			return;

		// Wraps around the list. C# keeps the sign of %, so with 5 entries at index 0, row -1
		// gives move -1 and index -1, and menuIndex becomes 0 - 1 + 5 = 4. At index 4, row 1 gives
		// index 5, and menuIndex becomes 4 + 1 - 5 = 0.
		int move = row % menuList.Count;
        int index = menuIndex + move;
        if(index < 0)
        {
            menuIndex += move + menuList.Count;
        }
        else if(index > menuList.Count - 1)
        {
            menuIndex += move - menuList.Count;
        }
        else
        {
            menuIndex = index;
        }

		GameObject newMenu = menuList[menuIndex] as GameObject;
		notifyMenuState(curHilightMenu, BOW_MenuState.DisActive, 0);
		notifyMenuState(newMenu, BOW_MenuState.Active, 0);
		curHilightMenu = newMenu;

		
	}
	void notifyMenuState(GameObject hitMenu, BOW_MenuState state, int index)
    {
		hitMenu.GetComponent<BOW_MenuObject>().setMenuState(state, index);
	}
	void moveToMenu(GameObject menu)
    {
		if (curHilightMenu == menu)
			return;

		for (int i = 0; i < menuList.Count; i++)
        {
            if (menuIndex == i)
                continue;

			GameObject listMenu = menuList[i] as GameObject;

			if (listMenu == menu)
            {
				// The offset i - menuIndex always lands inside the list, so onMenuMove puts the
				// highlight exactly on i, with its sound and throttle. Objects that are not in the
				// list are ignored.
				onMenuMove(i - menuIndex);
				return;
			}
		}
	}
	void checkTouchInput() {
		if (!uiCamera)
			return;

		if (BOW_GlobalProcess.IsFingerDown()) {
			Ray ray = uiCamera.camera.ScreenPointToRay(BOW_GlobalProcess.GetFingerPosition());
			RaycastHit hitInfo;
			if (Physics.Raycast(ray, out hitInfo)) {
				GameObject hitMenu = hitInfo.transform.gameObject;
				// A first touch only moves the highlight onto the item; touching the already
				// highlighted item selects it.
				if (curHilightMenu != hitMenu) {
					moveToMenu(hitMenu);
				}
                else
                {
                    onMenuSelect();
                }
			}
		}		
	}


    void playMenuAnim(Transform menu, string animName, float speed, bool mid, WrapMode mode)
    {
        if (speed == 0)
            return;
        AnimationState animState = menu.animation[animName];
        if (animState)
        {
            animState.speed = speed;
            animState.wrapMode = mode;
            if (speed < 0)
                animState.time = animState.length;
            else
                animState.time = 0;

            float absSpeed = Mathf.Abs(animState.speed);
            curAnimMenu = menu;
            curAnimName = animName;
            // Real duration is clip length over absolute speed: a 2 s clip at speed 1.3 takes
            // about 1.54 s, or 0.77 s when mid starts it halfway.
            curAnimTime = animState.length / absSpeed;
            if (mid)
            {
                animState.time = animState.length / 2;
                curAnimTime /= 2;
            }
            menu.animation.Play(animName);
        }
        else
            Debug.Log("Can not found anim: " + animName);
    }

    void updateUIAnim()
    {
        if (curAnimMenu.animation.IsPlaying(curAnimName) == false)
        {
            curAnimName = string.Empty;
            curAnimTime = 0;
            curAnimMenu = null;
            // Discards key presses made during the animation so they do not fire once input
            // resumes.
            BOW_GlobalProcess.ClearFifoMessage();
        }
    }

    void checkFifoMenu()
    {
        // A message may hold several key events, and each check is a substring search such as
        // "Left:Down".
        string msg = BOW_GlobalProcess.GetFifoMsg(true);
        if(!string.IsNullOrEmpty(msg)) 
        {
            if (DYMsgManager.IsEnable)
            {
                DYMsgManager.Me.DYMsgUpdate(msg);
                return;
            }

            if (MAchivementUIManager.Instance().mUI == null)
            {
                // X is tested outside the chain below, so the same message can open the
                // achievement list and still move or select on the menu.
                if (msg.IndexOf("X:Down") >= 0)
                {
                    MAchivementUIManager.Instance().OpenListUI();
                }


                // Left and Up both step back, and Right and Down both step forward. Only the first
                // matching key in this chain acts.
                if (msg.IndexOf("Left:Down") >= 0)
                {
                    onMenuMove(-1);
                }
                else if (msg.IndexOf("Right:Down") >= 0)
                {
                    onMenuMove(1);
                }
                else if (msg.IndexOf("Up:Down") >= 0)
                {
                    onMenuMove(-1);
                }
                else if (msg.IndexOf("Down:Down") >= 0)
                {
                    onMenuMove(1);
                }
                else if (msg.IndexOf("Back:Down") >= 0)
                {
                    onMenuEsc();
                }
                else if (msg.IndexOf("Enter:Down") >= 0)
                {
                    onMenuSelect();
                }
            }
            else if(MAchivementUIManager.Instance().mUI != null && DYMsgManager.IsEnable==false)
            {
                if (msg.IndexOf("Up:Down") >= 0)
                {
                    MAchivementUIManager.Instance().ToPageGO(1);
                }
                else if (msg.IndexOf("Down:Down") >= 0)
                {
                    MAchivementUIManager.Instance().ToPageGO(-1);
                }
                else if (msg.IndexOf("Back:Down") >= 0)
                {
                    MAchivementUIManager.Instance().CloseListUI();
                }
                else if (msg.IndexOf("X:Down") >= 0)
                {
                    DYMsgManager.Show();
                }
            }
        }
    }

	void onMenuEsc() {

	}

	void onMenuSelect() {

		BOW_SoundProcess.PlaySound("MenuSelect");
		if (menuIndex == 0) {			
			// Until the tutorial is marked done, Play leads into tutorial mode, and only when
			// g_OpenTeach is set; otherwise the press does nothing beyond the sound.
			if(BOW_GlobalProcess.g_TeachOver==0)
            {
				if(BOW_GlobalProcess.g_OpenTeach)
                {
					BOW_GlobalProcess.g_IsTeachMode = true;
					AchievementManager.AddVarCount("finish teaching mode",1);
					MAchivementUIManager.GetSingleAchievement();
					nextSceneName = "BOW_Hand1PMenu";
				}
			}
			else nextSceneName = "BOW_ModeMenu";
		}
        else if (menuIndex == 1)
        {
            if (BOW_GlobalProcess.g_OpenTeach)
            {
                BOW_GlobalProcess.g_IsTeachMode = true;
				AchievementManager.AddVarCount("finish teaching mode",1);
                nextSceneName = "BOW_Hand1PMenu";
            }
        }
		
		else if (menuIndex == 2) {			
			nextSceneName = "BOW_OptionMenu";
		}		
		else if (menuIndex == 3) {
            if (BOW_GlobalProcess.g_ShoppingByServer)
            {
                BOW_GlobalProcess.g_StoreType = 0; //一般商城
                nextSceneName = "BOW_StoreMenu";
            }
            else
            {
                BOW_GlobalProcess.g_StoreType = 0; //一般商城
                nextSceneName = "BOW_StoreMenu";
            }
		}
        else if (menuIndex == 4)
        {
            nextSceneName = "BOW_LeaveMenu";
        }		

	}
}
