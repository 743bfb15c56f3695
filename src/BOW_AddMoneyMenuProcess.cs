/*
 * Drives a two-item prompt that adds money, where one item backs out and the other recharges.
 * Awake builds the item list and highlights the second entry. Start plays an intro animation, and
 * input waits until it finishes. Each frame, Update first waits on that animation, then performs
 * any scene change a handler has set in nextSceneName, and otherwise reads touch and queued key
 * messages. Both input paths end in onMenuMove, onMenuEsc or onMenuSelect, and the static
 * EnterIndex decides which scene those handlers return to.
 */
using UnityEngine;
using System.Collections;

public class BOW_AddMoneyMenuProcess : MonoBehaviour 
{	
	public Transform uiCamera;
	public Transform menuRoot;
	
	/// <summary>
	/// Read by onMenuEsc and onMenuSelect: 0 leads to BOW_StoreMenu and 1 to BOW_ModeMenu. Any
	/// other value leaves nextSceneName empty, so the menu stays open.
	/// </summary>
	public static int EnterIndex=0;//判断需要进入的后一个界面
	
	/// <summary>
	/// When true at Awake, initMenu hides the title object's renderer.
	/// </summary>
	public static bool EnterSelf=true;
	
	private int menuIndex = 0;
	private float lastMoveTime = 0;
	/// <summary>
	/// Added to Time.time to throttle onMenuMove; at zero every move is accepted.
	/// </summary>
	private float moveDelayTime = 0f;
	
	private GameObject curHilightMenu;
	private ArrayList menuList = new ArrayList();
	/// <summary>
	/// Empty means stay here; once a handler sets it, the next Update leaves the scene and skips
	/// input.
	/// </summary>
	private string nextSceneName = string.Empty;
	
	private Transform curAnimMenu = null;
	private string curAnimName = string.Empty;
	private float curAnimTime = 0;
	private float menuAnimSpeed = 1f;
	
	private Transform mTitle;
	
	void Awake ()
	{
		BOW_GlobalProcess.InitGlobal();
		
		initMenu();

	}

	void Start() 
	{
		BOW_SoundProcess.PlayMusic("MainMenu");
		
		BOW_GlobalProcess.SetFifoScene(1, 1);
		BOW_GlobalProcess.SetFifoScene(2, 1);
		BOW_GlobalProcess.ClearFifoMessage();
		
		BOW_LoadingProcess.LoadingClear();
		
		playMenuAnim(menuRoot, "Bowling_UI_Your amount is insufficient, please recharge", menuAnimSpeed, false, WrapMode.Once);
		
	}
						
	void Update(){
		
		// updateUIAnim clears curAnimName when the clip stops, and only then does input or a scene
		// change proceed.
		if(curAnimName != string.Empty) {
			updateUIAnim();
			return;
		}
		
		if(nextSceneName != string.Empty) {
			if(nextSceneName == "BOW_MainMenu") {
				BOW_GlobalProcess.ReturnMainMenu();
			} else {
				BOW_GlobalProcess.ChangeLevel(nextSceneName);
			}
			return;
		}
		
		if(BOW_GlobalProcess.g_UseTouchMenu) 
			checkTouchInput();
		checkFifoMenu();
		

	}

		
	//菜单部分//
	void initMenu()
	{
		menuList.Clear();
		// List order fixes the indices onMenuSelect tests: 0 is the back-out button and 1 is
		// confirm.
		menuList.Add(menuRoot.Find ("all/general_button_remove_normal").gameObject);
		menuList.Add(menuRoot.Find ("all/confirm").gameObject);
		
		mTitle = menuRoot.Find ("all/Your amount is insufficient, please recharge");
		if(EnterSelf)
			mTitle.renderer.enabled=false;
		// The menu opens with confirm highlighted.
		menuIndex = 1;
		curHilightMenu=(GameObject)menuList[menuIndex];
		notifyMenuState(curHilightMenu, BOW_MenuState.Active, 0);
	}
	
	void onMenuMove(int row) {
		if(Time.time < lastMoveTime)
			return;
		lastMoveTime = Time.time + moveDelayTime;
		
		BOW_SoundProcess.PlaySound("MenuMove");
		
		if(menuList.Count == 0)
			return;
		
		// With two items, row -1 gives finalIndex -1, since C# keeps the dividend's sign; from
		// index 0, tempIndex is -1, so menuIndex becomes 0 + (-1 + 2) = 1. From index 1 with row
		// 1, tempIndex 2 exceeds 1, so menuIndex becomes 1 + (1 - 2) = 0.
		int finalIndex = row % menuList.Count;
		
		int tempIndex = menuIndex + finalIndex;
		if(tempIndex < 0)
			menuIndex += finalIndex + menuList.Count;
		else if(tempIndex > menuList.Count - 1)
			menuIndex += finalIndex - menuList.Count;
		else
			menuIndex = tempIndex;
		
		GameObject hitM = (GameObject)menuList[menuIndex];
		// The old item is deactivated before the new one is activated, so with a single item the
		// same object ends Active.
		notifyMenuState(curHilightMenu, BOW_MenuState.DisActive, 0);
		notifyMenuState(hitM, BOW_MenuState.Active, 0);
		
		curHilightMenu = hitM;
	}
	
	void notifyMenuState (GameObject hitMenu, BOW_MenuState state, int index)
	{
		hitMenu.GetComponent<BOW_MenuObject>().setMenuState(state, index);
	}
	
	//如果触碰到物体
	void moveToMenu (GameObject menu)
	{
		if(curHilightMenu == menu)
			return;
		
		// The offset i - menuIndex passed below is already in range, so onMenuMove takes its plain
		// branch; hits on objects outside the list do nothing.
		for(int i=0; i<menuList.Count; i++) {
			if(menuIndex == i)
				continue;
			
			GameObject hitM = (GameObject)menuList[i];
			if(hitM == menu) {
				onMenuMove(i-menuIndex);
				return;
			}
		}
	}
	
	void checkTouchInput()
	{
		if(!uiCamera)
			return;
		
		if(BOW_GlobalProcess.IsFingerDown()) {
			Ray myRay = uiCamera.camera.ScreenPointToRay(BOW_GlobalProcess.GetFingerPosition());
			RaycastHit hit;
			
			if(Physics.Raycast(myRay, out hit, Mathf.Infinity)) {
				GameObject hitM = hit.transform.gameObject;
				
				// A tap on another item moves the highlight, and a tap on the highlighted item
				// selects it.
				if(curHilightMenu != hitM)
					moveToMenu(hitM);
				
				else {
					onMenuSelect();
				}
			}
		}
	}
	

	//UI动画的播放//
	void playMenuAnim(Transform menu, string animName, float speed, bool mid, WrapMode mode) 
	{
		if(speed == 0) 
			return;
		
		AnimationState animState = menu.animation[animName];
		if(animState) {
			animState.speed = speed;
			animState.wrapMode = mode;
			if(speed < 0)
				animState.time = animState.length;
			else
				animState.time = 0;
			
			float absSpeed = Mathf.Abs(animState.speed);
			curAnimMenu = menu;
			curAnimName = animName;
			// Play time at this speed: a 2 s clip at speed -0.5 gives 4 s, and with mid set it
			// starts halfway and the time is halved.
			curAnimTime = animState.length / absSpeed;
			
			if(mid) {
				animState.time = animState.length / 2;
				curAnimTime = curAnimTime / 2;
			}
			
			menu.animation.Play(animName);
		} else
			Debug.Log("Can not found anim: " + animName);
	}
	
	void updateUIAnim () 
	{		
		if(!curAnimMenu.animation.IsPlaying(curAnimName)) {
			curAnimName = string.Empty;
			curAnimTime = 0;
			curAnimMenu = null;
			// Queued messages are cleared when the animation ends, before input is read again.
			BOW_GlobalProcess.ClearFifoMessage();
		}
	}
	
	//FIFO消息的检测
	void checkFifoMenu()
	{
		// Only the first match in this order acts per frame; Left and Up step back, Right and Down
		// step forward.
		string fifoMsg = BOW_GlobalProcess.GetFifoMsg(true);
		
		if(fifoMsg.IndexOf("Left:Down") >= 0) {//左
			onMenuMove(-1);
		}
		else if(fifoMsg.IndexOf("Right:Down") >= 0) {//右
			onMenuMove(1);
		}
		else if(fifoMsg.IndexOf("Up:Down") >= 0) {//上
			onMenuMove(-1);
		}
		else if(fifoMsg.IndexOf("Down:Down") >= 0) {//下
			onMenuMove(1);
		}
		else if(fifoMsg.IndexOf("Back:Down") >= 0) {//返回
			onMenuEsc();
		}
		else if(fifoMsg.IndexOf("Enter:Down") >= 0) {//确定
			onMenuSelect();
		}
		
	}
	
	void onMenuEsc()
	{
		BOW_SoundProcess.PlaySound("MenuSelect");
		
	
		if(EnterIndex==0)
				nextSceneName="BOW_StoreMenu";
		else if(EnterIndex==1)
				nextSceneName="BOW_ModeMenu";
	}
	
	void onMenuSelect()
	{
		BOW_SoundProcess.PlaySound("MenuSelect");
		// Index 0 exits like onMenuEsc. Index 1 recharges through the server when
		// g_ShoppingByServer is set, which leaves the menu open; otherwise it adds 1000 locally
		// and exits.
		if(menuIndex == 0) {
			if(EnterIndex==0)
				nextSceneName="BOW_StoreMenu";
			else if(EnterIndex==1)
				nextSceneName="BOW_ModeMenu";
		}
		else if(menuIndex==1)
		{
			if(BOW_GlobalProcess.g_ShoppingByServer)
			{
				BOW_GlobalProcess.Recharge();
			}
			else
			{
				BOW_GlobalProcess.g_Money+=1000;
				if(EnterIndex==0)
						nextSceneName="BOW_StoreMenu";
					else if(EnterIndex==1)
							nextSceneName="BOW_ModeMenu";
			}
			
		}
		
	}
}
