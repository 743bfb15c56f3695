/*
 * Runs the second player's character selection screen. Its list, animation and input handling work
 * the same way as the one-player screen. Awake builds the two entries, sets the boy and girl
 * models to loop their clips, and highlights the boy. Start plays the title animation, and Update
 * waits for that animation to end before reading input. Confirming writes the chosen index to
 * BOW_GameProcess.Game2P and moves on to BOW_Hand2PMenu. Going back sets g_StoreType to 1 and
 * targets BOW_StoreMenu. In both cases only nextSceneName is set, and a later Update hands it to
 * BOW_GlobalProcess.
 */
using UnityEngine;
using System;
using System.Collections;

public class BOW_Character2PMenuProcess : MonoBehaviour {
	
	public	Transform				uiCamera;
	public	Transform				menuRoot;
		
	private	string					nextSceneName			= string.Empty;
	
	private	int						menuIndex				= 0;
	private	float					lastMoveTime			= 0f;
	private	float					moveDelayTime			= 0f;
	private	GameObject				curHilightMenu			= null;
		
	private	string					curAnimName				= string.Empty;
	private	Transform				curAnimMenu				= null;
	private	float					curAnimTime				= 0f;
	private	float					menuAnimSpeed			= 1f;
		
	private	ArrayList				menuList				= new ArrayList();
	private	GameObject				backButtonMenu			= null;
	private	GameObject				okButtonMenu			= null;
	
	/// <summary>
	/// These are the models shown beside each entry. notifyMenuState reaches them through the
	/// entry's parent, and initMenu starts both on 'wait'.
	/// </summary>
	private	GameObject				playerBoy				= null;
	private	GameObject				playerGirl				= null;
	
	void Awake() {
		BOW_GlobalProcess.InitGlobal();
		
		initMenu();
	}
	
	// Use this for initialization
	void Start () {
		BOW_SoundProcess.PlayMusic("MainMenu");
		
		BOW_GlobalProcess.SetFifoScene(1, 1);
		BOW_GlobalProcess.SetFifoScene(2, 1);
		BOW_GlobalProcess.ClearFifoMessage();
		BOW_LoadingProcess.LoadingClear();
		
		// Play Object Anim
		playMenuAnim(menuRoot, "Bowling_UI_title_role selection", menuAnimSpeed, false, WrapMode.Once);
	}
	
	// Update is called once per frame
	void Update () {
        if( curAnimName != string.Empty) {
			updateUIAnim();
		} else if( nextSceneName != string.Empty) {
			if( nextSceneName == "BOW_MainMenu") {
				BOW_GlobalProcess.ReturnMainMenu();
			} else {
				BOW_GlobalProcess.ChangeLevel(nextSceneName);
			}
		} else {
			if (BOW_GlobalProcess.g_UseTouchMenu) {
				checkTouchInput();
			}
			checkFifoMenu();
		}
	}
	
	private void initMenu() {
		menuList.Clear();
		// List order defines the Game2P value: index 0 is the boy entry and index 1 the girl. Each
		// entry's parent must hold 'PlayerModel' and '300' children.
		menuList.Add(menuRoot.Find("roleselection_bg_boy/roleselection_bg_boy").gameObject);
		menuList.Add(menuRoot.Find("roleselection_bg_girl/roleselection_bg_girl").gameObject);
		
		backButtonMenu = menuRoot.Find("return").gameObject;
		okButtonMenu = menuRoot.Find("Buttion_hold").gameObject;
				
		playerBoy = menuRoot.Find("roleselection_bg_boy/PlayerModel").gameObject;
		playerGirl = menuRoot.Find("roleselection_bg_girl/PlayerModel").gameObject;
		
		AnimationState animState = null;
		// Every one of these clips must be present, because a missing name yields null and the
		// wrapMode assignment then throws. Looping keeps a model animating until the next
		// cross-fade.
		animState = playerBoy.GetComponent<Animation>()["wait"];
		animState.wrapMode = WrapMode.Loop;
		animState = playerBoy.GetComponent<Animation>()["selected"];
		animState.wrapMode = WrapMode.Loop;
		animState = playerGirl.GetComponent<Animation>()["wait"];
		animState.wrapMode = WrapMode.Loop;
		animState = playerGirl.GetComponent<Animation>()["selected"];
		animState.wrapMode = WrapMode.Loop;
		
		playerBoy.GetComponent<Animation>().Play("wait");
		playerGirl.GetComponent<Animation>().Play("wait");
			
		menuIndex = 0;
		curHilightMenu = menuList[menuIndex] as GameObject;
		notifyMenuState(curHilightMenu, BOW_MenuState.Active, 0);
	}
	
	private void onMenuMove( int row) {
		if( Time.time < lastMoveTime) {
			return;
		}
		lastMoveTime = Time.time + moveDelayTime;
		BOW_SoundProcess.PlaySound("MenuMove");
		
		if( menuList.Count <= 0) {
			return;
		}
		
		// Two entries make every step a toggle. From index 1, +1 gives newIndex 2, which wraps to
		// 1 + (1 - 2) = 0. From index 0, -1 wraps to 0 + (-1 + 2) = 1.
		int deltaRow = row % menuList.Count;
		int newIndex = menuIndex + deltaRow;
		if( newIndex < 0) {
			menuIndex += deltaRow + menuList.Count;
		} else if( newIndex > (menuList.Count - 1)) {
			menuIndex += deltaRow - menuList.Count;
		} else {
			menuIndex = newIndex;
		}
		GameObject nextMenu = menuList[menuIndex] as GameObject;
				
		// The old entry is turned off before the new one is turned on. If both are the same entry,
		// its marker and 'selected' clip therefore stay active.
		notifyMenuState(curHilightMenu, BOW_MenuState.DisActive, 0);
		notifyMenuState(nextMenu, BOW_MenuState.Active, 0);
		curHilightMenu = nextMenu;
	}
	
	private void notifyMenuState( GameObject hitMenu, BOW_MenuState state, int index) {
		if( state == BOW_MenuState.Active) {
			// Highlighting cross-fades the entry's model into 'selected' and enables its '300'
			// renderer. Clearing the highlight returns the model to 'wait' and hides the marker.
			hitMenu.transform.parent.Find("PlayerModel").GetComponent<Animation>().CrossFade("selected");
			hitMenu.transform.parent.Find("300").GetComponent<Renderer>().enabled = true;
		} else if( state == BOW_MenuState.DisActive) {
			hitMenu.transform.parent.Find("PlayerModel").GetComponent<Animation>().CrossFade("wait");
			hitMenu.transform.parent.Find("300").GetComponent<Renderer>().enabled = false;
		}		
	}
	
	private void moveToMenu( GameObject menu) {
		if( curHilightMenu == menu) {
			return;
		}
		for( int i = 0; i < menuList.Count; ++i) {
			if( menuIndex == i) {
				continue;
			}
			GameObject listMenu = menuList[i] as GameObject;
			if( listMenu == menu) {
				// The difference i - menuIndex is a relative step that onMenuMove wraps back into
				// range. Tapped objects not in menuList do nothing.
				onMenuMove(i - menuIndex);
				return;
			}
		}
	}
		
	private void checkTouchInput() {
		if( ! uiCamera) {
			return;
		}
		
		if (BOW_GlobalProcess.IsFingerDown()) {
			Ray touchRay = uiCamera.GetComponent<Camera>().ScreenPointToRay(BOW_GlobalProcess.GetFingerPosition());
			RaycastHit outHit;
			if (Physics.Raycast(touchRay, out outHit, Mathf.Infinity)) {
				GameObject hitButton = outHit.transform.gameObject;
				if( hitButton == backButtonMenu) {
					onMenuEsc();
				} else if( hitButton == okButtonMenu) {
					onMenuSelect();
				} else {
					// The first tap on an entry only highlights it. Tapping the highlighted entry
					// again confirms it, like the OK button.
					if( curHilightMenu != hitButton) {
						moveToMenu( hitButton);
					} else {
						onMenuSelect();
					}
				}
			}
		}
	}
	
	private void playMenuAnim( Transform menu, string animName, float speed, bool mid, WrapMode mode) {
		if( speed == 0) {
			return;
		}
		AnimationState animState = menu.GetComponent<Animation>()[animName];
		if( animState) {
			animState.speed = speed;
			animState.wrapMode = mode;
			if( speed < 0) {
				animState.time = animState.length;
			} else {
				animState.time = 0f;
			}
			float absSpeed = Mathf.Abs(animState.speed);
			curAnimMenu = menu;
			curAnimName = animName;
			// Duration equals the clip length divided by the absolute speed; for example, a 3 s
			// clip at speed 1 gives 3 s. mid starts the clip halfway and halves this value.
			curAnimTime = animState.length / absSpeed;
			if( mid) {
				animState.time = animState.length / 2f;
				curAnimTime /= 2f;
			}
			
			menu.GetComponent<Animation>().Play(animName);
		} else {
			Debug.Log("Can not found anim: " + animName);
		}
	}
	
	private void updateUIAnim() {
		if( ! curAnimMenu.GetComponent<Animation>().IsPlaying(curAnimName)) {
			curAnimName = string.Empty;
			curAnimTime = 0f;
			curAnimMenu = null;
			
			// Clears the FIFO message queue once the title animation ends, so presses made during
			// it are dropped.
			BOW_GlobalProcess.ClearFifoMessage();
		}
	}
	
	private void checkFifoMenu() {
		string fifoKey = BOW_GlobalProcess.GetFifoMsg(true);				
		// Only the first substring match in this order fires, so one message causes at most one
		// action per frame.
		if( fifoKey.IndexOf("Left:Down") >= 0) {
			onMenuMove(-1);
		} else if( fifoKey.IndexOf("Right:Down") >= 0) {
			onMenuMove(1);
		} else if( fifoKey.IndexOf("Up:Down") >= 0) {
			onMenuMove(-1);
		} else if( fifoKey.IndexOf("Down:Down") >= 0) {
			onMenuMove(1);
		} else if( fifoKey.IndexOf("Back:Down") >= 0) {
			onMenuEsc();
		} else if( fifoKey.IndexOf("Enter:Down") >= 0) {
			onMenuSelect();
		}
	}
	
	private void onMenuEsc() {
		BOW_SoundProcess.PlaySound("MenuSelect");
		
		// Sets g_StoreType before the scene switch, because the store scene loads after this value
		// is already in place.
		BOW_GlobalProcess.g_StoreType = 1;
		nextSceneName = "BOW_StoreMenu";
	}
		
	private void onMenuSelect() {
		BOW_SoundProcess.PlaySound("MenuSelect");
				
		// menuIndex is copied into BOW_GameProcess.Game2P, with 0 for the boy entry and 1 for the
		// girl.
		switch (menuIndex)
		{
		case 0:
			BOW_GameProcess.Game2P = 0;
			break;
		case 1:
			BOW_GameProcess.Game2P = 1;
			break;
		}
		
		nextSceneName = "BOW_Hand2PMenu";
	}
}
