/*
 * Runs a pause menu with three entries (continue, restart, leave) and a two-button leave
 * confirmation, driven only by touch. Update forwards to checkTouchInput when
 * BOW_GlobalProcess.g_UseTouchMenu is set and either menu is showing. Touching the highlighted
 * entry selects it, touching another entry moves the highlight there through onMenuMove, and the
 * confirmation buttons act at once. Awake needs a "UICamera" sibling under the parent, the three
 * named children and a "LeaveMenu" object in the scene.
 */
using UnityEngine;
using System.Collections;

public class BOW_PauseMenuProcess : MonoBehaviour {
	
	private GameObject uiCamera;
	/// <summary>
	/// The order matters: onMenuSelect maps index 0, 1 and 2 to continue, restart and leave.
	/// </summary>
	private ArrayList menuList = new ArrayList();
	private int menuIndex = 0;
	private float lastMoveTime = 0;
	private float moveDelayTime = 0f;
	private GameObject curHilightMenu;

	private bool isMenuActive = false;
	/// <summary>
	/// While this is true, onMenuMove and onMenuSelect work on leaveIndex (0 is cancel, 1 is ok)
	/// instead of menuIndex.
	/// </summary>
	private bool isLeaveShow = false;
	
	private int leaveIndex = 0;
	private GameObject leaveMenu;
	private GameObject cancelBtn;
	private GameObject okBtn;
	
	// Use this for initialization
	void Awake () 
	{
		uiCamera = base.transform.parent.Find("UICamera").gameObject;
		menuList.Clear();	
		menuList.Add(transform.Find("Continue game").gameObject);
		menuList.Add(transform.Find("recommence").gameObject);
        menuList.Add(transform.Find("Controldevice_button_home_normal").gameObject);
		
		menuIndex = 0;		
		curHilightMenu = menuList[menuIndex] as GameObject;
		notifyMenuState(curHilightMenu,BOW_MenuState.Active);
		
		leaveMenu = GameObject.Find("LeaveMenu");
		cancelBtn = leaveMenu.transform.Find("all_a/return").gameObject;
		okBtn = leaveMenu.transform.Find("all_a/ok").gameObject;
		
		setMenuActive(false);
	}
	
	// Update is called once per frame
	void Update () {
		
		if(!isMenuActive && !isLeaveShow)
		{
			return;
		}
		
		if(BOW_GlobalProcess.g_UseTouchMenu)
		{
			checkTouchInput();
			return;
		}

	}
	
	private void setMenuActive(bool active)
	{
		isMenuActive = active;
		// Hides this object and all of its children when deactivating.
		gameObject.SetActiveRecursively(active);

				
		if(!active)
		{
			// The root is set active again so this component keeps receiving Update while its
			// children stay hidden.
			gameObject.active = true;
		}		
		if(active)
		{
			menuIndex = 0;
			GameObject menu = menuList[menuIndex] as GameObject;
			notifyMenuState(curHilightMenu,BOW_MenuState.DisActive);
			notifyMenuState(menu,BOW_MenuState.Active);
			curHilightMenu = menu;
		}
		
		// leaveMenu
		isLeaveShow = false;
		leaveMenu.SetActiveRecursively(false);
	}
	
	private void onMenuMove(int row)
	{
		if(!isMenuActive && !isLeaveShow)
		{
			return;
		}
		
		if(Time.time < lastMoveTime)
			return;
		// lastMoveTime stores the earliest time the next move is accepted; with moveDelayTime at
		// 0, no move is held back.
		lastMoveTime = Time.time + moveDelayTime;
		
		BOW_SoundProcess.PlaySound("MenuMove");
		
		if(isLeaveShow)
		{
			leaveIndex += row;
			// Wraps the two-button selection, so -1 becomes 1 and 2 becomes 0.
			if(leaveIndex<0)
			{
				leaveIndex = 1;
			}
			if(leaveIndex > 1)
			{
				leaveIndex = 0;
			}
			
			cancelBtn.GetComponent<BOW_MenuObject>().setMenuState(BOW_MenuState.DisActive);
			okBtn.GetComponent<BOW_MenuObject>().setMenuState(BOW_MenuState.DisActive);
		
	
			if(leaveIndex == 0)
			{
				cancelBtn.GetComponent<BOW_MenuObject>().setMenuState(BOW_MenuState.Active);
			}
			else
			{
				okBtn.GetComponent<BOW_MenuObject>().setMenuState(BOW_MenuState.Active);
			}
			return;
		}
		
		if (menuList.Count == 0)
			return;
		
		// Handles wrap-around. With three entries, moving +1 from index 2 gives nextIndex 3, so
		// menuIndex becomes 2 + 1 - 3 = 0; moving -1 from 0 gives -1, so menuIndex becomes 0 - 1 +
		// 3 = 2.
		int newRow = row % menuList.Count;
		int nextIndex = menuIndex + newRow;
		if (nextIndex < 0)
		{
			menuIndex += newRow + menuList.Count;
		}
		else if (nextIndex > menuList.Count - 1)
		{
			menuIndex += newRow - menuList.Count;
		}
		else 
		{
			menuIndex = nextIndex;
		}
		GameObject menu = menuList[menuIndex] as GameObject;
		notifyMenuState(curHilightMenu,BOW_MenuState.DisActive);
		notifyMenuState(menu,BOW_MenuState.Active);
		curHilightMenu = menu;
	}
	
	private void notifyMenuState(GameObject hitMenu,BOW_MenuState state,int index=0)
	{
		hitMenu.GetComponent<BOW_MenuObject>().setMenuState(state,index);
	}
	
	private void moveToMenu(GameObject menu)
	{
		if(curHilightMenu == menu)
		{
			return;
		}
		for (int i = 0;i < menuList.Count;i ++)
		{
			if (menuIndex == i)
				continue;
			GameObject item = menuList[i] as GameObject;
			if(item == menu)
			{
				// Passes the signed distance to the touched entry; for example, going from 0 to 2
				// passes +2, so onMenuMove lands on it without wrapping.
				onMenuMove((i - menuIndex));
				return;
			}
		}
	}
	
	private void checkTouchInput()
	{
		if(!uiCamera)
		{
			return;
		}
		
		if(BOW_GlobalProcess.IsFingerDown())
		{			
			// Casts a ray from the UI camera through the finger position; the collider it hits
			// decides the action.
			Ray ray = uiCamera.camera.ScreenPointToRay(BOW_GlobalProcess.GetFingerPosition());
			RaycastHit hitInfo;
			if(Physics.Raycast(ray, out hitInfo, Mathf.Infinity))
			{			
				GameObject hitObject = hitInfo.transform.gameObject;
				// The confirmation buttons act directly: cancel goes through PauseGame and ok
				// exits the game.
				if(hitObject == cancelBtn)
				{
					BOW_GameProcess.PauseGame();
				}
				else if(hitObject == okBtn)
				{					
					BOW_GlobalProcess.ExitGame();
				}
				else if(curHilightMenu != hitObject)
				{					
					moveToMenu(hitObject);
				}
				else 
				{					
					onMenuSelect();
				}
			}
		}	 
	}
	
	private void onMenuSelect()
	{
		if(!isMenuActive && !isLeaveShow)
		{
			return;
		}

		if(isLeaveShow)
		{
			if(leaveIndex == 0)
			{
				BOW_GameProcess.PauseGame();
			}
			else
			{
				BOW_GlobalProcess.ExitGame();
			}
		}
		else if(menuIndex == 0)
        {
            BOW_GameProcess.PauseGame();
		}
		else if(menuIndex == 1)
		{			
			BOW_SoundProcess.PlaySound("MenuSelect");
			BOW_GameProcess.RestartGame();
		}
        else if(menuIndex == 2)
        {
			BOW_SoundProcess.PlaySound("MenuSelect");
			BOW_GameProcess.LeaveGame();	
		}
	}
}
