/*
 * Controls the bowler avatar: its animations, visibility and transparency, its placement for
 * right- or left-handed play, and the timed release of the ball. InitPlayer must run first, since
 * it finds the model, sets wrap modes and speeds for the clips and locates the aim marker. InitHit
 * then places the player for a throw, NofityAngle picks one of twelve hold poses from an angle,
 * SetAction plays a clip, and SetStateAction queues the loop that follows it. A Throw arms
 * fireTime, and Update fires the ball through BOW_BallProcess when that time arrives, while
 * keeping the aim marker at the ball position and pointed along FireDirVal.
 */
using UnityEngine;

public class BOW_PlayerProcess : MonoBehaviour {	
		
	/// <summary>
	/// Playback speed of both throw clips; the release timing also divides the clip length by it.
	/// </summary>
	private float throwSpeed = 1.3f;
	
	/// <summary>
	/// Time at which Update releases the ball; 0 means no release is pending.
	/// </summary>
	private float fireTime = 0;
	private Transform ballDir;
	private GameObject model;
	public GameObject ballModelLeft;
	public GameObject ballModelRight;
	private bool isActive = true;
	
	public void InitPlayer()
	{
		model = transform.Find("PlayerModel").gameObject;
        AnimationState state = null;
        state = model.animation["Idle"];
		state.wrapMode = WrapMode.Loop;
		
		state = model.animation["Start"];
		state.wrapMode = WrapMode.Once;
        state.speed = Random.Range(0.78f, 0.84f);

        state = model.animation["selected"];
		state.wrapMode = WrapMode.Once;		
		state.speed = 1;
		
		state = model.animation["Happy"];
		state.wrapMode = WrapMode.Once;
		state.speed = 0.8f;
				
		state = model.animation["Unhappy"];
		state.wrapMode = WrapMode.Once;
		state.speed = 0.7f;
		
		state = model.animation["Hold"];
		state.wrapMode = WrapMode.Loop;
		
		state = model.animation["Hold_left"];
		state.wrapMode = WrapMode.Loop;
		
		state = model.animation["Swing"];
		state.wrapMode = WrapMode.Once;
		state.speed = 1.2f;
		
		state = model.animation["Swing_left"];
		state.wrapMode = WrapMode.Once;
		state.speed = 1.2f;
		
		state = model.animation["Swing_back"];
		state.wrapMode = WrapMode.Loop;
		
		state = model.animation["Swing_back_left"];
		state.wrapMode = WrapMode.Loop;

		state = model.animation["Throw"];
		state.wrapMode = WrapMode.Once;
		state.speed = throwSpeed;
		
		state = model.animation["Throw_left"];
		state.wrapMode = WrapMode.Once;
		state.speed = throwSpeed;
		
		// Sets up Hold_01 to Hold_12 and their left-hand twins, the poses that NofityAngle chooses
		// between.
		for(int i=0;i<12;i++)
		{
			state = model.animation["Hold_" + (i+1).ToString("00")];
			state.wrapMode = WrapMode.Loop;
			state.speed = 1;
			
			state = model.animation["Hold_left_" + (i+1).ToString("00")];
			state.wrapMode = WrapMode.Loop;
			state.speed = 1;
		}

		
		ballDir = GameObject.Find(BOW_GameProcess.DirName).transform;
		SetPlayerActive(false);				
		SetPlayerBallVisible(false);
		
		SetStateAction("Idle",UnityEngine.Random.Range(0.6f,0.9f));
	}
	
	public void SetPlayerActive(bool active)
	{
		isActive = active;
		// Only renderers are toggled, but isActive also stops Update and the gizmo drawing.
		MeshRenderer[] tmpList = GetComponentsInChildren<MeshRenderer>();
		foreach (MeshRenderer item in tmpList)
		{
			item.enabled = active;
		}
		
		SkinnedMeshRenderer[] meshList = GetComponentsInChildren<SkinnedMeshRenderer>();
		foreach (SkinnedMeshRenderer item in meshList)
		{
			item.enabled = active;
		}
	}
	
	public void InitHit()
	{
		if(BOW_GameProcess.IsRightHandMode)
		{
			// The player stands BallOffset to the side opposite the ball hand, so the marker
			// position in Update, which adds BallOffset back on that side, lands at x = 0.
			transform.position = new Vector3(-BOW_GameProcess.BallOffset,0,-0.6f);
		}
		else
		{
			transform.position = new Vector3(BOW_GameProcess.BallOffset,0,-0.6f);
		}
		transform.rotation = Quaternion.Euler(0,180,0);
		
		SetPlayerActive(true);
		SetPlayerBallVisible(false);
		
		model.animation.Stop();
		
		// A curStep of -1 matches no step, so the next NofityAngle call always starts a hold pose.
		curStep = -1;
		fireTime = 0;
		SetAlpha(0.6f);
	}
	
	public void SetAlpha(float val)
	{
		Transform op_1 = transform.Find("PlayerModel").Find("Object01");
		Transform op_2 = transform.Find("PlayerModel").Find("Object02");
		if(op_1)
		{			
			// Only the alpha changes; red, green and blue are kept.
			op_1.renderer.material.color = new Color(op_1.renderer.material.color.r,op_1.renderer.material.color.g,op_1.renderer.material.color.b,val);	
		}
		
		if(op_2)
		{			
			op_2.renderer.material.color = new Color(op_2.renderer.material.color.r,op_2.renderer.material.color.g,op_2.renderer.material.color.b,val);	
		}
	}
	
	public void SetPlayerBallVisible(bool val)
	{
		if(val)
		{
			if(BOW_GameProcess.IsRightHandMode)
			{
				ballModelRight.renderer.enabled = val;
				ballModelLeft.renderer.enabled = !val;
			}
			else
			{
				ballModelLeft.renderer.enabled = val;
				ballModelRight.renderer.enabled = !val;
			}
		}
		else
		{
			ballModelLeft.renderer.enabled = val;
			ballModelRight.renderer.enabled = val;
		}
	}
	// Update is called once per frame
	void Update () {
		
		if(!isActive)
		{
			return;
		}
		
		if(BOW_GameProcess.IsGameOver || BOW_GameProcess.IsGamePause)
		{
			return;
		}
		
		if(fireTime != 0 && Time.time >= fireTime)
		{
			fireTime = 0;
			float fireAngle = 0;
			if(UnityEngine.Random.value > 0.5f)
			{
				// The release angle is FireDirVal shifted by FireDirAccuracy to one side or the
				// other with equal chance. For example, FireDirVal 2 and accuracy 1 give 3 or 1
				// degrees, applied as a Y rotation of Vector3.back.
				fireAngle = BOW_GameProcess.FireDirVal + BOW_GameProcess.FireDirAccuracy;
			}
			else
			{
				fireAngle = BOW_GameProcess.FireDirVal - BOW_GameProcess.FireDirAccuracy;
			}			
			Vector3 dir = Quaternion.Euler(0,fireAngle,0) * Vector3.back;			
			GameObject.Find(BOW_GameProcess.BallName).GetComponent<BOW_BallProcess>().FireBall(dir,BOW_GameProcess.FirePower,BOW_GameProcess.FireRotateVal);
		}		
		
		Vector3 dirPos = transform.position;
		dirPos.y += 0.01f;
		if(BOW_GameProcess.IsRightHandMode)
		{
			dirPos.x += BOW_GameProcess.BallOffset;			
		}
		else
		{
			dirPos.x -= BOW_GameProcess.BallOffset;
		}
				 
		ballDir.rotation = Quaternion.Euler(0,BOW_GameProcess.FireDirVal,0);
		ballDir.position = dirPos;
	}
	
	void OnDrawGizmos()
	{				
		if(!isActive)
		{
			return;
		}
		
		// Draws the aim line in the editor, from 1 unit above the ball position to a point 10
		// units along the aim direction.
		Vector3 tPos = (transform.position + (Quaternion.Euler(0,BOW_GameProcess.FireDirVal,0) * Vector3.back) * 10);
		tPos.y += 1;
		if(BOW_GameProcess.IsRightHandMode)
		{
			tPos.x += BOW_GameProcess.BallOffset;
		}
		else
		{
			tPos.x -= BOW_GameProcess.BallOffset;
		}
		
		Vector3 ccPos = transform.position;
		ccPos.y += 1;
		if(BOW_GameProcess.IsRightHandMode)
		{
			ccPos.x += BOW_GameProcess.BallOffset;
		}
		else
		{
			ccPos.x -= BOW_GameProcess.BallOffset;
		}
		
		Gizmos.DrawLine(ccPos,tPos);
	}
		
	public void PlayAction(string sAnimName)
	{
        model.animation.Play(sAnimName);		
    	model.animation.Sample();
	}
	
	int curStep = -1;
	/// <summary>
	/// Maps the angle to a step from 1 to 12: above 900 gives 1, then each 80-wide band gives the
	/// next step down to 11 for above 80, and 80 or less gives 12. For example, 500 lies above 480,
	/// so step 6 plays Hold_06, or Hold_left_06 in left-hand mode.
	/// </summary>
	public void NofityAngle(float angle)
	{
		int step= 0;
		if(angle>900)
		{
			step = 1;
		}
		else if(angle>800)
		{
			step = 2;
		}	
		else if(angle>720)
		{
			step = 3;
		}
		else if(angle>640)
		{
			step = 4;
		}
		else if(angle>560)
		{
			step = 5;
		}
		else if(angle>480)
		{
			step = 6;
		}
		else if(angle>400)
		{
			step = 7;
		}
		else if(angle>320)
		{
			step = 8;
		}
		else if(angle>240)
		{
			step = 9;
		}
		else if(angle>160)
		{
			step = 10;
		}
		else if(angle>80)
		{
			step = 11;
		}
		else 
		{
			step = 12;
		}

		// Cross-fades only when the step changes, so repeated calls within the same band do not
		// restart the pose.
		if(curStep != step)
		{
			curStep = step;
			
			string actName = "Hold";
			if(!BOW_GameProcess.IsRightHandMode)
			{
				actName += "_left";
			}
			
			actName = actName + "_" + curStep.ToString("00");
			
			model.animation.CrossFade(actName, 0.5f,PlayMode.StopSameLayer);
		}
		
	}
	
	public void SetAction(string sAnimName)
	{
		if(!isActive)
		{
			Debug.LogError(sAnimName);
		}
		
		if(!BOW_GameProcess.IsRightHandMode)
		{
			// In this method, only Swing and Throw are swapped for left-hand clips; other names
			// play unchanged.
			if(sAnimName == "Swing" || sAnimName == "Throw")
			{
				sAnimName = sAnimName + "_left";
			}
		}
		
		// =================
		// overrite anim
		model.animation.CrossFade(sAnimName,0.3f,PlayMode.StopSameLayer);
		
		// Some clips get a follow-up loop queued behind them: Idle after Start, Happy or Unhappy,
		// and Swing_back after a swing.
		if(sAnimName == "Start" || sAnimName == "Happy" || sAnimName == "Unhappy")
		{
			SetStateAction("Idle",0.8f);
		}
		else if(sAnimName == "Swing" || sAnimName == "Swing_left")
		{
			SetStateAction("Swing_back",0.5f);
		}
		else if(sAnimName == "Throw" || sAnimName == "Throw_left")
		{
			if(fireTime == 0)
			{
				AnimationState state = model.animation[sAnimName];
				// Schedules the release 70% of the way through the throw clip in real time. For
				// example, a 2-second clip at speed 1.3 releases after 2 × 0.7 / 1.3 ≈ 1.08
				// seconds; a release that is already pending is kept.
				fireTime = Time.time + (state.length * 0.7f / throwSpeed);
			}
		}
	}
	
	/// <summary>
	/// Queues the clip with CompleteOthers, so it starts only after the other playing animations
	/// end, following the clip SetAction started rather than cutting it off; the speed is then set
	/// on the queued state.
	/// </summary>
	public void SetStateAction(string sAnimName,float speed)
	{
		if(!BOW_GameProcess.IsRightHandMode)
		{
			// Hold and Swing_back have left-hand versions; Idle does not.
			if(sAnimName == "Hold" || sAnimName =="Swing_back")
			{
				sAnimName = sAnimName + "_left";
			}
		}
		
		// ================
		// append anim
		AnimationState state = model.animation.CrossFadeQueued(sAnimName,0.3f,QueueMode.CompleteOthers,PlayMode.StopSameLayer);
		state.speed = speed;		
	}
}
