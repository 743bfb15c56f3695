/*
 * Plays a named animation on this object forward and then backward as a timed coroutine, hiding
 * the object's children before and after. Show must be run with StartCoroutine. It sets curStep to
 * 1 and 2 for the two phases and back to 0 at the end. The 2.3 s waits are fixed and are not
 * derived from the clip length.
 */
using UnityEngine;
using System.Collections;

public class BOW_ResultAnimMenuNew : MonoBehaviour
{
	private Transform curAnimMenu;
	private string curAnimName = string.Empty;
	private float curAnimTime = 0f;
	private int curStep = 0;	
	
	private float menuAnimSpeed = 1f;
	
	#region Init
	private void Awake()
	{		
		setMenuActive(false);
	}
	#endregion
	
	#region Public Interface
	public IEnumerator Show(string animName)
	{
		setMenuActive(true);	
		
		curStep = 1;
		playMenuAnim(transform, animName, menuAnimSpeed, false, WrapMode.Once);		
		yield return new WaitForSeconds(2.3f);	
		
		curStep = 2;
		// The negative speed makes playMenuAnim start at the clip's end, so the same clip plays in
		// reverse to take the menu back out.
		playMenuAnim(transform, animName, -menuAnimSpeed, false, WrapMode.Once);
		yield return new WaitForSeconds(2.3f);	
		
		curStep = 0;
		setMenuActive(false);
	}
	#endregion
	
	#region UI Control
	private void Update()
	{
		if(curAnimName != string.Empty)
		{
			updateUIAnim();
		}
	}
	
	private void updateUIAnim()
	{
		if(!curAnimMenu.animation.IsPlaying(curAnimName))
		{
			curAnimName = string.Empty;
			curAnimTime = 0;
			curAnimMenu = null;
		}
	}
	
	private void playMenuAnim(Transform menu, string animName, float speed, bool mid, WrapMode mode)
	{
		if(speed == 0)
			return;
		
		AnimationState state = menu.animation[animName];
	    if (state)
		{
			if(menu.animation.IsPlaying(curAnimName))
				menu.animation.Stop(curAnimName);
		
			state.speed = speed;
			state.wrapMode = mode;
			if(speed < 0)
				state.time = state.length;
			else
				state.time = 0;
			
			float absSpeed = Mathf.Abs(state.speed);
			curAnimMenu = menu;
			curAnimName = animName;
			curAnimTime = state.length/absSpeed;
			if(mid)
			{
				state.time = state.length/2;
				curAnimTime = curAnimTime/2;
			}
	    	menu.animation.Play(animName);			
		}
		else
		{
			Debug.Log("Can not found anim: " + animName);
		}
	}
	#endregion
	
	/// <summary>
	/// SetActiveRecursively(false) deactivates the whole tree. The root is then reactivated, so its
	/// children stay hidden while this component keeps receiving Update.
	/// </summary>
	public void setMenuActive(bool active)
	{
		gameObject.SetActiveRecursively(active);
		
		if(!active)
		{
			gameObject.active = true;
		}
	}	
}
