/*
 * Shows a result pop-up for a challenge: a win or a lose panel with its own background, plus an
 * icon chosen by index. ShowChallenge is a coroutine that plays the chosen panel's animation
 * forward, waits 2 s, plays it in reverse, waits 2 s and then hides the menu. playMenuAnim and
 * updateUIAnim track the current clip in the same way as the personal best pop-up. Awake looks up
 * both panels by name in the scene and hides them, so they must exist at startup.
 */
using UnityEngine;
using System.Collections;

public class BOW_ChallengeResMenuProcess : MonoBehaviour {

	public Texture2D[] numTexture;
	public Texture2D[] iconTexture;
	public Texture2D[] bgTexture;
	
	private	Transform 	curAnimMenu;
	private float 		curAnimTime;
	private string 		curAnimName 	= string.Empty;
	
	private float		menuAnimSpeed	= 1f;
	
	private GameObject  winObj;
	private GameObject  loseObj;
	
	void Awake() 
    {
		setMenuActive(false);
		
		winObj = GameObject.Find("Bowling_UI_Select a successful challenge");
		winObj.SetActiveRecursively(false);
		
		loseObj = GameObject.Find("Bowling_UI_Select the challenge failed");
		loseObj.SetActiveRecursively(false);
	}
	
	public IEnumerator ShowChallenge(int index, bool win) {
		
		// bgTexture[0] is used for a win and bgTexture[1] for a loss, so the array needs at least
		// two entries.
		if( win )
		{
			transform.Find("Congratulations on getting").renderer.material.mainTexture = bgTexture[0];
			winObj.SetActiveRecursively(true);
			
			playMenuAnim(winObj.transform, "Bowling_UI_Select a successful challenge", menuAnimSpeed, false, WrapMode.Once);
			
			setMenuActive(true);
		}
		else
		{
			transform.Find("Congratulations on getting").renderer.material.mainTexture = bgTexture[1];
			loseObj.SetActiveRecursively(true);
			
			playMenuAnim(loseObj.transform, "Bowling_UI_Select the challenge failed", menuAnimSpeed, false, WrapMode.Once);
			
			setMenuActive(true);
		}
		
		// The icon comes from iconTexture[index], so index must lie within that array.
		transform.Find("Are you sure to leave the game").renderer.material.mainTexture = iconTexture[index];
		
		yield return new WaitForSeconds(2f);
		
		// Reverses whichever panel was shown, using the same clip at negative speed.
		if( win )
		{
			playMenuAnim(winObj.transform, "Bowling_UI_Select a successful challenge", -menuAnimSpeed, false, WrapMode.Once);
		}
		else
		{
			playMenuAnim(loseObj.transform, "Bowling_UI_Select the challenge failed", -menuAnimSpeed, false, WrapMode.Once);
		}
		yield return new WaitForSeconds(2f);
		
		setMenuActive(false);
	}
	
	void Update() {
		if (curAnimName != string.Empty) {
			updateUIAnim();
			return;
		}
	}
	
	void updateUIAnim() {
		if (!curAnimMenu.animation.IsPlaying(curAnimName)) {
			curAnimName = string.Empty;
			curAnimTime	= 0f;
			curAnimMenu	= null;
		}
	}
	
	void playMenuAnim(Transform menu, string animName, float speed, bool mid, WrapMode mode) 
    {
		if(speed == 0f) return;
		
		AnimationState state = menu.animation[animName];
		if (state) {
            if (menu.animation.IsPlaying(curAnimName))
            {
                menu.animation.Stop(curAnimName);
            }
           	
			state.speed		= speed;
			state.wrapMode	= mode;
			
			// A negative speed plays the clip backward, so it must start from its end.
			if (speed < 0f) 
				state.time	= state.length;
			else 
				state.time	= 0f;
			
			float abs = Mathf.Abs(state.speed);
			curAnimMenu 	= menu;
			curAnimName		= animName;
			// Expected playback time is the clip length divided by the absolute speed, e.g. 2 s at
			// speed 1.
			curAnimTime		= state.length / abs;
			if (mid) {
				state.time	= state.length / 2f;
				curAnimTime	/= 2f;
			}

			menu.animation.Play(animName);
		}
		else {
			Debug.Log("Can not found anim: "+animName);
		}
	}
	
	public void setMenuActive(bool active) {
		gameObject.SetActiveRecursively(active);
		
		// The root stays enabled so this component can run the coroutine and show the menu again
		// later.
		if (!active) 
			gameObject.active = true;
	}
}
