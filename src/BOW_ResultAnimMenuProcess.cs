/*
 * Shows a result message picture by swapping the texture of the "All fall/All fall" child, then
 * plays the "All fall" clip forward, waits 1.5 s, plays it backward, waits 1.5 s and hides the
 * children again. ShowMessage is a coroutine and must be started with StartCoroutine. The message
 * child is cached in Awake, so Awake must have run before ShowMessage. Animation tracking works as
 * in the other menu scripts: playMenuAnim records the clip, and Update clears the record once it
 * stops playing.
 */
using UnityEngine;
using System.Collections;

public class BOW_ResultAnimMenuProcess : MonoBehaviour
{	
	public Texture[] textureList;
	
	private GameObject message;
	
	private Transform curAnimMenu;
	private string curAnimName = string.Empty;
	private float curAnimTime = 0f;	
	private int curStep = 0;
	
	private float menuAnimSpeed = 1.6f;
	
	#region Init
	private void Awake()
	{		
		message = transform.Find("All fall/All fall").gameObject;
		setMenuActive(false);
	}
	#endregion
	
	#region Public Interface
	public IEnumerator ShowMessage(BOW_ResultType type, int fallNum)
	{		
		// The texture index is the enum's integer value. For PingZi, fallNum - 1 is added, so
		// fallNum 1 uses the PingZi slot itself and each further pin moves one slot along
		// textureList.
		int index = (int)type;
		if(type == BOW_ResultType.PingZi)
			index += fallNum-1;
		
		message.renderer.material.mainTexture = textureList[index];
		
		setMenuActive(true);	
		
		curStep = 1;
		// menuAnimSpeed 1.6 gives a clip of length L a running time of L / 1.6; the 1.5 s wait
		// does not depend on it.
		playMenuAnim(transform, "All fall", menuAnimSpeed, false, WrapMode.Once);		
		yield return new WaitForSeconds(1.5f);	
		
		curStep = 2;
		playMenuAnim(transform, "All fall", -menuAnimSpeed, false, WrapMode.Once);
		yield return new WaitForSeconds(1.5f);	
		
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
	/// The root is kept active after a recursive deactivate, so only the children disappear and
	/// Update keeps running on this object.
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
