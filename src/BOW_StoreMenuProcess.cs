/*
 * Runs a ball store screen that lists 18 balls across five pages of four slots, shows each ball's
 * price, lock and state, previews the highlighted ball in a separate camera, and shows the
 * player's money as digit textures. Awake builds the menu and starts an intro animation. While
 * curAnimName is set, Update only waits for the animation to finish. After that, Update applies
 * any pending scene change, redraws slots and money every two seconds, and reads touch and queued
 * key messages. Input has two focus levels: the four ball slots (curPage, menuIndex) and a button
 * row (isSecondMenu, secondMenuIndex). Selecting a slot either equips an owned ball, routes to a
 * buy or add-money scene, or starts the game.
 */
using UnityEngine;
using System.Collections;
using System;


public class BOW_StoreMenuProcess : MonoBehaviour {
	
	
	/// <summary>
	/// Digit textures indexed 0 to 9; every digit computed for money and prices falls in that
	/// range.
	/// </summary>
	public Texture2D[] moneyTex;
		
	/// <summary>
	/// Indexed by g_StoreType, with store type 0 mapped to index 1 in notifyMenuState.
	/// </summary>
	public Texture2D[] typeTex;
	/// <summary>
	/// Indexed 0 to 2 by a ball's g_BallVal value; index 3 marks the ball currently equipped for
	/// the active player.
	/// </summary>
	public Texture2D[] stateTex;
	
	/// <summary>
	/// This array, ballTex and iconTex are all indexed by the zero-based ball index 0 to 17.
	/// </summary>
	public Texture2D[] adTex;
	
	public Texture2D[] ballTex;
	public Texture2D[] iconTex;
	
	public Transform uiCamera;
	public Transform menuRoot;
	
	/// <summary>
	/// A non-empty value makes the next Update change scene; "BOW_MainMenu" goes through
	/// ReturnMainMenu instead of ChangeLevel.
	/// </summary>
	private string nextSceneName = string.Empty;
	
	/// <summary>
	/// Non-empty while a menu animation plays; Update skips input and scene changes until
	/// updateUIAnim clears it.
	/// </summary>
	private string curAnimName = string.Empty;
	private float menuAnimSpeed = 1.2f;	
	
	/// <summary>
	/// The four slot objects; their order sets which menuIndex (0 to 3) each slot has, and each
	/// slot's parent holds its name, icon, lock, price and buy children.
	/// </summary>
	private ArrayList menuList = new ArrayList();
	/// <summary>
	/// Slot 0 to 3 within curPage; the zero-based ball index is (curPage-1)*4+menuIndex.
	/// </summary>
	private int menuIndex;
	
	/// <summary>
	/// Page 1 to 5; page 5 has only two balls, because the slots for indices 18 and 19 are left
	/// empty.
	/// </summary>
	private int curPage = 1;
	
	/// <summary>
	/// Earliest Time.time at which onMenuMove accepts another move; earlier calls are ignored.
	/// </summary>
	private float lastMoveTime;
	private float moveDelayTime;
	
	/// <summary>
	/// The slot currently marked Active; its parent's "1P" marker is toggled when focus moves
	/// between slots and buttons.
	/// </summary>
	private GameObject curHilightMenu;
	
	private Transform curAnimMenu;
	private float curAnimTime;
	
	private GameObject leftArrowMenu;
	private GameObject rightArrowMenu;
	
	private GameObject backButtonMenu;
	private GameObject okButtonMenu;

	
	private GameObject startButtonMenu;
	

	
	/// <summary>
	/// 2 when the button row is back and recharge, or 3 when the start button is also shown, giving
	/// back, start, recharge.
	/// </summary>
	private int secondMenuCount = 2;
	
	/// <summary>
	/// Placeholder whose renderer is hidden; only its position and layer are copied to the preview
	/// ball and effects.
	/// </summary>
	private GameObject prewBall;
	/// <summary>
	/// Preview instance for the highlighted ball; changeViewBall destroys it and creates a new one
	/// on every highlight change.
	/// </summary>
	private GameObject viewBall;
	
	private bool isSecondMenu;
	private int secondMenuIndex;
	
	/// <summary>
	/// 0 means no unlock effect; initMenu sets 1 when returning from a purchase of a ball now
	/// owned; updateBall sets 2 once it has stored that slot's lock position in firePos;
	/// updateUIAnim then spawns the effect.
	/// </summary>
	private int fireUnlock;
	private int fireIndex;
	private Vector3 firePos = Vector3.zero;
	
	/// <summary>
	/// Countdown in seconds to the next periodic redraw of slots and money.
	/// </summary>
	private float updateTime = 2f;
	
	void Awake() {
		
		// Globals must be ready before initMenu reads store type, ball states and money.
		BOW_GlobalProcess.InitGlobal();		
		initMenu();
		
	}
	
	// Use this for initialization
	void Start () {
		
		BOW_SoundProcess.PlayMusic("MainMenu");
		
		BOW_GlobalProcess.SetFifoScene(1, 1);
		BOW_GlobalProcess.SetFifoScene(2, 1);
		
		// Clear Message
		BOW_GlobalProcess.ClearFifoMessage();
		
		//Clear Loading Image
		BOW_LoadingProcess.LoadingClear();
		
	}
	
	// Update is called once per frame
	void Update () {
		
		// While the intro animation plays, return early so no input or scene change is handled.
		if( curAnimName != string.Empty ) {
			
			updateUIAnim();
			return;
			
		}
		
		// Scene changes are deferred to here, so button handlers only set nextSceneName; the
		// return keeps this frame from reading more input.
		if( nextSceneName != string.Empty ) {
						
			if( nextSceneName == "BOW_MainMenu" ) {
				
				BOW_GlobalProcess.ReturnMainMenu();
				
			}
			else {
				
				BOW_GlobalProcess.ChangeLevel(nextSceneName);
				
			}
			
			return;
			
		}
		
		// Redraws every two seconds so changes to the global ball states or money show up without
		// reopening the menu.
		updateTime -= Time.deltaTime;
		if( updateTime <= 0 ) {
		
			updateTime = 2f;
			
			updateBall();
			
			updateMoney();
			
		}
		
		// Touch is read only when touch menus are enabled; queued key messages are checked every
		// frame either way.
		if( BOW_GlobalProcess.g_UseTouchMenu ) {
			
			checkTouchInput();
			
		}
		
		checkFifoMenu();
		
	}
	private void initMenu() {
		
		menuList.Clear();

		// Each Find must succeed; a missing path throws when .gameObject is read.
		menuList.Add( menuRoot.Find("ALL/Special Hydrangea_1/Special Hydrangea_3").gameObject);
		menuList.Add( menuRoot.Find("ALL/Special Hydrangea_2/Special Hydrangea_3").gameObject);
		menuList.Add( menuRoot.Find("ALL/Special Hydrangea_3/Special Hydrangea_3").gameObject);
		menuList.Add( menuRoot.Find("ALL/Special Hydrangea_4/Special Hydrangea_3").gameObject);

		
		leftArrowMenu = menuRoot.Find("ALL/The left button").gameObject;
		rightArrowMenu = menuRoot.Find("ALL/The right button").gameObject;
		
		backButtonMenu = menuRoot.Find("return").gameObject;
		
		okButtonMenu = menuRoot.Find("recharge").gameObject;
		
		startButtonMenu = menuRoot.Find("start").gameObject;
		
		int ballIndex = 0;
		
		// A non-zero BuyIndex means the player came back from the buy scene, so the menu opens on
		// that ball. A BuyIndex of 0 is read as none, so ball index 0 takes the store-type
		// branches instead.
		if( BOW_BallBuyMenuProcess.BuyIndex != 0 ) {
			
			ballIndex = BOW_BallBuyMenuProcess.BuyIndex;
			
			// The ball is owned now, so the unlock effect is armed for it.
			if( BOW_GlobalProcess.g_BallVal[ballIndex] == 1 ) {
				
				fireUnlock = 1;
				fireIndex = ballIndex;
				
			}
			
		} 
		else if( BOW_GlobalProcess.g_StoreType == 0 || BOW_GlobalProcess.g_StoreType == 1 ) {
			
			// Game1PBall and Game2PBall are 1-based, so 1 is subtracted to get the zero-based
			// index.
			ballIndex = BOW_GameProcess.Game1PBall-1;
			
		}
		else if( BOW_GlobalProcess.g_StoreType == 2 ) {
			
			ballIndex = BOW_GameProcess.Game2PBall-1;
			
		}
		
		// Reset so that later visits to the store do not reopen on the same ball.
		BOW_BallBuyMenuProcess.BuyIndex = 0;
		
		// Setting curAnimName here holds Update in its animation wait until the intro ends.
		playMenuAnim( menuRoot, "Bowling_UI_mal", menuAnimSpeed, false, WrapMode.Once );
		
		prewBall = transform.Find("BallCamera/BowlingBall01").gameObject;
		prewBall.renderer.enabled = false;
		
		// Converts the zero-based ball index to page and slot, for example ball index 9 gives page
		// 3 and slot 1.
		int hiPage = (ballIndex/4)+1;
		int hiRow = (ballIndex%4);
		
		curPage = hiPage;
		menuIndex = hiRow;
		curHilightMenu = menuList[menuIndex] as GameObject;
		// curPage and menuIndex must be set first, because Active calls changeViewBall, which
		// reads them. During the intro animation the preview ball is created inactive.
		notifyMenuState( curHilightMenu, BOW_MenuState.Active, 0 );
		
		// change text state
		menuRoot.Find("text_ballname/text_ballname").renderer.enabled = false;
		
		// change start button mesh
		startButtonMenu.renderer.enabled = false;
		// The start button stays hidden and untouchable unless one of the two store type and mode
		// combinations below enables it.
		startButtonMenu.collider.enabled = false;
		
		secondMenuCount = 2;
		
		if( BOW_GlobalProcess.g_StoreType == 1 && BOW_GameProcess.IsSingleMode ) {
			
			startButtonMenu.renderer.enabled = true;
			startButtonMenu.collider.enabled = true;
			
			secondMenuCount = 3;
			
			// Opens with focus on the button row, with start highlighted at secondMenuIndex 1.
			changeSecondMenu();
			
		}
		
		if( BOW_GlobalProcess.g_StoreType == 2 && !BOW_GameProcess.IsSingleMode ) {
			
			startButtonMenu.renderer.enabled = true;
			startButtonMenu.collider.enabled = true;
			
			secondMenuCount = 3;
						
			changeSecondMenu();	
			
		}
		
		// Draws the starting page; this also captures firePos, because the armed ball is on this
		// page.
		updateBall();
		
		updateMoney();
		updateArrow();
		
		updateTime = 2f;
		
	}
	private void updateMoney() {
		
		// Hides all six digits; only the first five are shown again, so the sixth stays hidden.
		for( int i=0; i<6; i++ ) {
			
			menuRoot.Find("ALL/Special Hydrangea_remaining game currency/score_number_x_"+(i+1)).renderer.enabled = false;
			
		}
		
		int money = BOW_GlobalProcess.g_Money;
		
		// Clamped so the value fits five digits, each 0 to 9. For example, 1234 splits into
		// 0,1,2,3,4 and is drawn with a leading zero.
		if( money >= 99999 ) {
			
			money = 99999;
			
		}
		
		int ms0 = money/10000;
		
		money %= 10000;
		int ms1 = (money/1000);
		
		money %= 1000;
		int ms2 = (money/100);
		
		money %= 100;
		int ms3 = (money/10);
		
		money %= 10;
		int ms4 = money;
		
		menuRoot.Find("ALL/Special Hydrangea_remaining game currency/score_number_x_1").renderer.enabled = true;
		menuRoot.Find("ALL/Special Hydrangea_remaining game currency/score_number_x_2").renderer.enabled = true;
		
		menuRoot.Find("ALL/Special Hydrangea_remaining game currency/score_number_x_3").renderer.enabled = true;
		menuRoot.Find("ALL/Special Hydrangea_remaining game currency/score_number_x_4").renderer.enabled = true;
		
		menuRoot.Find("ALL/Special Hydrangea_remaining game currency/score_number_x_5").renderer.enabled = true;
		
		menuRoot.Find("ALL/Special Hydrangea_remaining game currency/score_number_x_1").renderer.material.mainTexture = moneyTex[ms0];
		menuRoot.Find("ALL/Special Hydrangea_remaining game currency/score_number_x_2").renderer.material.mainTexture = moneyTex[ms1];
		
		menuRoot.Find("ALL/Special Hydrangea_remaining game currency/score_number_x_3").renderer.material.mainTexture = moneyTex[ms2];
		menuRoot.Find("ALL/Special Hydrangea_remaining game currency/score_number_x_4").renderer.material.mainTexture = moneyTex[ms3];
		
		menuRoot.Find("ALL/Special Hydrangea_remaining game currency/score_number_x_5").renderer.material.mainTexture = moneyTex[ms4];
		
	}
	private void updateArrow() {
		
		// Shows both arrows, then hides the left one on page 1 and the right one on page 5.
		// Colliders are toggled only when present, so a hidden arrow can't be tapped.
		leftArrowMenu.renderer.enabled = true;
		
		if( leftArrowMenu.collider ) { 
			leftArrowMenu.collider.enabled = true;
		}
		
		rightArrowMenu.renderer.enabled = true;
		
		if( rightArrowMenu.collider ) {
			rightArrowMenu.collider.enabled = true;
		}
		
		if( curPage == 1 ) {
			
			leftArrowMenu.renderer.enabled = false;
		
			if( leftArrowMenu.collider ) { 
				leftArrowMenu.collider.enabled = false;
			}
			
		}
		
		if( curPage == 5 ) {
			
			rightArrowMenu.renderer.enabled = false;
		
			if( rightArrowMenu.collider ) {
				rightArrowMenu.collider.enabled = false;
			}
			
		}
		
	}
	/// <summary>
	/// Redraws the four slots of curPage from the global ball arrays; slots whose index is 18 or
	/// more are blanked.
	/// </summary>
	private void updateBall() {
		
		// First ball index on the page; for example, page 5 starts at 16 and shows indices 16 and
		// 17 only.
		int start = (curPage-1)*4;
		
		for( int i=0; i<menuList.Count; i++ ) {
			
			GameObject menuObj = menuList[i] as GameObject;
			
			int index = start + i;
			
			if( index < 18 ) {
				
				// Name
				menuObj.transform.parent.Find("text_ballname1_1").renderer.enabled = true;
				
				menuObj.transform.parent.Find("text_ballname1_1").renderer.material.mainTexture = ballTex[index];
				// For any language other than 1, each slot position gets its own fixed name
				// position and scale; for language 1 the transforms are left as they are.
				if( BOW_GlobalProcess.g_Language != 1 ) {
					
					if( i == 0 ) {
						
						menuObj.transform.parent.Find("text_ballname1_1").transform.localPosition = new Vector3(-15.92276f, 3.7f, -2.484825f);
						menuObj.transform.parent.Find("text_ballname1_1").transform.localScale = new Vector3(-0.95f, 1.2f, 0.2935877f);
						
					}
					else if( i == 1 ) {
						
						menuObj.transform.parent.Find("text_ballname1_1").transform.localPosition = new Vector3(4.604576f, 4.807185f, 2.367321f);
						menuObj.transform.parent.Find("text_ballname1_1").transform.localScale = new Vector3(-0.95f, 1.2f, 0.2935877f);
						
					}
					else if( i == 2 ) {
					
						menuObj.transform.parent.Find("text_ballname1_1").transform.localPosition = new Vector3(10.65415f, 0.4725171f, -0.2720833f);
						menuObj.transform.parent.Find("text_ballname1_1").transform.localScale = new Vector3(-0.99f, 1.3f, 0.2935877f);					
					}
					else {
						menuObj.transform.parent.Find("text_ballname1_1").transform.localPosition = new Vector3(7.131456f, 0.7316274f, -0.4654427f);
						menuObj.transform.parent.Find("text_ballname1_1").transform.localScale = new Vector3(-0.95f, 1.2f, 0.2935877f);					
					}	
				
				}
				
				// Icon
				menuObj.transform.parent.Find("he white man model").renderer.enabled = true;
				
				menuObj.transform.parent.Find("he white man model").renderer.material.mainTexture = iconTex[index];

				// All four markers are cleared first, so a slot that showed a marker on an earlier
				// page does not keep it.
				menuObj.transform.parent.Find("DisLab/DisLab_100").renderer.enabled = false;
				menuObj.transform.parent.Find("DisLab/DisLab_200").renderer.enabled = false;
				menuObj.transform.parent.Find("DisLab/DisLab_300").renderer.enabled = false;
				menuObj.transform.parent.Find("DisLab/DisLab_new").renderer.enabled = false;
				
				if( index == 1 ) {
					menuObj.transform.parent.Find("DisLab/DisLab_new").renderer.enabled = true;
					
				}				

				if( index == 15 ) {
					
					menuObj.transform.parent.Find("DisLab/DisLab_100").renderer.enabled = true;
					
				}
												
				if( index == 16 ) {
					
					menuObj.transform.parent.Find("DisLab/DisLab_200").renderer.enabled = true;
					
				}	
				
				if( index == 17 ) {
					
					menuObj.transform.parent.Find("DisLab/DisLab_300").renderer.enabled = true;
					
				}
				
				// The lock is hidden only for value 1; any other value shows it.
				if( BOW_GlobalProcess.g_BallVal[index] == 1 ) {
				
					menuObj.transform.parent.Find("he white man model_lock").renderer.enabled = false;
				
				} 
				else {
				
					menuObj.transform.parent.Find("he white man model_lock").renderer.enabled = true;
				
				}

				// Runs only once for the armed ball, and only when its slot is on the drawn page,
				// moving fireUnlock from 1 to 2.
				if( fireUnlock == 1 && index == fireIndex ) {
					
					fireUnlock = 2;
					
					firePos = menuObj.transform.parent.Find("he white man model_lock").position;
					
				}

				if( BOW_GlobalProcess.g_BallVal[index] == 0 ) {
					
					menuObj.transform.parent.Find("Label3").gameObject.SetActiveRecursively(true);
					
					int money = BOW_GlobalProcess.g_BallMoney[index];
					
					// Clamped to three digits; for example, 250 shows as 2,5,0.
					if( money > 999 ) {
						
						money = 999;
						
					}
					
					int ms0 = money/100;
					
					int ms1 = (money%100)/10;
					int ms2 = (money%100)%10;
					
					menuObj.transform.parent.Find("Label3/1").renderer.material.mainTexture = moneyTex[ms0];
					menuObj.transform.parent.Find("Label3/2").renderer.material.mainTexture = moneyTex[ms1];
					menuObj.transform.parent.Find("Label3/3").renderer.material.mainTexture = moneyTex[ms2];
					
				}
				else {
					
					menuObj.transform.parent.Find("Label3").gameObject.SetActiveRecursively(false);
					
				}
				
				// BUY
				menuObj.transform.parent.Find("Buttion_buy").renderer.enabled = true;
				
				// The button texture follows g_BallVal; the checks below then replace it with
				// stateTex[3] for the ball equipped by the active player.
				if( BOW_GlobalProcess.g_BallVal[index] == 0 ) {
					
					menuObj.transform.parent.Find("Buttion_buy").renderer.material.mainTexture = stateTex[0];
					
				}
				else if( BOW_GlobalProcess.g_BallVal[index] == 1 ) {
					
					menuObj.transform.parent.Find("Buttion_buy").renderer.material.mainTexture = stateTex[1];
					
				}
				else if( BOW_GlobalProcess.g_BallVal[index] == 2 ) {
					
					menuObj.transform.parent.Find("Buttion_buy").renderer.material.mainTexture = stateTex[2];
					
				}
				
				// Store types 0 and 1 mark the 1P ball and type 2 marks the 2P ball; Game1PBall
				// and Game2PBall are 1-based, hence index+1.
				if( BOW_GameProcess.Game1PBall == (index+1) ) {
					
					if( BOW_GlobalProcess.g_StoreType == 0 || BOW_GlobalProcess.g_StoreType == 1 ) {
						
						menuObj.transform.parent.Find("Buttion_buy").renderer.material.mainTexture = stateTex[3];
						
					}
					
				}
				
				if( BOW_GameProcess.Game2PBall == (index+1) && BOW_GlobalProcess.g_StoreType == 2 ) {
					
					menuObj.transform.parent.Find("Buttion_buy").renderer.material.mainTexture = stateTex[3];
					
				}
				
			}
			else {			

				// DIS
				menuObj.transform.parent.Find("DisLab/DisLab_100").renderer.enabled = false;
				menuObj.transform.parent.Find("DisLab/DisLab_200").renderer.enabled = false;
				menuObj.transform.parent.Find("DisLab/DisLab_300").renderer.enabled = false;
				menuObj.transform.parent.Find("DisLab/DisLab_new").renderer.enabled = false;
				
				// BUY
				menuObj.transform.parent.Find("Buttion_buy").renderer.enabled = false;

				// Name
				menuObj.transform.parent.Find("text_ballname1_1").renderer.enabled = false;

				// Icon
				menuObj.transform.parent.Find("he white man model").renderer.enabled = false;

				menuObj.transform.parent.Find("he white man model_lock").renderer.enabled = false;
				
				// Label
				menuObj.transform.parent.Find("Label3").gameObject.SetActiveRecursively(false);
				
			}
			
		}
		
	}
	/// <summary>
	/// Pages outside 1 to 5 are ignored. first=true lands on slot 0, used for moving forward, and
	/// false lands on slot 3, used for moving back.
	/// </summary>
	private void changePage( int page, bool first ) {
		
		if( page < 1 ) {
			
			return;
			
		}
		
		if( page > 5 ) {
			
			return;
			
		}
		
		curPage = page;
		
		if( first )
			menuIndex = 0;
		else
			menuIndex = 3;
		
		GameObject hitMenu = menuList[menuIndex] as GameObject;
		
		// The old slot is deactivated before the new one is activated; activation reads the
		// updated curPage and menuIndex to choose the preview ball.
		notifyMenuState( curHilightMenu, BOW_MenuState.DisActive, 0 );
		notifyMenuState( hitMenu, BOW_MenuState.Active, 0 );
		
		curHilightMenu = hitMenu;
		
		updateBall();
		updateArrow();
		
	}
	private void onMenuMove( int row ) {
		
		// Debounce: moves that arrive before lastMoveTime are dropped without sound.
		if( Time.time < lastMoveTime ) {
			
			return;
			
		}
		
		lastMoveTime = Time.time + moveDelayTime;
		
		BOW_SoundProcess.PlaySound("MenuMove");
		
		if( isSecondMenu ) {
			
			// Wraps around the button row; with 3 buttons, 0 is back, 1 is start and 2 is
			// recharge, and with 2 buttons, 0 is back and 1 is recharge.
			secondMenuIndex += row;
			
			if( secondMenuIndex < 0 )
				secondMenuIndex = secondMenuCount-1;
			
			if( secondMenuIndex >= secondMenuCount )
				secondMenuIndex = 0;
			
			backButtonMenu.GetComponent<BOW_MenuObject>().setMenuState(BOW_MenuState.DisActive, 0);
			okButtonMenu.GetComponent<BOW_MenuObject>().setMenuState( BOW_MenuState.DisActive, 0 );
			startButtonMenu.GetComponent<BOW_MenuObject>().setMenuState( BOW_MenuState.DisActive, 0 );
			
			if( secondMenuCount == 3 ) {
			
				if( secondMenuIndex == 0 ) {
					
					backButtonMenu.GetComponent<BOW_MenuObject>().setMenuState(BOW_MenuState.Active, 0);
					
				}
				else if( secondMenuIndex == 1 ) {
					
					startButtonMenu.GetComponent<BOW_MenuObject>().setMenuState(BOW_MenuState.Active, 0);
					
				}
				else if( secondMenuIndex == 2 ) {
					
					okButtonMenu.GetComponent<BOW_MenuObject>().setMenuState(BOW_MenuState.Active, 0);
					
				}
			
			}
			else {
				
				if( secondMenuIndex == 0 ) {
					
					backButtonMenu.GetComponent<BOW_MenuObject>().setMenuState(BOW_MenuState.Active, 0);
					
				}
				else if( secondMenuIndex == 1 ) {
					
					okButtonMenu.GetComponent<BOW_MenuObject>().setMenuState(BOW_MenuState.Active, 0);
					
				}
				
			}
			
			
		}
		else {
		
			if( menuList.Count == 0 )
				return;
			
			// Steps past the first or last slot turn the page unless already at page 1 or 5. For
			// example, slot 3 with row 1 gives next 4, which opens the next page at slot 0.
			int move = row%(menuList.Count);
			
			int next = menuIndex+move;
			
			if( next < 0 ) {
				
				if( curPage == 1 )
					return;
			
				changePage( curPage-1, false );
				
				return;
				
			}
			
			if( next > menuList.Count-1 ) {
				
				if( curPage == 5 )
					return;
				
				changePage( curPage+1, true );
				
				return;
				
			}
			
			menuIndex = next;
			
			GameObject hitMenu = menuList[menuIndex] as GameObject;
			
			notifyMenuState( curHilightMenu, BOW_MenuState.DisActive, 0 );
			notifyMenuState( hitMenu, BOW_MenuState.Active, 0 );
			
			curHilightMenu = hitMenu;
			
		}
		
	}
	private void notifyMenuState( GameObject hitMenu, BOW_MenuState state, int index ) {
		
		if( state == BOW_MenuState.Active ) {
			
			// Store type 0 uses the same marker texture as type 1.
			int typeIndex = BOW_GlobalProcess.g_StoreType;
			
			if( typeIndex == 0 )
				typeIndex = 1;
			
			hitMenu.transform.parent.Find("1P").renderer.enabled = true;
			hitMenu.transform.parent.Find("1P").renderer.material.mainTexture = typeTex[typeIndex];
			
			// Every activation rebuilds the preview ball.
			changeViewBall();
			
		}
		else {
			
			hitMenu.transform.parent.Find("1P").renderer.enabled = false;

		}
		
	}
	private void changeViewBall() {
		
		// One-based ball index, so it matches the prefab naming; for example, 7 loads
		// "Bowling_07_A".
		int index = ((curPage-1)*4)+menuIndex+1;
		
		Debug.Log(index);
		
		if( viewBall ) {
			
			Destroy(viewBall);
			
		}
		
		if( index >= 1 && index <= 18 ) {
						
			menuRoot.Find("text_ballname/text_ballname").renderer.enabled = true;
			
			menuRoot.Find("text_ballname/text_ballname").renderer.material.mainTexture = adTex[index-1];
			
			viewBall = BOW_GlobalProcess.CreatePrefabObject("BOW/Ball/Bowling_"+index.ToString("00")+"_A");
			
			// The layer is copied to the prefab and all its children so they render with the same
			// layer as the placeholder.
			Component [] ballParts = viewBall.GetComponentsInChildren<Component>();
			
			foreach( Component part in ballParts ) {
				
				part.gameObject.layer = prewBall.layer;
				
			}
			
			viewBall.transform.localPosition = prewBall.transform.position;
			viewBall.transform.localRotation = Quaternion.identity;
			
			// During the intro animation the ball stays inactive and gets no effect; updateUIAnim
			// activates it and spawns the effect when the animation ends.
			if( curAnimName != string.Empty ) {
				
				viewBall.SetActiveRecursively(false);
				
			}
			else {
				
				GameObject dis = BOW_GlobalProcess.CreatePrefabObject("BOW/Effect/Displace_BowLing");
				
				dis.transform.position = prewBall.transform.position;
				dis.transform.localRotation = Quaternion.identity;
				
				dis.transform.localPosition = new Vector3(dis.transform.localPosition.x, dis.transform.localPosition.y, -0.2f);
				
				Component [] disList = dis.GetComponentsInChildren<Component>();
				
				foreach( Component disObj in disList ) {
					
					disObj.gameObject.layer = prewBall.layer;
					
				}
				
			}
			
		}
		else {
			
			// An empty slot on page 5 hides the ball name and leaves no preview, since the old one
			// was already destroyed.
			menuRoot.Find("text_ballname/text_ballname").renderer.enabled = false;
			
		}
		
	}
	/// <summary>
	/// Turns a tapped slot into a relative move from -3 to 3, so it shares onMenuMove's debounce,
	/// sound and highlight path and never changes page. A tapped object that is not a slot does
	/// nothing.
	/// </summary>
	private void moveToMenu( GameObject menu ) {
		
		if( curHilightMenu == menu ) {
			
			return;
			
		}
		
		for( int i=0; i<menuList.Count; i++ ) {
			
			if( menuIndex == i ) {
				
				continue;
				
			}
			
			GameObject hitMenu = menuList[i] as GameObject;
			
			if( hitMenu == menu ) {
				
				onMenuMove(i-menuIndex);
				
				return;
				
			}
			
		}
		
	}
	private void checkTouchInput() {
		
		if( !uiCamera )
			return;
		
		if( BOW_GlobalProcess.IsFingerDown() == true ) {

			// Raycasts from the UI camera. Arrows and buttons act directly whatever the focus
			// level; any other hit returns focus to the slots first.
			Ray ray = uiCamera.camera.ScreenPointToRay(BOW_GlobalProcess.GetFingerPosition());
			RaycastHit hit ;
						
			if( Physics.Raycast( ray, out hit, Mathf.Infinity ) ) {
				
				GameObject hitMenu = hit.transform.gameObject;
				
				if( hitMenu == leftArrowMenu ) {
					
					BOW_SoundProcess.PlaySound("MenuMove");
					
					changePage( curPage-1, false );
					
				}				
				else if( hitMenu == rightArrowMenu ) {
				
					BOW_SoundProcess.PlaySound("MenuMove");
					
					changePage( curPage+1, true );
					
				}							
				else if( hitMenu == backButtonMenu ) {
					
					onMenuEsc();
					
				}				
				else if( hitMenu == okButtonMenu ) {
				
					onRecharge();
					
				}			
				else if( hitMenu == startButtonMenu ) {
				
					onStart();
					
				}
				else {
					
					// Focus returns to the slots before the select check, so tapping the
					// highlighted slot acts on the ball rather than on a button.
					if( isSecondMenu ) {
						
						changeFirstMenu();
						
					}
					
					if( curHilightMenu != hitMenu ) {
						
						moveToMenu(hitMenu);
						
					}
					else {
						
						onMenuSelect();
						
					}
					
				}
				
				
			} // hit
			
		} // Input
		
	}
	private void playMenuAnim( Transform menu, string animName, float speed, bool mid, WrapMode mode ) {
		
		// Speed 0 is ignored. A negative speed starts from the end so the clip plays backward.
		if( speed == 0 )
			return;
		
		AnimationState state = menu.animation[animName];
		
		if( state ) {
			
			state.speed = speed;
			
			state.wrapMode = mode;
		
			if( speed < 0 ) {
				
				state.time = state.length;
				
			}
			else {
				
				state.time = 0;
				
			}
				
			float abSpeed = Mathf.Abs(state.speed);
			
			curAnimMenu = menu;
			curAnimName = animName;
			// Duration in seconds at this speed; for example, a 2-second clip at 1.2 gives about
			// 1.67, and mid halves both the start point and this time.
			curAnimTime = state.length/abSpeed;
			
			if( mid ) {
				
				state.time = state.length/2f;
				
				curAnimTime /= 2f;
				
			}
			
			menu.animation.Play(animName);
			
			
		}
		else {
			
			Debug.Log("Can not found anim: "+animName);
			
		}
		
	}
	private void updateUIAnim() {
		
		// Polls the clip each frame; when it stops, the menu state clears and the preview and
		// effects are revealed.
		if( !curAnimMenu.animation.IsPlaying(curAnimName) ) {
			
			curAnimName = string.Empty;
			curAnimTime = 0;
			curAnimMenu = null;
			
			// clear
			BOW_GlobalProcess.ClearFifoMessage();
		
			// view
			menuRoot.Find("text_ballname/text_ballname").renderer.enabled = true;
			viewBall.SetActiveRecursively(true);
			
			GameObject dis = BOW_GlobalProcess.CreatePrefabObject("BOW/Effect/Displace_BowLing");
			
			dis.transform.position = prewBall.transform.position;
			dis.transform.localRotation = Quaternion.identity;
			
			dis.transform.localPosition = new Vector3(dis.transform.localPosition.x, dis.transform.localPosition.y, -0.2f);
			
			Component [] disList = dis.GetComponentsInChildren<Component>();
			
			foreach( Component disObj in disList ) {
				
				disObj.gameObject.layer = prewBall.layer;
				
			}
			
			// Spawns the unlock effect at the lock position captured by updateBall.
			if( fireUnlock == 2 ) {
				
				GameObject fire = BOW_GlobalProcess.CreatePrefabObject("BOW/Effect/unlock");
				
				fire.transform.position = firePos;
				
			}
			
			updateArrow();
			
		}
		
	}
	private void checkFifoMenu() {
		
		// Reads one message string. Only the first matching key in this order is handled; Up and
		// Down switch focus between the slots and the button row.
		string msg = BOW_GlobalProcess.GetFifoMsg(true);
		
		if( msg.IndexOf("Left:Down") >= 0 ) {
			
			onMenuMove(-1);
			
		}
		else if( msg.IndexOf("Right:Down") >= 0 ) {
			
			onMenuMove(1);
			
		}
		else if( msg.IndexOf("Up:Down") >= 0 ) {
		
			changeFirstMenu();

		}
		else if( msg.IndexOf("Down:Down") >= 0 ) {

			changeSecondMenu();

		}
		else if( msg.IndexOf("Back:Down") >= 0 ) {
			
			onMenuEsc();
			
		}
		else if( msg.IndexOf("Enter:Down") >= 0 ) {
			
			onMenuSelect();
			
		}
		
		
	}
	/// <summary>
	/// Hides the slot marker and moves focus to the buttons, defaulting to start when it is shown
	/// and to back otherwise.
	/// </summary>
	private void changeSecondMenu() {
		
		curHilightMenu.transform.parent.Find("1P").renderer.enabled = false;
		
		isSecondMenu = true;
		
		backButtonMenu.GetComponent<BOW_MenuObject>().setMenuState(BOW_MenuState.DisActive, 0);
		okButtonMenu.GetComponent<BOW_MenuObject>().setMenuState( BOW_MenuState.DisActive, 0 );
		startButtonMenu.GetComponent<BOW_MenuObject>().setMenuState( BOW_MenuState.DisActive, 0 );
		
		if( secondMenuCount == 3 ) {
		
			secondMenuIndex = 1;
			
			startButtonMenu.GetComponent<BOW_MenuObject>().setMenuState(BOW_MenuState.Active, 0);
		
		}
		else {
			
			secondMenuIndex = 0;
			
			backButtonMenu.GetComponent<BOW_MenuObject>().setMenuState(BOW_MenuState.Active, 0);
			
		}
		
	}
	/// <summary>
	/// Restores the slot marker and clears every button highlight.
	/// </summary>
	private void changeFirstMenu() {
		
		curHilightMenu.transform.parent.Find("1P").renderer.enabled = true;
		
		isSecondMenu = false;
		
		backButtonMenu.GetComponent<BOW_MenuObject>().setMenuState(BOW_MenuState.DisActive, 0);
		okButtonMenu.GetComponent<BOW_MenuObject>().setMenuState( BOW_MenuState.DisActive, 0 );
		startButtonMenu.GetComponent<BOW_MenuObject>().setMenuState( BOW_MenuState.DisActive, 0 );
			
	}
	private void onMenuEsc() {
		
		BOW_SoundProcess.PlaySound("MenuMove");
		
		// Store types other than 0, 1 and 2 leave nextSceneName empty, so back has no effect.
		if( BOW_GlobalProcess.g_StoreType == 0 ) {
			
			nextSceneName = "BOW_MainMenu";
			
		}
		else if( BOW_GlobalProcess.g_StoreType == 1 ) {
			
			nextSceneName = "BOW_Hand1PMenu";
			
		}
		else if( BOW_GlobalProcess.g_StoreType == 2 ) {
			
			nextSceneName = "BOW_Hand2PMenu";
			
		}
		
	}
	private void onRecharge() {
		
		BOW_SoundProcess.PlaySound("MenuSelect");
		
		BOW_AddMoneyMenuProcess.EnterIndex = 0;
		BOW_AddMoneyMenuProcess.EnterSelf = true;
		
		nextSceneName = "BOW_AddMoneyMenu";
		
	}
	private void onStart() {
		
		BOW_SoundProcess.PlaySound("MenuSelect");
		
		// Loads the game level at once, without going through nextSceneName.
		BOW_GlobalProcess.LoadGameLevel();
				
	}
	private void onMenuSelect() {
		
		if( isSecondMenu ) {
			
			// Uses the same index-to-button mapping as onMenuMove.
			if( secondMenuCount == 3 ) {
			
				if( secondMenuIndex == 0 ) {
					
					onMenuEsc();
					
				}
				else if( secondMenuIndex == 1 ) {
				
					onStart();
					
				}
				else if( secondMenuIndex == 2 ) {
					
					onRecharge();
					
				}
				
			}
			else {
				
				if( secondMenuIndex == 0 ) {
					
					onMenuEsc();
					
				}
				else if( secondMenuIndex == 1 ) {
					
					onRecharge();
					
				}
				
			}
			
		}
		else {
		
			BOW_SoundProcess.PlaySound("MenuSelect");

			int index = ((curPage-1)*4)+menuIndex+1;
			
			// A tap on an empty slot on page 5 gives index 19 or 20, which is ignored here.
			if( index < 1 || index > 18 ) {
				
				return;
				
			}
			
			// Choosing the already-equipped ball again proceeds: for store type 1, single mode
			// starts the game and otherwise the 2P character menu opens; for store type 2, the
			// game starts.
			if( BOW_GlobalProcess.g_StoreType == 1 && BOW_GameProcess.Game1PBall == index ) {
				
				if( BOW_GameProcess.IsSingleMode ) {
				
					BOW_GlobalProcess.LoadGameLevel();
					
				}
				else {
					
					nextSceneName = "BOW_Character2PMenu";
					
				}
				
			}
			else if( BOW_GlobalProcess.g_StoreType == 2 && BOW_GameProcess.Game2PBall == index ) {
			
				BOW_GlobalProcess.LoadGameLevel();
				
			}
			else {
				
				if( BOW_GlobalProcess.g_BallVal[index-1] == 0 ) {
					
					// Buying is possible only when shopping is enabled.
					if( !BOW_GlobalProcess.g_UseShopping ) {
						return;
					}
					
					// check money
					if( BOW_GlobalProcess.g_Money - BOW_GlobalProcess.g_BallMoney[index-1] < 0 ) {
						
						// add
						BOW_AddMoneyMenuProcess.EnterIndex = 0;
						BOW_AddMoneyMenuProcess.EnterSelf = false;
						
						nextSceneName = "BOW_AddMoneyMenu";
											
					}
					else {
						
						BOW_BallBuyMenuProcess.BuyIndex = index-1;
						
						nextSceneName = "BOW_BallBuyMenu";
						
					}
					
				}
				else if( BOW_GlobalProcess.g_BallVal[index-1] == 1 ) {
					
					// Equipping stores the 1-based index, redraws so the stateTex[3] mark moves,
					// and saves; a g_BallVal of 2 matches no branch and does nothing.
					if( BOW_GlobalProcess.g_StoreType == 0 || BOW_GlobalProcess.g_StoreType == 1 ) {
						
						BOW_GameProcess.Game1PBall = index;
						updateBall();
						
						BOW_GlobalProcess.SavePlayerData();
						
					}						
					if( BOW_GlobalProcess.g_StoreType == 2 ) {
						
						BOW_GameProcess.Game2PBall = index;
						updateBall();
						
						BOW_GlobalProcess.SavePlayerData();
						
					}
					
				}
				
				
				
			}
		
		}
		
	}
	
}
