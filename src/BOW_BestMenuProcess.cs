/*
 * Shows a score of up to three digits as pop-up digit textures with an animation, holds it, plays
 * the animation backward and hides it again. ShowBest is a coroutine that drives the sequence,
 * playMenuAnim starts a clip forward or backward and records it as current, and Update clears that
 * record once the clip stops.
 */
using UnityEngine;
using System.Collections;

public class BOW_BestMenuProcess : MonoBehaviour {

	public Texture2D[] numTexture;
	
	private	Transform 	curAnimMenu;
	private float 		curAnimTime;
	private string 		curAnimName 	= string.Empty;
	
	private float		menuAnimSpeed	= 1.5f;
	
	void Awake() 
    {
		setMenuActive(false);
	}
	
	public IEnumerator ShowBest(int score) 
    {
        BOW_SoundProcess.PlaySound("voc_refesh");
        
		// Splits the score into digits, e.g. 275 gives 2, 7, 5; numTexture is indexed by digit
		// value.
		int index1 = score/100;
		int index2 = (score%100)/10;
		int index3 = (score%100)%10;
		
		transform.Find("the best/the best_1").renderer.material.mainTexture = numTexture[index1];
		transform.Find("the best/the best_2").renderer.material.mainTexture = numTexture[index2];
		transform.Find("the best/the best_3").renderer.material.mainTexture = numTexture[index3];

		// Leading zeros are hidden: 42 shows only the last two digits, 7 only the last.
		if( score >= 100 )
		{
			transform.Find("the best/the best_1").renderer.enabled = true;
			transform.Find("the best/the best_2").renderer.enabled = true;
			transform.Find("the best/the best_3").renderer.enabled = true;
		}
		else if( score >= 10 )
		{
			transform.Find("the best/the best_1").renderer.enabled = false;
			transform.Find("the best/the best_2").renderer.enabled = true;
			transform.Find("the best/the best_3").renderer.enabled = true;
		}
		else
		{
			transform.Find("the best/the best_1").renderer.enabled = false;
			transform.Find("the best/the best_2").renderer.enabled = false;
			transform.Find("the best/the best_3").renderer.enabled = true;		
		}

		setMenuActive(true);
		playMenuAnim(transform, "Bowling_UI_Personal best", menuAnimSpeed, false, WrapMode.Once);
		
		// Holds the pop-up for 2 s, then plays the same clip in reverse for 2 s before hiding it.
		yield return new WaitForSeconds(2f);
		
		playMenuAnim(transform, "Bowling_UI_Personal best", -menuAnimSpeed, false, WrapMode.Once);
		yield return new WaitForSeconds(2f);
		
		setMenuActive(false);
	}
	
	void Update() 
    {
		if (curAnimName != string.Empty) {
			updateUIAnim();
			return;
		}
	}
	
	void updateUIAnim() 
    {
		// Once the tracked clip stops playing, the record is cleared so Update stops checking it.
		if (!curAnimMenu.animation.IsPlaying(curAnimName)) {
			curAnimName = string.Empty;
			curAnimTime	= 0f;
			curAnimMenu	= null;
		}
	}
	
	void playMenuAnim(Transform menu, string animName, float speed, bool mid, WrapMode mode) {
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
			curAnimTime		= state.length / abs;
			// mid starts playback halfway, and the recorded duration is halved to match.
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
	
	public void setMenuActive(bool active) 
    {
		gameObject.SetActiveRecursively(active);
		
		// Children are hidden, but the root itself is re-enabled so this component keeps running
		// and can show the menu again.
		if (!active) 
			gameObject.active = true;
	}
}
