/*
 * Shows a high-score board: ShowRank fills five rank rails from BOW_GlobalProcess.g_TopRecord and
 * g_TopHead, marks up to two of them with a "high_01" highlight, and writes
 * BOW_GlobalProcess.g_MaxSocre on a sixth rail. Each score is split into hundreds, tens and ones
 * digits, each drawn with a texture from numTexture, and leading zero digits are hidden. Awake
 * hides every renderer under this object, and ShowRank turns them all back on before it hides
 * individual parts. The rail animation is started through playMenuAnim, and Update clears the
 * animation tracking fields once that clip stops.
 */
using UnityEngine;

public class BOW_RankMenuProcess : MonoBehaviour
{
	public Texture2D boyHead;
	public Texture2D girlHead;
	public Texture2D[] numTexture;
	
	private Transform curAnimMenu;
	private string curAnimName = string.Empty;
	private float curAnimTime = 0f;
	
	private float menuAnimSpeed = 1.3f;	
	
	private void Awake()
	{		
		SetMenuVisible(transform, false);
	}
	
	/// <summary>
	/// rankIndex1 and rankIndex2 are zero-based rail indexes, or -1 for no highlight; for example
	/// rankIndex1 = 2 lights "title_rail_03/high_01". Both may name the same rail.
	/// </summary>
	public void ShowRank(int rankIndex1, int rankIndex2)
	{
		// All renderers are enabled first, so the highlight and empty-rail hiding below must come
		// after this call or it would undo them.
		SetMenuVisible(transform, true);
		playMenuAnim(transform, "Bowling_UI_title_rail",  menuAnimSpeed, false, WrapMode.Once);
		transform.Find("title_rail_01/high_01").renderer.enabled = false;
		transform.Find("title_rail_02/high_01").renderer.enabled = false;
		transform.Find("title_rail_03/high_01").renderer.enabled = false;
		transform.Find("title_rail_04/high_01").renderer.enabled = false;
		transform.Find("title_rail_05/high_01").renderer.enabled = false;
		if(rankIndex1 != -1)
			transform.Find("title_rail_0" + (rankIndex1+1).ToString() + "/high_01").renderer.enabled = true;
		if(rankIndex2 != -1)
			transform.Find("title_rail_0" + (rankIndex2+1).ToString() + "/high_01").renderer.enabled = true;
		
		for(int i=0;i<5;i++)
		{
			// A record of 0 marks an empty slot, so that rail's whole subtree is hidden, including
			// any highlight just enabled on it.
			if(BOW_GlobalProcess.g_TopRecord[i] == 0)
			{
				SetMenuVisible(transform.Find("title_rail_0" + (i+1).ToString()), false);
			}
			else
			{
				// A head value of 0 picks boyHead; any other value picks girlHead.
				if(BOW_GlobalProcess.g_TopHead[i] == 0)
				{
					transform.Find("title_rail_0" + (i+1).ToString() + "/ingame_lili_ico").renderer.material.mainTexture = boyHead;
				}
				else
				{
					transform.Find("title_rail_0" + (i+1).ToString() + "/ingame_lili_ico").renderer.material.mainTexture = girlHead;
				}
				
				// Digit split example: 187 gives hundred 1, ten 8, one 7; 45 gives 0, 4, 5, and
				// the branch below hides the leading 0.
				int score = BOW_GlobalProcess.g_TopRecord[i];
				int hundred = score/100;
				int ten = (score%100)/10;
				int one = (score%100)%10;
				transform.Find("title_rail_0" + (i+1).ToString()).Find("text_01").renderer.material.mainTexture = numTexture[hundred];
				transform.Find("title_rail_0" + (i+1).ToString()).Find("text_02").renderer.material.mainTexture = numTexture[ten];
				transform.Find("title_rail_0" + (i+1).ToString()).Find("text_03").renderer.material.mainTexture = numTexture[one];
				if(score >= 100)
				{
					transform.Find("title_rail_0" + (i+1).ToString()).Find("text_01").renderer.enabled = true;
					transform.Find("title_rail_0" + (i+1).ToString()).Find("text_02").renderer.enabled = true;
					transform.Find("title_rail_0" + (i+1).ToString()).Find("text_03").renderer.enabled = true;
				}
				else if(score >= 10)
				{
					transform.Find("title_rail_0" + (i+1).ToString()).Find("text_01").renderer.enabled = false;
					transform.Find("title_rail_0" + (i+1).ToString()).Find("text_02").renderer.enabled = true;
					transform.Find("title_rail_0" + (i+1).ToString()).Find("text_03").renderer.enabled = true;
				}
				else
				{
					transform.Find("title_rail_0" + (i+1).ToString()).Find("text_01").renderer.enabled = false;
					transform.Find("title_rail_0" + (i+1).ToString()).Find("text_02").renderer.enabled = false;
					transform.Find("title_rail_0" + (i+1).ToString()).Find("text_03").renderer.enabled = true;
				}
			}
		}
		
		// The sixth rail uses the same digit split and leading-zero hiding as the rank rails, and
		// is shown even when the value is 0, as a single "0".
		int maxScore = BOW_GlobalProcess.g_MaxSocre;
		int maxHundred = maxScore/100;
		int maxTen = (maxScore%100)/10;
		int maxOne = (maxScore%100)%10;
		transform.Find("title_rail_06").Find("text_01").renderer.material.mainTexture = numTexture[maxHundred];
		transform.Find("title_rail_06").Find("text_02").renderer.material.mainTexture = numTexture[maxTen];
		transform.Find("title_rail_06").Find("text_03").renderer.material.mainTexture = numTexture[maxOne];
		if(maxScore >= 100)
		{
			transform.Find("title_rail_06").Find("text_01").renderer.enabled = true;
			transform.Find("title_rail_06").Find("text_02").renderer.enabled = true;
			transform.Find("title_rail_06").Find("text_03").renderer.enabled = true;
		}
		else if(maxScore >= 10)
		{
			transform.Find("title_rail_06").Find("text_01").renderer.enabled = false;
			transform.Find("title_rail_06").Find("text_02").renderer.enabled = true;
			transform.Find("title_rail_06").Find("text_03").renderer.enabled = true;
		}
		else
		{
			transform.Find("title_rail_06").Find("text_01").renderer.enabled = false;
			transform.Find("title_rail_06").Find("text_02").renderer.enabled = false;
			transform.Find("title_rail_06").Find("text_03").renderer.enabled = true;
		}
	}
	
	#region UI Control
	private void Update()
	{
		if(curAnimName != string.Empty)
		{
			updateUIAnim();
		}
	}
	
	/// <summary>
	/// Update only calls this while curAnimName is set, which playMenuAnim sets together with
	/// curAnimMenu, so curAnimMenu is not null here.
	/// </summary>
	private void updateUIAnim()
	{
		if(!curAnimMenu.animation.IsPlaying(curAnimName))
		{
			curAnimName = string.Empty;
			curAnimTime = 0;
			curAnimMenu = null;
		}
	}
	
	/// <summary>
	/// A speed of 0 returns without playing anything. A negative speed starts at the clip's end so
	/// it runs backwards. curAnimTime is length divided by the absolute speed, for example a 2 s
	/// clip at 1.3 gives about 1.54 s, and mid starts halfway through and halves it. A missing clip
	/// only logs a message and leaves the tracking fields as they were.
	/// </summary>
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
	/// Toggles the renderers of the given transform and all of its descendants in one pass.
	/// </summary>
	private void SetMenuVisible(Transform menu, bool visible)
	{
		Renderer[] curRenderers = menu.GetComponentsInChildren<Renderer>();
		foreach(Renderer curRenderer in curRenderers)
			curRenderer.enabled = visible;
	}
}
