/*
 * Runs an options screen for music and sound volume, resolution, quality and a two-value intro
 * setting. Input comes from touch raycasts or from queued direction messages, read at most once
 * per frame. The screen has two focus groups: five setting rows, where left and right change the
 * row's value, and three buttons, where left and right move the highlight. Up and down pass
 * between the groups at either end. Resolution, quality and intro live in static fields stored
 * through PlayerPrefs, and the volumes live on BOW_SoundProcess. Values captured at startup let
 * escape undo every change, while the done button saves them.
 */
using UnityEngine;
using System;
using System.Collections;

public class BOW_OptionMenuProcess : MonoBehaviour
{
	public Transform 		uiCamera;
	public Transform 		optionMenu;
	
	/// <summary>
	/// A non-empty name means a UI animation is running, and Update handles no input until
	/// updateUIAnim clears it.
	/// </summary>
	protected string		curAnimName		= String.Empty;
	/// <summary>
	/// Index into whichever list menuList currently refers to. Code that switches groups sets it to
	/// an index valid for the target list before calling changeMenuState, because activeMenu reads
	/// menuList[menuIndex] at once.
	/// </summary>
	protected int			menuIndex		= 0;
	/// <summary>
	/// onMenuMove ignores moves until Time.time reaches this value. With moveDelayTime at 0 it is
	/// set to the current time, so there is no throttling.
	/// </summary>
	protected float			lastMoveTime	= 0.0f;
	protected float			moveDelayTime	= 0.0f;
	
	protected GameObject	curHilightMenu	= null;
	protected Transform		curAnimMenu		= null;
	protected float			curAnimTime		= 0.0f;
	protected float			menuAnimSpeed	= 1.0f;
	
	/// <summary>
	/// True while the setting rows have focus, false while the button row has it.
	/// </summary>
	protected bool			isTypeMenu		= true;
	/// <summary>
	/// Button highlighted when focus last left the button row, restored when focus comes back.
	/// </summary>
	protected int			menuButtonIndex	= 0;
	
	/// <summary>
	/// Holds a reference to optionMenuType or optionMenuButton, not a copy, so indices into it
	/// match the active group.
	/// </summary>
	protected ArrayList		menuList			= new ArrayList();
	protected ArrayList		optionMenuType		= new ArrayList();
	protected ArrayList		optionMenuButton	= new ArrayList();

	/// <summary>
	/// X positions of a slider at volume 0 and volume 1. The max is smaller, so the slider moves
	/// toward negative x as volume rises.
	/// </summary>
	protected float			volumeMinPos		= 0.6f;
	protected float			volumeMaxPos		= -1.8f;
	protected float 		halfLength	 		= 0.0f;
	protected float			leftPos				= -1.41f;
	protected float			midPos				= 1.44f;
	protected float			startScale			= 1.62f;
	
	/// <summary>
	/// Slider being dragged; checkTouchInput moves it while this is non-null and clears it on
	/// finger up.
	/// </summary>
	protected GameObject	mouseDownButton		= null;
	protected float			offSetX				= 0.0f;
	
	protected string		menuMoveSound		= "MenuMove";
	protected string		menuSelectSound		= "MenuSelect";
	
	/// <summary>
	/// Snapshot taken at the end of initMenu; onMenuEsc restores these values.
	/// </summary>
	protected int			lastResolution		= 0;
	protected int			lastQuality			= 0;
	protected int			lastIntro			= 0;
	protected float			lastMusic			= 0.0f;
	protected float			lastSound			= 0.0f;

	/// <summary>
	/// Defaults are used when PlayerPrefs has no stored key, and by the restore-defaults button.
	/// </summary>
	public static int 		defultResolution	= (int)BOW_GlobalProcess.BOW_RESOLUTION.Middle;
	public static int 		defultQuality		= (int)BOW_GlobalProcess.BOW_QUALITY.Nice;
	public static int 		defultIntro			= 0;
	
	/// <summary>
	/// Static, so the current choices outlive this component and are shared by all code that reads
	/// them.
	/// </summary>
	public static int 		curResolution		= defultResolution;
	public static int 		curQuality			= defultQuality;
	public static int 		curIntro			= defultIntro;
	

	/// <summary>
	/// Stores only the three static settings; volumes are saved separately through
	/// BOW_SoundProcess.SaveConfig when done is pressed.
	/// </summary>
	public static void SaveOpition()
	{
		PlayerPrefs.SetInt("BOW_ResolutionVal", curResolution);
		PlayerPrefs.SetInt("BOW_QualityVal", curQuality);
		PlayerPrefs.SetInt("BOW_IntroVal", curIntro);
	}
	
	/// <summary>
	/// Each value falls back to its default when its key has never been saved.
	/// </summary>
	public static void LoadOpition()
	{
		curResolution = PlayerPrefs.GetInt("BOW_ResolutionVal", defultResolution);
		curQuality = PlayerPrefs.GetInt("BOW_QualityVal", defultQuality);
		curIntro = PlayerPrefs.GetInt("BOW_IntroVal", defultIntro);
	}


	void Awake () 
	{
		BOW_GlobalProcess.InitGlobal();
		// initMenu must run before changeMenuState, since activeMenu indexes the lists that
		// initMenu fills. focus then starts on the setting rows at index 0.
		initMenu();
		changeMenuState(true);
		return;
	}


	// Use this for initialization
	void Start () 
	{
		BOW_SoundProcess.PlayMusic("MainMenu");
		
		BOW_GlobalProcess.SetFifoScene(1, 1);
		BOW_GlobalProcess.SetFifoScene(2, 1);
		// Drops any messages already queued, so nothing sent before this screen opened is acted
		// on.
		BOW_GlobalProcess.ClearFifoMessage();
		
		// Playing the opening animation sets curAnimName, which blocks input until the animation
		// ends.
		playMenuAnim(optionMenu, "Bowling_UI_Game settings", menuAnimSpeed, false, WrapMode.Once);
		return;
	}
	
	
	// Update is called once per frame
	void Update () 
	{
		// Input waits while an animation runs, so presses during it are neither seen nor acted on.
		if(curAnimName != String.Empty)
		{
			updateUIAnim();
			return;
		}
		
		if(BOW_GlobalProcess.g_UseTouchMenu)
			checkTouchInput();
	
		checkFifoMenu();
		return;
	}


	protected void initMenu()
	{
		// With the fields as given, 1.44 - (-1.41) = 2.85.
		halfLength = midPos - leftPos;
		
		// The order defines menuIndex in onKeyLeft and onKeyRight: 0 music, 1 sound, 2 resolution,
		// 3 quality, 4 intro.
		optionMenuType.Clear();
		optionMenuType.Add(optionMenu.Find("Option setting/title bar 1").gameObject);
		optionMenuType.Add(optionMenu.Find("Option setting/title bar 2").gameObject);
		optionMenuType.Add(optionMenu.Find("Option setting/title bar 3").gameObject);
		optionMenuType.Add(optionMenu.Find("Option setting/title bar 4").gameObject);
		optionMenuType.Add(optionMenu.Find("Option setting/title bar 5").gameObject);
		
		// onMenuSelect depends on this order: index 0 returns, 1 restores defaults, 2 saves and
		// leaves.
		optionMenuButton.Clear();
		optionMenuButton.Add(optionMenu.Find("push-button/return").gameObject);
		optionMenuButton.Add(optionMenu.Find("push-button/Buttion_Restore default").gameObject);
		optionMenuButton.Add(optionMenu.Find("push-button/Buttion_hold").gameObject);
		
		initMusicVolumeMenu();
		initSoundVolumeMenu();
		initResolutionMenu();
		initQualityMenu();
		initIntroMenu();		
		
		// Taken after the init calls, so it records the values shown when the screen opened.
		lastResolution = curResolution;
		lastQuality = curQuality;
		lastIntro = curIntro;
		lastMusic = BOW_SoundProcess.m_fMusicVolume;
		lastSound = BOW_SoundProcess.m_fSoundVolume;
		return;
	}

	
	protected void initMusicVolumeMenu()
	{
		Transform menuObj = optionMenu.Find("Option setting/bowling bowl_1");
		Vector3 menuPos = menuObj.localPosition;
		// Linear map from volume 0..1 to slider x. For example, volume 0.5 gives (-1.8 - 0.6) *
		// 0.5 + 0.6 = -0.6.
		menuPos.x = (volumeMaxPos - volumeMinPos) * BOW_SoundProcess.m_fMusicVolume + volumeMinPos;
		menuObj.localPosition = menuPos;
		
		// Applies the music volume to the playing music; the sound-volume refresh below has no
		// matching call.
		BOW_SoundProcess.ChangeMusicVolume();
		return;
	}

	
	protected void initSoundVolumeMenu()
	{
		Transform menuObj = optionMenu.Find("Option setting/bowling bowl_2");
		Vector3 menuPos = menuObj.localPosition;
		menuPos.x = (volumeMaxPos - volumeMinPos) * BOW_SoundProcess.m_fSoundVolume + volumeMinPos;
		menuObj.localPosition = menuPos;
		return;
	}
	
	
	protected void initResolutionMenu()
	{
		// The bowl for the current value is Active and the others are DisActive, so one bowl
		// lights when curResolution matches a listed value.
		notifyMenuState(optionMenu.Find("Option setting/bowling bowl_3").gameObject, (curResolution == (int)BOW_GlobalProcess.BOW_RESOLUTION.Low ? BOW_MenuState.Active : BOW_MenuState.DisActive), 0);
		notifyMenuState(optionMenu.Find("Option setting/bowling bowl_4").gameObject, (curResolution == (int)BOW_GlobalProcess.BOW_RESOLUTION.Middle ? BOW_MenuState.Active : BOW_MenuState.DisActive), 0);
		notifyMenuState(optionMenu.Find("Option setting/bowling bowl_5").gameObject, (curResolution == (int)BOW_GlobalProcess.BOW_RESOLUTION.High ? BOW_MenuState.Active : BOW_MenuState.DisActive), 0);
		return;
	}
	
	
	protected void initQualityMenu()
	{
		notifyMenuState(optionMenu.Find("Option setting/bowling bowl_6").gameObject, (curQuality == (int)BOW_GlobalProcess.BOW_QUALITY.Nice ? BOW_MenuState.Active : BOW_MenuState.DisActive), 0);
		notifyMenuState(optionMenu.Find("Option setting/bowling bowl_7").gameObject, (curQuality == (int)BOW_GlobalProcess.BOW_QUALITY.Fastest ? BOW_MenuState.Active : BOW_MenuState.DisActive), 0);
		return;
	}
	
	
	protected void initIntroMenu()
	{
		// Intro is a toggle that only takes 0 or 1, as changeIntro enforces.
		notifyMenuState(optionMenu.Find("Option setting/bowling bowl_8").gameObject, (curIntro == 0 ? BOW_MenuState.Active : BOW_MenuState.DisActive), 0);
		notifyMenuState(optionMenu.Find("Option setting/bowling bowl_9").gameObject, (curIntro == 1 ? BOW_MenuState.Active : BOW_MenuState.DisActive), 0);
		return;
	}
	
	
	/// <summary>
	/// Clears both groups before activating one, so only one group ever shows a highlight.
	/// </summary>
	protected void changeMenuState(bool typeMenu)
	{
		isTypeMenu = typeMenu;
		activeMenu(true, false);
		activeMenu(false, false);
		
		activeMenu(typeMenu, true);
		return;
	}
	
	
	protected void activeMenu(bool typeMenu, bool active)
	{
		if(typeMenu)
		{
			// Setting rows are highlighted with Render and NoRender, buttons with Active and
			// DisActive; onMenuMove uses the same pairs.
			for(int menuCount=0; menuCount<optionMenuType.Count; menuCount++){
				GameObject hitMenu = optionMenuType[menuCount] as GameObject;
				notifyMenuState(hitMenu, BOW_MenuState.NoRender, 0);
			}
			
			if(active){
				menuList = optionMenuType;
				curHilightMenu = menuList[menuIndex] as GameObject;
				notifyMenuState(curHilightMenu, BOW_MenuState.Render, 0);
			}
		}
		else
		{
			for(int menuCount=0; menuCount<optionMenuButton.Count; menuCount++){
				GameObject hitMenu = optionMenuButton[menuCount] as GameObject;
				notifyMenuState(hitMenu, BOW_MenuState.DisActive, 0);
			}
			
			if(active){
				menuList = optionMenuButton;
				curHilightMenu = menuList[menuIndex] as GameObject;
				notifyMenuState(curHilightMenu, BOW_MenuState.Active, 0);
			}
		}
		return;
	}

	
	/// <summary>
	/// row is a relative step and may be negative or larger than the list.
	/// </summary>
	protected void onMenuMove(int row)
	{
		if(Time.time < lastMoveTime)  
			return;
		
		lastMoveTime = Time.time + moveDelayTime;
		BOW_SoundProcess.PlaySound(menuMoveSound);

		// C# % keeps the sign, so the result wraps both ways. With 3 items, index 0 and row -1
		// gives changeIndex -1, so menuIndex = 0 - 1 + 3 = 2. With index 2 and row +1 it gives 2 +
		// 1 - 3 = 0.
		int val = row % menuList.Count;
		int changeIndex = menuIndex + val;
		if(changeIndex < 0)
			menuIndex += val + menuList.Count;
		else if(changeIndex > menuList.Count - 1)
			menuIndex += val - menuList.Count;
		else
			menuIndex = changeIndex;
		
		// Moves the highlight from the old object to the new one and records the new object for
		// the next move.
		GameObject menuObj = menuList[menuIndex] as GameObject;
		if(isTypeMenu){
			notifyMenuState(curHilightMenu, BOW_MenuState.NoRender, 0);
			notifyMenuState(menuObj, BOW_MenuState.Render, 0);
		}else{
			notifyMenuState(curHilightMenu, BOW_MenuState.DisActive, 0);
			notifyMenuState(menuObj, BOW_MenuState.Active, 0);
		}
		curHilightMenu = menuObj;
		return;
	}
	
	
	/// <summary>
	/// Matches by object name. Nothing happens when the target is already highlighted or is not in
	/// the active list.
	/// </summary>
	protected void moveToMenu(GameObject menu)
	{
		if(curHilightMenu.name == menu.name)
			return;
		
		for(int i=0; i<menuList.Count; i++){
			if(menuIndex != i){
				GameObject menuObj = menuList[i] as GameObject;
				if(menuObj.name == menu.name){
					// Passes the offset so that onMenuMove lands exactly on i and plays the move
					// sound.
					onMenuMove(i - menuIndex);
					return;
				}
			}
		}
		return;
	}
	
		
	protected void notifyMenuState(GameObject hitMenu, BOW_MenuState state, int index)
	{
		// Every menu object passed here must carry a BOW_MenuObject component.
		hitMenu.GetComponent<BOW_MenuObject>().setMenuState(state, index);
		return;
	}
	
	
	protected void checkTouchInput()
	{
		// Without a UI camera there is no touch handling at all.
		if(!uiCamera)
			return;
		
  		Ray ray = uiCamera.camera.ScreenPointToRay(BOW_GlobalProcess.GetFingerPosition());
   		RaycastHit hit;
   		// Any object hit on finger-down goes to onMenuSelect. Objects it does not recognise fall
   		// through to specialMenuSelect, which ignores them.
   		if(BOW_GlobalProcess.IsFingerDown() && Physics.Raycast(ray, out hit, Mathf.Infinity)) 
		{
			GameObject hitMenu = hit.transform.gameObject;
			onMenuSelect(hitMenu);
		}
		
		if(mouseDownButton == null)
			return;

		float moveX = ray.origin.x - offSetX;
		if(moveX < volumeMinPos)
			moveX = volumeMinPos; 
		if(moveX > volumeMaxPos)
			moveX = volumeMaxPos;
		
		// Inverse of the slider mapping in initMusicVolumeMenu. For example, x = -0.6 gives (-0.6
		// - 0.6) / (-2.4) = 0.5.
		float rate = (moveX - volumeMinPos) / (volumeMaxPos - volumeMinPos);
		if(mouseDownButton == optionMenu.Find("GameObject/bowling bowl").gameObject){
			BOW_SoundProcess.m_fMusicVolume = rate;
			initMusicVolumeMenu();
		}else if(mouseDownButton == optionMenu.Find("GameObject/bowling bowl_2").gameObject){
			BOW_SoundProcess.m_fSoundVolume = rate;
			initSoundVolumeMenu();
		}
		
		// The position from this frame is applied before a finger-up ends the drag.
		if(BOW_GlobalProcess.IsFingerUp())
			mouseDownButton = null;
		
		return;
	}
	
	
	protected void checkFifoMenu()
	{
		// Only the first matching key in this order is handled, so one action is taken per frame.
		string msg = BOW_GlobalProcess.GetFifoMsg(true);
		if(msg.IndexOf("Left:Down") >= 0){
			onKeyLeft();
		}else if(msg.IndexOf("Right:Down") >= 0){
			onKeyRight();
		}else if(msg.IndexOf("Up:Down") >= 0){
			onKeyUp();
		}else if(msg.IndexOf("Down:Down") >= 0){
			onKeyDown();
		}else if(msg.IndexOf("Back:Down") >= 0){
			onMenuEsc();
		}else if(msg.IndexOf("Enter:Down") >= 0){
			onMenuSelect(curHilightMenu);
		}
		return;
	}
	
	
	/// <summary>
	/// Wraps around: stepping below 0 goes to High and stepping past High goes to 0, then the new
	/// value is applied and redrawn.
	/// </summary>
	protected void changeResolution(int val)
	{
		curResolution += val;
		if(curResolution < 0)
			curResolution = (int)BOW_GlobalProcess.BOW_RESOLUTION.High;
		if(curResolution > (int)BOW_GlobalProcess.BOW_RESOLUTION.High)
			curResolution = 0;
		
		BOW_GlobalProcess.InitResolution();
		initResolutionMenu();
		return;
	}
	
	
	/// <summary>
	/// Same wrap as resolution, with Fastest as the top value.
	/// </summary>
	protected void changeQuality(int val)
	{
		curQuality += val;
		if(curQuality < 0)
			curQuality = (int)BOW_GlobalProcess.BOW_QUALITY.Fastest;
		if(curQuality > (int)BOW_GlobalProcess.BOW_QUALITY.Fastest)
			curQuality = 0;
		
		BOW_GlobalProcess.InitQuality();
		initQualityMenu();
		return;
	}
	
	
	protected void changeIntro(int val)
	{
		curIntro += val;
		if(curIntro < 0)
			curIntro = 1;
		if(curIntro > 1)
			curIntro = 0;
	
		initIntroMenu();
		return;
	}
	
	
	/// <summary>
	/// With the rows focused, left lowers the highlighted row's value. With the buttons focused, it
	/// moves the highlight left with wraparound.
	/// </summary>
	protected void onKeyLeft()
	{
		if(isTypeMenu)
		{
			BOW_SoundProcess.PlaySound(menuMoveSound);
			if(menuIndex == 0){
				// Steps of 0.1 are clamped at 0, so 0.05 becomes -0.05 and then 0.
				BOW_SoundProcess.m_fMusicVolume -= 0.1f;
				if(BOW_SoundProcess.m_fMusicVolume < 0.0f)
					BOW_SoundProcess.m_fMusicVolume = 0.0f;
				initMusicVolumeMenu();
			}else if(menuIndex == 1){
				BOW_SoundProcess.m_fSoundVolume -= 0.1f;
				if(BOW_SoundProcess.m_fSoundVolume < 0.0f)
					BOW_SoundProcess.m_fSoundVolume = 0.0f;
				initSoundVolumeMenu();
			}else if(menuIndex == 2){
				changeResolution(-1);
			}else if(menuIndex == 3){
				changeQuality(-1);
			}else if(menuIndex == 4){
				changeIntro(-1);
			}
		}else{
			onMenuMove(-1);
		}
		return;
	}


	protected void onKeyRight()
	{
		if(isTypeMenu)
		{
			BOW_SoundProcess.PlaySound(menuMoveSound);
			if(menuIndex == 0){
				// Clamped at 1, so 0.95 steps to 1.05 and then to 1.
				BOW_SoundProcess.m_fMusicVolume += 0.1f;
				if(BOW_SoundProcess.m_fMusicVolume > 1.0f)
					BOW_SoundProcess.m_fMusicVolume = 1.0f;
				initMusicVolumeMenu();
			}else if(menuIndex == 1){
				BOW_SoundProcess.m_fSoundVolume += 0.1f;
				if(BOW_SoundProcess.m_fSoundVolume > 1.0f)
					BOW_SoundProcess.m_fSoundVolume = 1.0f;
				initSoundVolumeMenu();
			}else if(menuIndex == 2){
				changeResolution(1);
			}else if(menuIndex == 3){
				changeQuality(1);
			}else if(menuIndex == 4){
				changeIntro(1);
			}
		}else{
			onMenuMove(1);
		}
		return;
	}


	/// <summary>
	/// Up from the first row jumps to the buttons, and up from the buttons enters the last row. The
	/// buttons act as both above and below the rows.
	/// </summary>
	protected void onKeyUp()
	{
		if(isTypeMenu){
			if(menuIndex == 0){
				BOW_SoundProcess.PlaySound(menuMoveSound);
				menuIndex = menuButtonIndex;
				changeMenuState(false);
			}else{
				onMenuMove(-1);
			}
		}else{
			BOW_SoundProcess.PlaySound(menuMoveSound);
			// Stores the button position, then sets an index valid for the rows list before
			// switching.
			menuButtonIndex = menuIndex;
			menuIndex = optionMenuType.Count - 1;
			changeMenuState(true);
		}
		return;
	}
	
	
	protected void onKeyDown()
	{
		if(isTypeMenu){
			if(menuIndex == optionMenuType.Count - 1){
				BOW_SoundProcess.PlaySound(menuMoveSound);
				menuIndex = menuButtonIndex;
				changeMenuState(false);
			}else{
				onMenuMove(1);
			}
		}else{
			BOW_SoundProcess.PlaySound(menuMoveSound);
			menuButtonIndex = menuIndex;
			menuIndex = 0;
			changeMenuState(true);
		}
		return;
	}
	
	
	/// <summary>
	/// Touching an option bowl moves focus to its row and resets the remembered button to 0. The
	/// chosen value is applied directly instead of being stepped.
	/// </summary>
	protected void specialMenuSelect(GameObject menuObj)
	{
		if(menuObj == optionMenu.Find("Option setting/bowling bowl_3").gameObject){
			BOW_SoundProcess.PlaySound(menuMoveSound);
			menuButtonIndex = 0;
			menuIndex = 2;
			changeMenuState(true);
			
			curResolution = (int)BOW_GlobalProcess.BOW_RESOLUTION.Low;
			BOW_GlobalProcess.InitResolution();
			initResolutionMenu();
		}else if(menuObj == optionMenu.Find("Option setting/bowling bowl_4").gameObject){
			BOW_SoundProcess.PlaySound(menuMoveSound);
			menuButtonIndex = 0;
			menuIndex = 2;
			changeMenuState(true);
			
			curResolution = (int)BOW_GlobalProcess.BOW_RESOLUTION.Middle;
			BOW_GlobalProcess.InitResolution();
			initResolutionMenu();
		}else if(menuObj == optionMenu.Find("Option setting/bowling bowl_5").gameObject){
			BOW_SoundProcess.PlaySound(menuMoveSound);
			menuButtonIndex = 0;
			menuIndex = 2;
			changeMenuState(true);
			
			curResolution = (int)BOW_GlobalProcess.BOW_RESOLUTION.High;
			BOW_GlobalProcess.InitResolution();
			initResolutionMenu();
		}else if(menuObj == optionMenu.Find("Option setting/bowling bowl_6").gameObject){
			BOW_SoundProcess.PlaySound(menuMoveSound);
			menuButtonIndex = 0;
			menuIndex = 3;
			changeMenuState(true);
			
			curQuality = (int)BOW_GlobalProcess.BOW_QUALITY.Nice;
			BOW_GlobalProcess.InitQuality();
			initQualityMenu();
		}else if(menuObj == optionMenu.Find("Option setting/bowling bowl_7").gameObject){
			BOW_SoundProcess.PlaySound(menuMoveSound);
			menuButtonIndex = 0;
			menuIndex = 3;
			changeMenuState(true);
			
			curQuality = (int)BOW_GlobalProcess.BOW_QUALITY.Fastest;
			BOW_GlobalProcess.InitQuality();
			initQualityMenu();
		}else if(menuObj == optionMenu.Find("Option setting/bowling bowl_8").gameObject){
			BOW_SoundProcess.PlaySound(menuMoveSound);
			menuButtonIndex = 0;
			menuIndex = 4;
			changeMenuState(true);
			
			curIntro = 0;
			initIntroMenu();
		}else if(menuObj == optionMenu.Find("Option setting/bowling bowl_9").gameObject){
			BOW_SoundProcess.PlaySound(menuMoveSound);
			menuButtonIndex = 0;
			menuIndex = 4;
			changeMenuState(true);
			
			curIntro = 1;
			initIntroMenu();
		}
		return;
	}


	/// <summary>
	/// Buttons are picked out by their position in optionMenuButton.
	/// </summary>
	protected void onMenuSelect(GameObject menuObj)
	{
		GameObject returnMenu = optionMenuButton[0] as GameObject;
		GameObject defaultMenu = optionMenuButton[1] as GameObject;
		GameObject doneMenu = optionMenuButton[2] as GameObject;

		if(menuObj == returnMenu){
			onMenuEsc();
		}else if(menuObj == defaultMenu){
			// Restore defaults only resets and redraws values that differ from their defaults. It
			// neither saves nor leaves the screen.
			BOW_SoundProcess.PlaySound(menuSelectSound);
			
			if(BOW_SoundProcess.m_fSoundVolume != BOW_SoundProcess.m_fDefaultSoundVolume){
				BOW_SoundProcess.m_fSoundVolume = BOW_SoundProcess.m_fDefaultSoundVolume;
				initSoundVolumeMenu();
			}
			if(BOW_SoundProcess.m_fMusicVolume != BOW_SoundProcess.m_fDefaultMusicVolume){
				BOW_SoundProcess.m_fMusicVolume = BOW_SoundProcess.m_fDefaultMusicVolume;
				initMusicVolumeMenu();
			}
			
			if(curQuality != defultQuality){
				curQuality = defultQuality;
				initQualityMenu();
				BOW_GlobalProcess.InitQuality();
			}
			if(curResolution != defultResolution){
				curResolution = defultResolution;
				initResolutionMenu();
				BOW_GlobalProcess.InitResolution();
			}
			if(curIntro != defultIntro){
				curIntro = defultIntro;
				initIntroMenu();
			}
		}else if(menuObj == doneMenu){
			// Saves volumes and the static settings before returning to the main menu.
			BOW_SoundProcess.PlaySound(menuSelectSound);
			BOW_SoundProcess.SaveConfig();
			SaveOpition();
			BOW_GlobalProcess.ReturnMainMenu();
		}else{
			specialMenuSelect(menuObj);
		}
		return;
	}
	

	/// <summary>
	/// Reverts every value to the snapshot taken in initMenu without saving, then returns. Only
	/// music volume is pushed to playback again.
	/// </summary>
	protected void onMenuEsc()
	{
		BOW_SoundProcess.PlaySound(menuSelectSound);
		
		if(BOW_SoundProcess.m_fSoundVolume != lastSound){
			BOW_SoundProcess.m_fSoundVolume = lastSound;
		}
		if(BOW_SoundProcess.m_fMusicVolume != lastMusic){
			BOW_SoundProcess.m_fMusicVolume = lastMusic;
			BOW_SoundProcess.ChangeMusicVolume();
		}
		
		if(curQuality != lastQuality){
			curQuality = lastQuality;
			BOW_GlobalProcess.InitQuality();
		}
		if(curResolution != lastResolution){
			curResolution = lastResolution;
			BOW_GlobalProcess.InitResolution();
		}
		if(curIntro != lastIntro){
			curIntro = lastIntro;
		}
		
		BOW_GlobalProcess.ReturnMainMenu();
		return;
	}


	/// <summary>
	/// A speed of zero does nothing. A negative speed plays backward from the end. curAnimTime is
	/// the real duration length / |speed|, so length 2 at speed -0.5 gives 4. With mid, playback
	/// starts halfway and the duration halves to 2.
	/// </summary>
	protected void playMenuAnim(Transform menu, string animName, float speed, bool mid, WrapMode mode)
	{
		if(speed == 0)
			return;
		
		AnimationState anim = menu.animation[animName];
		if(anim){
			anim.speed = speed;
			anim.wrapMode = mode;
			if(speed < 0){
				anim.time = anim.length;
			}else{
				anim.time = 0;
			}
			
			float speedVal = Mathf.Abs(anim.speed);
			curAnimMenu = menu;
			curAnimName = animName;
			curAnimTime = anim.length / speedVal;

			if(mid){
				anim.time = anim.length / 2.0f;
				curAnimTime /= 2.0f;
			}	
			
			menu.animation.Play(animName);
		}else{
			// When the animation is missing, curAnimName stays unchanged, so input is not blocked.
			Debug.Log("Can not found anim: "+animName);
		}
	}
	
	
	/// <summary>
	/// Polled each frame. Once the animation stops, its state is cleared and messages queued during
	/// it are discarded so they do not fire all at once.
	/// </summary>
	protected void updateUIAnim()
	{
		if(!curAnimMenu.animation.IsPlaying(curAnimName)){
			curAnimName = String.Empty;
			curAnimTime = 0.0f;
			curAnimMenu = null;
			
			BOW_GlobalProcess.ClearFifoMessage();
		}
		return;
	}
}
