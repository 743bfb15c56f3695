/*
 * Runs a three-item end-of-game menu: restart, leave and exit, in that list order. Awake builds
 * the list, highlights the first item and hides the menu. When the menu is active and touch menus
 * are enabled, each finger press is raycast from the UI camera. A press on a different item moves
 * the highlight there, and a press on the already highlighted item triggers its action, so
 * choosing an item takes two taps.
 */
using UnityEngine;
using System.Collections;

public class BOW_EndMenuProcess : MonoBehaviour {

	private GameObject  uiCamera;
	
	private ArrayList 	menuList 	= new ArrayList();
	private int 		menuIndex;
	private float 		lastMoveTime;
	private float 		moveDelayTime;
	
	private GameObject 	curHilightMenu;
	private bool 		isMenuActive;
	
	void Awake() {
		// The UI camera must be a sibling named UICamera under the same parent.
		uiCamera = transform.parent.Find("UICamera").gameObject;
		
		menuList.Clear();
		// List order fixes what onMenuSelect does: index 0 restarts, 1 leaves, 2 exits.
		menuList.Add(transform.Find("Buttion_hold").gameObject);
		menuList.Add(transform.Find("The end of the game").gameObject);
		menuList.Add(transform.Find("Controldevice_button_home_normal").gameObject);
		
		menuIndex 			= 0;
		curHilightMenu 		= menuList[menuIndex] as GameObject;
		
		notifyMenuState(curHilightMenu, BOW_MenuState.Active, 0);
		
		setMenuActive(false);
	}
	
	void Update () {
		if (!isMenuActive) return;
		
		if (BOW_GlobalProcess.g_UseTouchMenu) {
			checkTouchInput();
		}
	}
	
	void setMenuActive(bool active) {
		isMenuActive = active;
		
		gameObject.SetActiveRecursively(active);
		
		if (!active) 
			gameObject.active = true;
	}
	
	void onMenuMove(int row) {
		if (!isMenuActive) return;
		
		// Moves are ignored until lastMoveTime, which is pushed forward by moveDelayTime after
		// each move.
		if (Time.time < lastMoveTime) 
			return;
		
		lastMoveTime = Time.time + moveDelayTime;
		
		BOW_SoundProcess.PlaySound("MenuMove");
		
		if (menuList.Count == 0) 
			return;
		
		// row is a relative step that wraps around; with 3 items, index 2 plus 1 gives 0 and index
		// 0 minus 1 gives 2.
		int step 		= row%menuList.Count;
		int nextIndex		= menuIndex+step;
		if (nextIndex < 0) {
			menuIndex += step+menuList.Count;
		} else if (nextIndex > menuList.Count-1) {
			menuIndex += step-menuList.Count;
		} else {
			menuIndex = nextIndex;	
		}
		
		GameObject hitMenu = menuList[menuIndex] as GameObject;

		notifyMenuState(curHilightMenu, 	BOW_MenuState.DisActive, 0);
		
		notifyMenuState(hitMenu, 		BOW_MenuState.Active, 0);
		
		curHilightMenu 	= hitMenu;
	}
	
	void notifyMenuState(GameObject hitMenu, BOW_MenuState state, int index) {
		// Every list item must carry a BOW_MenuObject component.
		hitMenu.GetComponent<BOW_MenuObject>().setMenuState(state, index);
	}
	
	void moveToMenu(GameObject menu) {
		if( curHilightMenu == menu)
			return;
			
		for(int i=0; i<menuList.Count; i++) {
			if( menuIndex == i)	continue;
			
			GameObject item = menuList[i] as GameObject;
			if( item == menu) {
				// Turns an absolute target into a relative step for onMenuMove; hits on objects
				// outside the list do nothing.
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
			
			RaycastHit hit;
			if( Physics.Raycast(ray, out hit, float.PositiveInfinity)) {
				GameObject hitTarget = hit.transform.gameObject;
				// First tap on another item highlights it, and a tap on the highlighted item
				// selects it.
				if( curHilightMenu != hitTarget)
					moveToMenu(hitTarget);
				else
					onMenuSelect();
			}
		}
	}
	
	void onMenuSelect() {
		if (!isMenuActive) return;
		
		if( menuIndex == 0)	{
			BOW_SoundProcess.PlaySound("MenuSelect");
			BOW_GameProcess.RestartGame();
		}
		else if( menuIndex == 1 ) {
			BOW_SoundProcess.PlaySound("MenuSelect");
			BOW_GameProcess.LeaveGame();
		}
		else if( menuIndex == 2 ) {
			BOW_SoundProcess.PlaySound("MenuSelect");
			BOW_GlobalProcess.ExitGame();
		}
	}
	
}
