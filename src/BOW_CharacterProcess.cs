/*
 * Runs a character-pick screen where player 1 and, outside single mode, player 2 each move a
 * highlight over the same two entries and confirm one. Each frame, Update first waits for any
 * running menu animation, then performs a queued scene change, then reads touch and FIFO input.
 * The touch and FIFO paths both end in the shared move, select and escape handlers. A move places
 * the Jack2 or LILI2 marker on the highlighted entry, and confirming stores the pick in
 * BOW_GameProcess. The game level loads once every needed player has confirmed.
 */
using UnityEngine;
using System.Collections;

public class BOW_CharacterProcess : MonoBehaviour {
	
	// Public Variable
	public Transform uiCamera;
	public Transform menuRoot;
	
	// Local Variable
	private string nextSceneName = string.Empty;
	/// <summary>
	/// Name of the clip still playing. While it is non-empty, Update only polls it, so all input
	/// waits.
	/// </summary>
	private string curAnimName = string.Empty;
	private float menuAnimSpeed = 0.9f;
	/// <summary>
	/// Selectable entries for player 1, in the order that menuIndex counts. initMenu fills it with
	/// the Jack and LILI entries.
	/// </summary>
	private ArrayList menuList = new ArrayList();
	private int menuIndex;
	/// <summary>
	/// Earliest time onMenuMove will act again. It is set to the time of the last move plus
	/// moveDelayTime.
	/// </summary>
	private float lastMoveTime;
	private float moveDelayTime;
	private GameObject curHilightMenu;
	private Transform curAnimMenu;
	private float curAnimTime;	
	
	/// <summary>
	/// Holds the same two entry objects as menuList, so both players pick from one set with
	/// separate indices.
	/// </summary>
	private ArrayList menuList2P = new ArrayList();
	private int menuIndex2P;
	private GameObject curHilightMenu2P;
	
	private GameObject backButtonMenu;
	
	/// <summary>
	/// Set when a player confirms and cleared by that player's escape. While it is set, that
	/// player's moves are ignored. Outside single mode the level loads only when both flags are
	/// set.
	/// </summary>
	private bool is1P_OK;
	private bool is2P_OK;
	
	private bool testKeyBoard;

	#region - Unity Function -
	
	private void Awake () {
		BOW_GlobalProcess.InitGlobal();
		
		// Init all menu
		initMenu();
	}
	
	private void Start () {
		BOW_SoundProcess.PlayMusic("MainMenu");
		BOW_GlobalProcess.SetFifoScene(1, 1);
		BOW_GlobalProcess.SetFifoScene(2, 1);
		// Drops input queued before this screen so it can't act on the new menu.
		BOW_GlobalProcess.ClearFifoMessage();
		BOW_LoadingProcess.LoadingClear();
		
		// Animation
		playMenuAnim(menuRoot.Find("return"), "return_01", menuAnimSpeed, false, WrapMode.Once);
		
		// Character 	
		menuRoot.Find("Jack").animation.Play();
		menuRoot.Find("Jack2").animation.Play();
		menuRoot.Find("LILI").animation.Play();
		menuRoot.Find("LILI2").animation.Play();
	}

	private void Update () {
		
		#region - Animation -
		
		// Runs first so no scene change or input is handled while a menu animation plays.
		if (curAnimName != string.Empty)
		{
			updateUIAnim();			
			return;
		}
		
		#endregion
		
		#region - Chage Scene -
		
		// A scene name set by an escape is acted on in the frame after it is set, and the return
		// skips input for that frame.
		if ( nextSceneName != string.Empty )
		{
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
		
		#endregion
		
		#region - Touch -
				
		if (BOW_GlobalProcess.g_UseTouchMenu)
		{
			checkTouchInput();
		}
		
		#endregion
		
		// Input
		checkFifoMenu();
	}
	
	#endregion
	
	#region - Menu -
	
	private void initMenu()
	{
		menuList.Clear();
		menuList.Add(menuRoot.Find("Jack/Jack").gameObject);
		menuList.Add(menuRoot.Find("LILI/LILI").gameObject);
		menuIndex = 0;
		// Player 1 starts on the Jack entry at index 0. Notifying Active moves the Jack2 marker
		// onto it.
		curHilightMenu = menuList[menuIndex] as GameObject;
		notifyMenuState(curHilightMenu, BOW_MenuState.Active, 0);
		
		if (BOW_GameProcess.IsSingleMode)
		{
			// Single mode hides the second player's marker and leaves menuList2P empty, so
			// onMenuMove2P returns early.
			menuRoot.Find("LILI2").gameObject.SetActiveRecursively(false);
		}
		else
		{
			menuList2P.Clear();
			menuList2P.Add(menuRoot.Find("Jack/Jack").gameObject);
			menuList2P.Add(menuRoot.Find("LILI/LILI").gameObject);			
			// Player 2 starts on the other entry, index 1, so the two markers begin apart.
			menuIndex2P = 1;
			curHilightMenu2P = menuList2P[menuIndex2P] as GameObject;
			notifyMenuState(curHilightMenu2P, BOW_MenuState.Active, 1);
		}
		
		backButtonMenu = menuRoot.Find("return").gameObject;
	}
	
	private void onMenuMove(int row)
	{
		// Skips the move while still inside the move delay or after player 1 has confirmed.
		if (Time.time < lastMoveTime || is1P_OK)
		{
			return;
		}
		lastMoveTime = Time.time + moveDelayTime;
		
		BOW_SoundProcess.PlaySound("MenuMove");		
		if (menuList.Count == 0)
		{
			return;
		}
		// Wraps the index around the list. With two entries, moving -1 from index 0 gives -1,
		// which becomes 0 - 1 + 2 = 1. Moving +1 from index 1 gives 2, which becomes 1 + 1 - 2 =
		// 0.
		int menuOffset = row % menuList.Count;
		int menuValue = menuIndex + menuOffset;
		if (menuValue < 0)
		{
			menuIndex = menuIndex + menuOffset + menuList.Count;
		}
		else if (menuValue > (menuList.Count - 1))
		{
			menuIndex = menuIndex + menuOffset - menuList.Count;
		}
		else
		{
			menuIndex = menuValue;	
		}
		
		GameObject nextMenu = menuList[menuIndex] as GameObject;	
		// notifyMenuState does nothing for DisActive; only the Active call moves a marker.
		notifyMenuState(curHilightMenu, BOW_MenuState.DisActive, 0);
		notifyMenuState(nextMenu, BOW_MenuState.Active, 0);
		curHilightMenu = nextMenu;
	}
	
	private void onMenuMove2P(int row)
	{
		// Player 2 has no move delay; only a confirmed pick stops the move.
		if (is2P_OK)
		{
			return;
		}
		BOW_SoundProcess.PlaySound("MenuMove");		
		if (menuList2P.Count == 0)
		{
			return;
		}	
		int menuOffset = row % menuList2P.Count;
		int menuValue = menuIndex2P + menuOffset;
		if (menuValue < 0)
		{
			menuIndex2P = menuIndex2P + menuOffset + menuList2P.Count;
		}
		else if (menuValue > (menuList2P.Count - 1))
		{
			menuIndex2P = menuIndex2P + menuOffset - menuList2P.Count;
		}
		else
		{
			menuIndex2P = menuValue;	
		}
		
		GameObject nextMenu = menuList2P[menuIndex2P] as GameObject;	
		notifyMenuState(curHilightMenu2P, BOW_MenuState.DisActive, 1);
		notifyMenuState(nextMenu, BOW_MenuState.Active, 1);
		curHilightMenu2P = nextMenu;
	}
	
	/// <summary>
	/// Moves the player's marker, Jack2 for index 0 or LILI2 for index 1, to the x and y of the
	/// newly highlighted entry. The marker keeps its own depth.
	/// </summary>
	private void notifyMenuState(GameObject hitMenu, BOW_MenuState state, int index)
	{
		if (state == BOW_MenuState.Active)
		{
			if (index == 0)
			{
				menuRoot.Find("Jack2").position = new Vector3(hitMenu.transform.position.x, hitMenu.transform.position.y, menuRoot.Find("Jack2").position.z);
			}
			else if (index == 1)
			{
				menuRoot.Find("LILI2").position = new Vector3(hitMenu.transform.position.x, hitMenu.transform.position.y, menuRoot.Find("LILI2").position.z);
			}
		}
		else if (state == BOW_MenuState.DisActive)
		{
		}
	}
	
	/// <summary>
	/// Turns a touched entry into a relative move. With menuIndex 0 and the touched object at index
	/// 1, it calls onMenuMove(1). An object not in the list, or the current highlight, causes no
	/// move.
	/// </summary>
	private void moveToMenu(GameObject menu)
	{
		if (curHilightMenu == menu)
		{
			return;
		}
		
		for (int i = 0; i < menuList.Count; ++i)
		{
			if (menuIndex == i)
			{
				continue;
			}
			GameObject _nextMenu = menuList[i] as GameObject;
			if (_nextMenu == menu)
			{
				onMenuMove(i - menuIndex);
				break;
			}
		}
	}
	
	private void moveToMenu2P(GameObject menu)
	{
		if (curHilightMenu2P == menu)
		{
			return;
		}
		
		for (int i = 0; i < menuList2P.Count; ++i)
		{
			if (menuIndex2P == i)
			{
				continue;
			}
			GameObject _nextMenu = menuList2P[i] as GameObject;
			if (_nextMenu == menu)
			{
				onMenuMove2P(i - menuIndex2P);
				break;
			}
		}
	}
	
	#endregion
	
	#region - Touch Function -
	
	private void checkTouchInput()
	{
		if (!uiCamera)
		{
			return;
		}
		
		if ( BOW_GlobalProcess.IsFingerDown() )
		{
			Ray _ray = uiCamera.camera.ScreenPointToRay( BOW_GlobalProcess.GetFingerPosition() );
			RaycastHit _hit;
			// The ray can only hit objects with colliders, and updateUIAnim adds the entries'
			// colliders after the intro animation.
			if ( Physics.Raycast(_ray, out _hit, Mathf.Infinity) )
			{
				GameObject _hitMenu = _hit.transform.gameObject;				
				if (BOW_GameProcess.IsSingleMode)
				{
					if (_hitMenu == backButtonMenu)
					{
						onMenuEsc();	
					}				
					else if (curHilightMenu != _hitMenu)
					{
						moveToMenu(_hitMenu);
					}
					else
					{
						onMenuSelect();
					}
				}
				else
				{
					// There is no else after this check, so after escape handling the hit still
					// goes through the player checks below.
					if (_hitMenu == backButtonMenu)
					{
						onMenuEsc();
					}
					
					// Touch serves player 1 until player 1 confirms, then player 2.
					if (!is1P_OK)
					{
						if (curHilightMenu != _hitMenu)
						{
							moveToMenu(_hitMenu);
						}
						else
						{
							onMenuSelect();
						}
					}
					else if (!is2P_OK)
					{
						if (curHilightMenu2P != _hitMenu)
						{
							moveToMenu2P(_hitMenu);
						}
						else
						{
							onMenuSelect2P();
						}
					}
				}
			}
		}
	}
	
	#endregion
	
	#region - Animation -
	
	private void playMenuAnim(Transform menu, string animName, float speed, bool mid, WrapMode mode)
	{
		// Zero speed would divide by zero in the duration below, so nothing plays.
		if (speed == 0)
		{
			return;
		}
		
		AnimationState _state = menu.animation[animName];
		if (_state)
		{
			_state.speed = speed;
			_state.wrapMode = mode;
			// A negative speed plays the clip backwards, so it must start from the end.
			if (speed < 0)
			{
				_state.time = _state.length;
			}
			else
			{
				_state.time = 0;
			}
			float _realSpeed = Mathf.Abs(_state.speed);
			curAnimMenu = menu;
			curAnimName = animName;
			// Expected duration in seconds: a 2 second clip at speed 0.9 gives about 2.22 seconds.
			// With mid set, the clip starts halfway and the duration is halved.
			curAnimTime = _state.length / _realSpeed;
			if (mid)
			{
				_state.time = _state.length / 2;
				curAnimTime /= 2;
			}
			menu.animation.Play(animName);
		}
		else
		{
			Debug.Log("Can not found anim: " + animName);
		}
	}
	
	private void updateUIAnim()
	{	
		// Only ends the wait when the clip has stopped playing; curAnimTime is not checked here.
		if (!curAnimMenu.animation.IsPlaying(curAnimName))
		{				
			curAnimName = string.Empty;
			curAnimTime = 0;
			curAnimMenu = null;
			// Discards input that arrived during the animation.
			BOW_GlobalProcess.ClearFifoMessage();
			
			for (int i = 0; i < menuList.Count; ++i)
			{
				GameObject _menu = menuList[i] as GameObject;	
				// Gives each entry a collider so touch raycasts can hit it from now on.
				_menu.AddComponent<MeshCollider>();
			}	
		}
	}
	
	#endregion
	
	#region - Fifo Function -
	
	private void checkFifoMenu()
	{
		// With testKeyBoard set, player 1 reads the unprefixed FIFO message and player 2 uses the
		// A, D, J and K keys. Otherwise checkFifoMenuNew reads both players from one prefixed
		// message.
		if (testKeyBoard)
		{
			string _msg = BOW_GlobalProcess.GetFifoMsg(true);
			// The else-if chain acts on the first matching event only, so at most one player 1
			// action happens per frame. Up and left both move back; down and right move forward.
			if ( _msg.IndexOf("Left:Down") >= 0 )	{	onMenuMove(-1);		}
			else if ( _msg.IndexOf("Right:Down") >= 0 ) {	onMenuMove(1);	}
			else if ( _msg.IndexOf("Up:Down") >= 0 )	{	onMenuMove(-1);	}
			else if ( _msg.IndexOf("Down:Down") >= 0 )	{	onMenuMove(1); 	}
			else if ( _msg.IndexOf("Back:Down") >= 0 )	{	onMenuEsc();	}
			else if ( _msg.IndexOf("Enter:Down") >= 0 )	{	onMenuSelect();	}
			
			if (BOW_GameProcess.IsSingleMode)
			{
				return;
			}
			
			if (Input.GetKeyDown(KeyCode.A))	{	onMenuMove2P(-1);		}
			if (Input.GetKeyDown(KeyCode.D))	{	onMenuMove2P(1);	}
			if (Input.GetKeyDown(KeyCode.J))	{	onMenuEsc2P();	}
			if (Input.GetKeyDown(KeyCode.K))	{	onMenuSelect2P();	}
		}
		else
		{
			checkFifoMenuNew();
		}
	}
	
	private void checkFifoMenuNew()
	{
		string _msg = BOW_GlobalProcess.GetFifoMsg1P(true);
		if ( _msg.IndexOf("0:Left:Down") >= 0 )	{	onMenuMove(-1);		}
		else if ( _msg.IndexOf("0:Right:Down") >= 0 ) {	onMenuMove(1);	}
		else if ( _msg.IndexOf("0:Up:Down") >= 0 )	{	onMenuMove(-1);	}
		else if ( _msg.IndexOf("0:Down:Down") >= 0 )	{	onMenuMove(1); 	}
		else if ( _msg.IndexOf("0:Back:Down") >= 0 )	{	onMenuEsc();	}
		else if ( _msg.IndexOf("0:Enter:Down") >= 0 )	{	onMenuSelect();	}
		
		if (BOW_GameProcess.IsSingleMode)
		{
			return;
		}
		
		// Reads the same message as player 1, with the "1:" prefix selecting player 2's events.
		// This chain is separate, so both players can act in one frame.
		if ( _msg.IndexOf("1:Left:Down") >= 0 )	{	onMenuMove2P(-1);		}
		else if ( _msg.IndexOf("1:Right:Down") >= 0 ) {	onMenuMove2P(1);	}
		else if ( _msg.IndexOf("1:Up:Down") >= 0 )	{	onMenuMove2P(-1);	}
		else if ( _msg.IndexOf("1:Down:Down") >= 0 )	{	onMenuMove2P(1); 	}
		else if ( _msg.IndexOf("1:Back:Down") >= 0 )	{	onMenuEsc2P();	}
		else if ( _msg.IndexOf("1:Enter:Down") >= 0 )	{	onMenuSelect2P();	}
	}
	
	#endregion
	
	#region -Menu Action-
	
	private void onMenuEsc()
	{
		// In single mode, or when player 1 has not confirmed, escape leaves for BOW_ModeMenu.
		// Otherwise it only cancels player 1's confirmation and restarts the Jack2 animation.
		if (BOW_GameProcess.IsSingleMode)
		{
			nextSceneName = "BOW_ModeMenu";
		}
		else
		{
			if (is1P_OK)
			{
				menuRoot.Find("Jack2").animation.Play();
				is1P_OK = false;
			}
			else
			{
				nextSceneName = "BOW_ModeMenu";
			}
		}
	}
	
	private void onMenuEsc2P()
	{
		// Player 2's escape only cancels player 2's confirmation and never leaves the screen.
		menuRoot.Find("LILI2").animation.Play();
		is2P_OK = false;
	}
	
	private void onMenuSelect()
	{
		BOW_SoundProcess.PlaySound("MenuSelect");
		// Stopping the marker animation marks player 1's pick as confirmed.
		menuRoot.Find("Jack2").animation.Stop();
		is1P_OK = true;
		
		// Stores the highlighted index: 0 is the entry under Jack, 1 the entry under LILI.
		if (menuIndex == 0)
		{
			BOW_GameProcess.Game1P = 0;
		}
		else if (menuIndex == 1)
		{
			BOW_GameProcess.Game1P = 1;
		}
		
		// The second player to confirm triggers the level load. A lone confirmation outside single
		// mode just waits.
		if (BOW_GameProcess.IsSingleMode)
		{
			BOW_GlobalProcess.LoadGameLevel();
		}
		else
		{
			if (is2P_OK)
			{
				BOW_GlobalProcess.LoadGameLevel();
			}
		}
	}
	
	private void onMenuSelect2P()
	{
		BOW_SoundProcess.PlaySound("MenuSelect");
		menuRoot.Find("LILI2").animation.Stop();
		is2P_OK = true;
		
		if (menuIndex2P == 0)
		{
			BOW_GameProcess.Game2P = 0;
		}
		else if (menuIndex2P == 1)
		{
			BOW_GameProcess.Game2P = 1;
		}		
		
		// Loads only if player 1 already confirmed; otherwise onMenuSelect loads when player 1
		// confirms.
		if (is1P_OK)
		{
			BOW_GlobalProcess.LoadGameLevel();
		}
	}
	
	#endregion
}
