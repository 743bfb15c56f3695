/*
 * Runs a confirm-or-cancel prompt for buying the ball at the static BuyIndex, using the same list,
 * highlight, touch and queued-key flow as BOW_AddMoneyMenuProcess. Confirming either deducts the
 * price and marks the ball owned locally, or, when g_ShoppingByServer is set, starts a server
 * purchase coroutine. While that coroutine runs, BOW_ServerProcess.IsConnecting blocks input.
 * OnGUI draws the price and, after a failed purchase, shows a failure picture for three seconds
 * before the scene changes. Every exit path sets nextSceneName to BOW_StoreMenu.
 */
using UnityEngine;
using System.Collections;

public class BOW_BallBuyMenuProcess : MonoBehaviour 
{	
	public Transform uiCamera;
	public Transform menuRoot;

	/// <summary>
	/// Static index into g_BallMoney and g_BallVal, set from outside; it picks which ball is priced
	/// and bought.
	/// </summary>
	public static int BuyIndex=0;
	
	private int menuIndex = 0;
	private float lastMoveTime = 0;
	private float moveDelayTime = 0f;
	
	private GameObject curHilightMenu;
	private ArrayList menuList = new ArrayList();
	private string nextSceneName = string.Empty;
	
	private Transform curAnimMenu = null;
	private string curAnimName = string.Empty;
	private float curAnimTime = 0;
	private float menuAnimSpeed = 1f;
	
	public string UIString1=string.Empty;
	
	public Vector4 UIPostion1=new Vector4(0,0,0,0);
	
	public float UIPer=0.3f;
	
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
		

		
	}
						
	void Update()
	{
		
		// While the intro clip plays, updateUIAnim runs in place of input handling.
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
		menuList.Add(menuRoot.Find ("all/general_button_remove_normal").gameObject);
		menuList.Add(menuRoot.Find ("all/confirm").gameObject);

		
		// Confirm at index 1 starts highlighted.
		menuIndex = 1;
		curHilightMenu=(GameObject)menuList[menuIndex];
		notifyMenuState(curHilightMenu, BOW_MenuState.Active, 0);
		
	}
	
	void onMenuMove(int row) 
	{
		if(Time.time < lastMoveTime)
			return;
		lastMoveTime = Time.time + moveDelayTime;
		
		BOW_SoundProcess.PlaySound("MenuMove");
		
		if(menuList.Count == 0)
			return;
		
		// Remainder keeps large offsets in range: row 3 with two items gives finalIndex 1, so the
		// highlight steps one place and wraps from index 1 to 0.
		int finalIndex = row % menuList.Count;
		
		int tempIndex = menuIndex + finalIndex;
		if(tempIndex < 0)
			menuIndex += finalIndex + menuList.Count;
		else if(tempIndex > menuList.Count - 1)
			menuIndex += finalIndex - menuList.Count;
		else
			menuIndex = tempIndex;
		
		GameObject hitM = (GameObject)menuList[menuIndex];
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
			BOW_GlobalProcess.ClearFifoMessage();
		}
	}
	
	//FIFO消息的检测
	void checkFifoMenu()
	{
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
		// Ignored while a server purchase is pending, so the scene cannot change under the
		// coroutine.
		if(BOW_ServerProcess.IsConnecting) return;
		BOW_SoundProcess.PlaySound("MenuSelect");

		nextSceneName="BOW_StoreMenu";

	}
	
	void onMenuSelect()
	{
		if(BOW_ServerProcess.IsConnecting) return;
		// After a failure, selection stays locked until OnGUI's countdown sends the player to the
		// store.
		if(isError) return;
		BOW_SoundProcess.PlaySound("MenuSelect");
		if(menuIndex == 0) {			
			nextSceneName="BOW_StoreMenu";
		}
		else if(menuIndex==1)
		{			
			if(BOW_GlobalProcess.g_ShoppingByServer){
				// Set before the coroutine starts, so further presses are rejected until
				// BuyItemThred clears it.
				BOW_ServerProcess.IsConnecting = true;
				StartCoroutine(BuyItemThred(1, BuyIndex));
				return;
			}
			// Local purchase: the price is deducted and the ball is flagged as owned.
			BOW_GlobalProcess.g_Money-=BOW_GlobalProcess.g_BallMoney[BuyIndex];
			BOW_GlobalProcess.g_BallVal[BuyIndex]=1;
			nextSceneName="BOW_StoreMenu";
		}
		
	}
	
	/// <summary>
	/// Waits for BOW_ServerProcess.BuyItemThred, then reads its static ServerResult. Success
	/// returns to the store, and an Error of any ErrorID starts the three-second failure display.
	/// Any other result only clears IsConnecting, so input resumes.
	/// </summary>
	IEnumerator BuyItemThred (int itemType, int itemid)
	{
		yield return StartCoroutine(BOW_ServerProcess.BuyItemThred(itemType, itemid));
		
		BOW_ServerProcess.IsConnecting = false;
		if(BOW_ServerProcess.ServerResult == enumServerResult.Succeed)
		{
			nextSceneName = "BOW_StoreMenu";
		}
		else if(BOW_ServerProcess.ServerResult == enumServerResult.Error)
		{
			if(BOW_ServerProcess.ErrorID == 203)
			{
				isError = true;
				errorTime = 3;
			}
			else
			{
				isError = true;
				errorTime = 3;
			}
		}
	}
	
	/// <summary>
	/// isError locks selection and shows the failure picture; errorTime is the remaining display
	/// time in seconds.
	/// </summary>
	bool isError;
	float errorTime;
	
	private void OnGUI()
	{
		
		GUI.depth=0;
		
		// On a 1280x720 screen these are 12.8 and 7.2, so the failure picture sits at (448, 338.4)
		// and is 384 by 43.2 pixels.
		float widthPercent = Screen.width/100f;
		float heightPercent = Screen.height/100f;
		// A price of zero or less is not drawn.
		if(BOW_GlobalProcess.g_BallMoney[BuyIndex] > 0)
		{
			BOW_GUIProcess.DrawNumberText(BOW_GlobalProcess.g_BallMoney[BuyIndex].ToString(), new Rect(0f, 485f, 35f, 35f), Screen.height/1000f, 0.75f);
		}
		if(isError){
			GUI.DrawTexture(new Rect(widthPercent*35f, heightPercent*47f, widthPercent*30f, heightPercent*6f), BOW_GUIProcess.GetLanguagePicture("text_failed"));

			// Once the countdown has hit 0, it stops here, so the store scene is requested only
			// once while the picture stays drawn.
			if(errorTime == 0) return;
			errorTime -= Time.deltaTime;
			if(errorTime <= 0) {
				errorTime = 0;
				nextSceneName = "BOW_StoreMenu";
			}
		}
	}
}
