/*
 * Shows a one-entry menu for the first device. After an intro animation, it draws that device's QR
 * texture while its status is enDSAttending. Any confirm or escape returns to the main menu.
 * Update checks, in order, the running animation, a queued scene change, touch input and then FIFO
 * input.
 */
using UnityEngine;
using System.Collections;

public class BOW_Device1PMenuProcess : MonoBehaviour {
	
	// Public Variable
	public Transform uiCamera;
	public Transform menuRoot;
	
	// Local Variable
	private string nextSceneName = string.Empty;
	/// <summary>
	/// While this is non-empty, Update only polls the clip and OnGUI draws nothing.
	/// </summary>
	private string curAnimName = string.Empty;
	private float menuAnimSpeed = 1.0f;
	private ArrayList menuList = new ArrayList();
	private int menuIndex;
	private float lastMoveTime;
	private float moveDelayTime;
	private GameObject curHilightMenu;
	private Transform curAnimMenu;
	private float curAnimTime;	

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
		BOW_GlobalProcess.ClearFifoMessage();
		BOW_LoadingProcess.LoadingClear();
		// Starts the intro clip on the menu's only entry. When the clip ends, input resumes and
		// the entry gets its collider.
		playMenuAnim(menuRoot.Find("Buttion_primary menu"), "Buttion_primary menu_01", menuAnimSpeed, false, WrapMode.Once);
	}

	private void Update () {
		
		#region - Animation -
		
		if (curAnimName != string.Empty)
		{
			updateUIAnim();			
			return;
		}
		
		#endregion
		
		#region - Chage Scene -
		
		if ( nextSceneName != string.Empty )
		{
			// BOW_MainMenu is reached through ReturnMainMenu rather than ChangeLevel.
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
	
	private void OnGUI()
	{
		// Hides the QR image while the intro animation runs.
		if (curAnimName != string.Empty)
		{
			return;
		}
		
		GUI.depth = 1;
		// One percent of the screen in each direction. The square uses the width for both sides,
		// so at 1280 by 720 the image is 204.8 pixels square at x 691.2, y 280.8.
		float _w = Screen.width / 100.0f;
		float _h = Screen.height / 100.0f;
		
		if (BOW_GameFifo.Devices[0].Status == enumDeviceStatus.enDSAttending)
		{
			if (BOW_GameFifo.Devices[0].QREncodeTexture != null)
			{
				GUI.DrawTexture(new Rect(_w * 54.0f, _h * 39.0f, _w * 16.0f, _w * 16.0f), BOW_GameFifo.Devices[0].QREncodeTexture);
			}
		}		
	}
	
	#endregion
	
	#region - Menu -
	
	private void initMenu()
	{
		menuList.Clear();
		menuList.Add(menuRoot.Find("Buttion_primary menu").gameObject);
		menuIndex = 0;
		curHilightMenu = menuList[menuIndex] as GameObject;
		notifyMenuState(curHilightMenu, BOW_MenuState.Active, 0);
		
		// Starts each entry's default animation. This is separate from the intro clip played in
		// Start.
		for (int i = 0; i < menuList.Count; ++i)
		{
			GameObject _menu = menuList[i] as GameObject;
			_menu.animation.Play();				
		}		
	}
	
	private void onMenuMove(int row)
	{
		if (Time.time < lastMoveTime)
		{
			return;
		}
		lastMoveTime = Time.time + moveDelayTime;
		
		BOW_SoundProcess.PlaySound("MenuMove");		
		if (menuList.Count == 0)
		{
			return;
		}
		// With a single entry, row % 1 is 0, so the index stays 0 whatever direction arrives.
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
		notifyMenuState(curHilightMenu, BOW_MenuState.DisActive, 0);
		notifyMenuState(nextMenu, BOW_MenuState.Active, 0);
		curHilightMenu = nextMenu;
	}
	
	/// <summary>
	/// Both branches are empty, so moves change no visuals on this screen.
	/// </summary>
	private void notifyMenuState(GameObject hitMenu, BOW_MenuState state, int index)
	{
		if (state == BOW_MenuState.Active)
		{
		}
		else if (state == BOW_MenuState.DisActive)
		{
		}
	}
	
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
			if ( Physics.Raycast(_ray, out _hit, Mathf.Infinity) )
			{
				GameObject _hitMenu = _hit.transform.gameObject;				
				// Touching the highlighted entry, which is the only entry, selects it.
				if (curHilightMenu != _hitMenu)
				{
					moveToMenu(_hitMenu);
				}
				else
				{
					onMenuSelect();
				}
			}
		}
	}
	
	#endregion
	
	#region - Animation -
	
	private void playMenuAnim(Transform menu, string animName, float speed, bool mid, WrapMode mode)
	{
		// Zero speed would divide by zero in the duration below.
		if (speed == 0)
		{
			return;
		}
		
		AnimationState _state = menu.animation[animName];
		if (_state)
		{
			_state.speed = speed;
			_state.wrapMode = mode;
			// A negative speed plays in reverse, so the clip starts at its end.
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
			// Duration is clip length over absolute speed: a 1.5 second clip at speed 1.0 waits
			// 1.5 seconds. With mid set, the clip starts halfway and the wait is halved.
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
		// Waits until the clip actually stops; curAnimTime is stored but not consulted.
		if (!curAnimMenu.animation.IsPlaying(curAnimName))
		{				
			curAnimName = string.Empty;
			curAnimTime = 0;
			curAnimMenu = null;
			// Drops input that queued during the animation.
			BOW_GlobalProcess.ClearFifoMessage();
			
			for (int i = 0; i < menuList.Count; ++i)
			{
				GameObject _menu = menuList[i] as GameObject;	
				// Colliders are only added now, so touch raycasts cannot hit the entry before the
				// intro ends.
				_menu.AddComponent<MeshCollider>();
			}	
		}
	}
	
	#endregion
	
	#region - Fifo Function -
	
	private void checkFifoMenu()
	{
		string _msg = BOW_GlobalProcess.GetFifoMsg(true);
		// The first matching event wins, so at most one action happens per frame.
		if ( _msg.IndexOf("Left:Down") >= 0 )	{	onMenuMove(-1);		}
		else if ( _msg.IndexOf("Right:Down") >= 0 ) {	onMenuMove(1);	}
		else if ( _msg.IndexOf("Up:Down") >= 0 )	{	onMenuMove(-1);	}
		else if ( _msg.IndexOf("Down:Down") >= 0 )	{	onMenuMove(1); 	}
		else if ( _msg.IndexOf("Back:Down") >= 0 )	{	onMenuEsc();	}
		else if ( _msg.IndexOf("Enter:Down") >= 0 )	{	onMenuSelect();	}
	}
	
	#endregion
	
	#region -Menu Action-
	
	private void onMenuEsc()
	{
		BOW_SoundProcess.PlaySound("MenuSelect");
		// Only sets the target; Update switches scenes on its next call.
		nextSceneName = "BOW_MainMenu";
	}
	
	private void onMenuSelect()
	{
		BOW_SoundProcess.PlaySound("MenuSelect");
		// Every branch sets the same scene.
		if (menuIndex == 0)
		{
			nextSceneName = "BOW_MainMenu";
		}
		else if (menuIndex == 1)
		{
			nextSceneName = "BOW_MainMenu";
		}		
		else if (menuIndex == 2)
		{
			nextSceneName = "BOW_MainMenu";
		}
	}
	
	#endregion
}
