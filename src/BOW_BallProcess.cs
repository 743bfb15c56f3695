/*
 * Drives one bowling ball through the states Init, Ready, Force, Fly, Track, Channel, Hit and
 * Over. InitBall resets the ball for a player, SetBallReady and SetBallForce move the aim target
 * and camera, and FireBall applies the throw impulse and picks a spin type from the rotate value.
 * Update spins the hidden sample transform and moves the camera target, and FixedUpdate copies
 * that rotation onto the rigidbody and adds sideways hook force. Collisions, matched by collider
 * name, drive the later transitions, and SetBallOver reports the end of the throw to the game
 * process. InitBall relies on the references that Start looks up.
 */
using UnityEngine;
 
public class BOW_BallProcess : MonoBehaviour {
 
	Transform ballSample;
	Transform ballTarget;
	Transform ballDir;
	
	BOW_BallCamera cameraProcess;
	GameObject ballShadow;
	BOW_BallTrail trailLeft;
	BOW_BallTrail trailRight;
	GameObject lineEffect;
	GameObject rollEffect;
	GameObject rotateEffectRight;
	GameObject rotateEffectLeft;
	
	/// <summary>
	/// Equality checks on this value gate every branch in Update, FixedUpdate and OnCollisionEnter.
	/// </summary>
	BOW_BallState ballState = BOW_BallState.Init;
	/// <summary>
	/// Stays 0 until FireBall sets 1, 2 or 3 from the size of the rotate value.
	/// </summary>
	int ballType = 0;
	float flyRollSpeed = 200;
	float trackRollSpeed = 600;
	float flyRotateSpeed = 800;
	float trackRotateSpeed = 2000;
	float flyAngle = 15;
	float trackAngle = 65;
	float angleSpeed = 20;
	/// <summary>
	/// Below this z the hook force is about ten times stronger.
	/// </summary>
	float frictionZ = -10;
	/// <summary>
	/// The camera target stops following the ball once its z drops below this value.
	/// </summary>
	float stopCameraZ = -20;
	/// <summary>
	/// While in Track, crossing this z moves the camera closer, once per throw.
	/// </summary>
	float triggerCameraZ = 5;
	
	float runPower;
	/// <summary>
	/// Clamped to [-1, 1]; its sign is kept separately in runDir as 1, -1 or 0.
	/// </summary>
	float runRotate;
	float runDir;
	
	float curAngleSpeed;
	float curRotateSpeed;
	float curRollSpeed;
	
	bool isTriggerStop;
	bool isPlaySound;
	/// <summary>
	/// 0 means no pin has been hit yet; otherwise it holds the time nine seconds after the first
	/// pin contact.
	/// </summary>
	float firstHitTime;
	
	bool isEffectLine;
	bool isEffectRoll;
	bool isEffectRotate;
	
	GameObject ballModel1P_A;
	GameObject ballModel1P_B;
	GameObject ballModel2P_A;
	GameObject ballModel2P_B;
	
	/// <summary>
	/// The model is shown with its particle and trail children disabled. Physics is turned off by
	/// making the rigidbody kinematic, so the ball holds still until FireBall.
	/// </summary>
	public void InitBall(int playerIndex)
	{
		SetBallVisible(playerIndex,false,false);
		
		ballState = BOW_BallState.Init;
		ballType = 0;
		isTriggerStop = false;
		isPlaySound = false;
		firstHitTime = 0;
		isEffectLine = false;
		isEffectRoll = false;
		isEffectRotate = false;
		
		ballSample.rotation = Quaternion.identity;
		transform.rotation = Quaternion.identity;
		rigidbody.rotation = Quaternion.identity;
		rigidbody.isKinematic = true;
		
		cameraProcess.SetEnable(true);
		cameraProcess.SetFovEnable(false);
		cameraProcess.SetHeight(0.4f);
		cameraProcess.SetDistance(4);
		
		ballTarget.position = new Vector3(0,0.7f,-3.5f);
		ballDir.rotation = Quaternion.identity;
		ballDir.gameObject.SetActiveRecursively(true);
		ballShadow.SetActiveRecursively(false);
		trailLeft.ClearTrail();
		trailRight.ClearTrail();
		lineEffect.particleEmitter.ClearParticles();
		lineEffect.particleEmitter.emit = false;
		rollEffect.particleEmitter.ClearParticles();
		rollEffect.particleEmitter.emit = false;
		rotateEffectRight.particleEmitter.ClearParticles();
		rotateEffectRight.particleEmitter.emit = false;
		rotateEffectLeft.particleEmitter.ClearParticles();
		rotateEffectLeft.particleEmitter.emit = false;
	}
	
	/// <summary>
	/// Hides all four models, then shows one: player 0 uses the 1P pair and any other value the 2P
	/// pair. When is_Run is false, the particle and trail children of the shown model are switched
	/// off.
	/// </summary>
	public void SetBallVisible(int player,bool is_B,bool is_Run)
	{
		ballModel1P_A.SetActiveRecursively(false);
		ballModel1P_B.SetActiveRecursively(false);
		ballModel2P_A.SetActiveRecursively(false);
		ballModel2P_B.SetActiveRecursively(false);
		
		GameObject ball = null;
		if(player == 0)
		{
			if(is_B)
				ball = ballModel1P_B;
			else
				ball = ballModel1P_A;
		}
		else
		{
			if(is_B)
				ball = ballModel2P_B;
			else
				ball = ballModel2P_A;
		}
		// Turned on before the child search, so the particle and trail children are active and can
		// be found.
		ball.SetActiveRecursively(true);
		if(!is_Run)
		{
			ParticleRenderer[] particles = ball.GetComponentsInChildren<ParticleRenderer>();
			foreach(ParticleRenderer particle in particles)
			{
				particle.gameObject.SetActiveRecursively(false);
			}
			TrailRenderer[] trails = ball.GetComponentsInChildren<TrailRenderer>();
			foreach(TrailRenderer trail in trails)
			{
				trail.gameObject.SetActiveRecursively(false);
			}
		}
	}
	
	void Start () {
		
		// A value of 0 means a random ball: Random.Range(0,2) returns 0 or 1, giving prefab 1 or
		// 2, and both A and B use the same prefab. Otherwise the number is zero-padded, so 7
		// builds the names ending in 07_A and 07_B.
		if(BOW_GameProcess.Game1PBall == 0)
		{
			int ballNum = Random.Range(0,2) + 1;
			ballModel1P_A = BOW_GlobalProcess.CreatePrefabObject("BOW/Ball/BowlingBall0" + ballNum.ToString());
			ballModel1P_B = BOW_GlobalProcess.CreatePrefabObject("BOW/Ball/BowlingBall0" + ballNum.ToString());
		}
		else
		{
			int ballNum = BOW_GameProcess.Game1PBall;
			ballModel1P_A = BOW_GlobalProcess.CreatePrefabObject("BOW/Ball/Bowling_" + ballNum.ToString("00") + "_A");
			ballModel1P_B = BOW_GlobalProcess.CreatePrefabObject("BOW/Ball/Bowling_" + ballNum.ToString("00") + "_B");
		}
		
		if(BOW_GameProcess.Game2PBall == 0)
		{
			int ballNum = Random.Range(0,2) + 1;
			ballModel2P_A = BOW_GlobalProcess.CreatePrefabObject("BOW/Ball/BowlingBall0" + ballNum.ToString());
			ballModel2P_B = BOW_GlobalProcess.CreatePrefabObject("BOW/Ball/BowlingBall0" + ballNum.ToString());
		}
		else
		{
			int ballNum = BOW_GameProcess.Game2PBall;
			ballModel2P_A = BOW_GlobalProcess.CreatePrefabObject("BOW/Ball/Bowling_" + ballNum.ToString("00") + "_A");
			ballModel2P_B = BOW_GlobalProcess.CreatePrefabObject("BOW/Ball/Bowling_" + ballNum.ToString("00") + "_B");
		}
		
		initballModel(ballModel1P_A);
		initballModel(ballModel1P_B);
		initballModel(ballModel2P_A);
		initballModel(ballModel2P_B);
		
		ballSample = GameObject.Find(BOW_GameProcess.SampleName).transform;
		ballTarget = GameObject.Find(BOW_GameProcess.TargetName).transform;
		ballDir = GameObject.Find(BOW_GameProcess.DirName).transform;
		cameraProcess = GameObject.Find(BOW_GameProcess.CameraName).GetComponent<BOW_BallCamera>();
		ballShadow = GameObject.Find(BOW_GameProcess.ShadowName);
		trailLeft = transform.Find("BowlingBallTrailLeft").GetComponent<BOW_BallTrail>();
		trailRight = transform.Find("BowlingBallTrailRight").GetComponent<BOW_BallTrail>();
		trailLeft.SetAnimationSampleRate(0);
		trailRight.SetAnimationSampleRate(0);
		trailLeft.ClearTrail();
		trailRight.ClearTrail();
		lineEffect = GameObject.Find("BowlingBallLineEffect");
		rollEffect = GameObject.Find("BowlingBallRollEffect");
		rotateEffectRight = GameObject.Find("BowlingBallRotateEffectRight");
		rotateEffectLeft = GameObject.Find("BowlingBallRotateEffectLeft");
		// The sample, target and direction markers and this object's own renderer stay invisible;
		// only the child ball models are drawn.
		ballSample.renderer.enabled = false;
		ballTarget.renderer.enabled = false;
		ballDir.renderer.enabled = false;
		renderer.enabled = false;
	}
	
	/// <summary>
	/// Copies this object's layer to every object under the model, shortens its trails to 0.2 s,
	/// then parents the model at this ball's origin and hides it.
	/// </summary>
	private void initballModel(GameObject ballModel)
	{
		Component[] components = ballModel.GetComponentsInChildren<Component>();
		foreach(Component component in components)
		{
			component.gameObject.layer = gameObject.layer;
		}
		TrailRenderer[] trails = ballModel.GetComponentsInChildren<TrailRenderer>();
		foreach(TrailRenderer trail in trails)
		{
			trail.time = 0.2f;
		}
		ballModel.transform.parent = transform;
		ballModel.transform.localPosition = Vector3.zero;
		ballModel.transform.localRotation = Quaternion.identity;
		ballModel.SetActiveRecursively(false);
	}
	
	void Update() {
		if(BOW_GameProcess.IsGameOver || BOW_GameProcess.IsGamePause)
			return;
		
		// The camera target only tracks the ball after it is thrown. Height is the ball's y plus
		// 0.1, capped at 0.6, so a ball at 0.55 gives 0.6.
		if(ballState != BOW_BallState.Init && ballState != BOW_BallState.Ready && ballState != BOW_BallState.Force)
		{
			if(transform.position.z >= stopCameraZ)
			{
				float y = transform.position.y + 0.1f;
				if(y > 0.6f) y = 0.6f;
				
				ballTarget.position = new Vector3(transform.position.x,y,transform.position.z);
			}
		}
		
		lineEffect.transform.position = transform.position;
		rollEffect.transform.position = transform.position;
		rotateEffectRight.transform.position = transform.position;
		rotateEffectLeft.transform.position = transform.position;
		
		// Ends the throw nine seconds after the first pin contact, even if the ball never reaches
		// the plane or back wall.
		if(ballState != BOW_BallState.Over && firstHitTime !=0 && Time.time >= firstHitTime)
		{
            Debug.LogError("------Special NotifyOneHitOver------");
			SetBallOver();
		}
		
		if(!isTriggerStop)
		{
			if(transform.position.z <= triggerCameraZ && ballState == BOW_BallState.Track)
			{
				isTriggerStop = true;
				// Chooses one of two close-up camera settings with equal chance.
				if(Random.value>0.5f)
				{
					cameraProcess.SetHeight(0.1f);
					cameraProcess.SetDistance(2);
				}
				else
				{
					cameraProcess.SetHeight(0.05f);
					cameraProcess.SetDistance(1.8f);
				}
			}
		}
		
		if(ballState == BOW_BallState.Fly) 
		{
			if(ballType == 1)
			{
				ballSample.Rotate(Vector3.left * Time.deltaTime * flyRotateSpeed);
			}
			else if(ballType == 2)
			{
				ballSample.Rotate(Vector3.forward * Time.deltaTime * flyRollSpeed * runDir);
			}
			else if(ballType == 3)
			{
				ballSample.Rotate(Vector3.up * Time.deltaTime * flyRotateSpeed * runDir);
			}
		}
		else if(ballState == BOW_BallState.Track)
		{	
			// After landing, the spin eases from the fly speed of 800 toward 2000, and the roll
			// eases from 200 toward 600.
			curRotateSpeed = Mathf.Lerp(curRotateSpeed,trackRotateSpeed,Time.deltaTime * 2);
			curRollSpeed = Mathf.Lerp(curRollSpeed,trackRollSpeed,Time.deltaTime * 1);
			
			if(ballType == 1)
			{
				ballSample.Rotate(Vector3.left * Time.deltaTime * curRotateSpeed);
			}
			else if(ballType == 2)
			{
				ballSample.Rotate(Vector3.forward * Time.deltaTime * curRollSpeed * runDir);
			}
			else if(ballType == 3)
			{
				ballSample.Rotate(Vector3.up * Time.deltaTime * curRotateSpeed * runDir);
				// Type 3 also tilts the sample about the world forward axis until the ball's up
				// axis is 65° from vertical. From that point curAngleSpeed stays 0, because
				// nothing in Update raises it again.
				ballSample.Rotate(Vector3.forward * Time.deltaTime * curAngleSpeed * runDir,Space.World);
				
				float angle = Vector3.Angle(transform.up,Vector3.up);
				if(angle >= trackAngle)
				{
					curAngleSpeed = 0;
				}
			}
		}
		else if(ballState == BOW_BallState.Channel)
		{
			// In the channel the spin eases toward 70% of the track speed, which is 1400, and only
			// about the left axis.
			curRotateSpeed = Mathf.Lerp(curRotateSpeed,trackRotateSpeed * 0.7f,Time.deltaTime * 2);
			ballSample.Rotate(Vector3.left * Time.deltaTime * curRotateSpeed);
		}
		
		if(ballState == BOW_BallState.Track || ballState == BOW_BallState.Hit || ballState == BOW_BallState.Channel)
		{
			SetBallShadowPosition();
		}
		
	}
	
	void FixedUpdate() {
		if(BOW_GameProcess.IsGameOver || BOW_GameProcess.IsGamePause)
			return;
		
		if(ballState == BOW_BallState.Fly || ballState == BOW_BallState.Track)
		{
			// The rotation comes from the sample transform, not from physics torque.
			rigidbody.MoveRotation(ballSample.rotation);
			// A positive runRotate pushes toward -x. Past z −10 the push is 380 to 500 per unit,
			// or 200 more with the spin effect, and it stops after the first pin hit. For example,
			// 0.5 × 400 gives 200 × the step time. Before that point the push is only 30 to 50 per
			// unit.
			if(rigidbody.position.z <= frictionZ)
			{
				if(firstHitTime==0)
				{
					float extraSpeed = isEffectRotate?200:0;
					rigidbody.AddForce(Vector3.left * runRotate * (Random.Range(380f,500f) + extraSpeed) * Time.deltaTime);
				}
			}
			else
			{
				rigidbody.AddForce(Vector3.left * runRotate * Random.Range(30f,50f) * Time.deltaTime);
			}
		}
		else if(ballState == BOW_BallState.Channel)
		{
			rigidbody.MoveRotation(ballSample.rotation);
			rigidbody.AddForce(Vector3.back * Time.deltaTime);
		}
		else if(ballState == BOW_BallState.Over)
		{
			// Fades the velocity and spin toward zero by a fraction of 0.2 × the step time each
			// step.
			rigidbody.angularVelocity = Vector3.Lerp(rigidbody.angularVelocity,Vector3.zero,Time.deltaTime*0.2f);
			rigidbody.velocity = Vector3.Lerp(rigidbody.velocity,Vector3.zero,Time.deltaTime*0.2f);
		}
	}
	
	public void FireBall(Vector3 dir,float pow,float rotate)
	{
		// When the flag is set, DalrovioHitBall is called on the first ten entries of PingList
		// before the throw.
		if(BOW_GlobalProcess.g_AlwaysKO)
		{
            Debug.Log("發出球");
            GameObject ping;
            for (int i = 0; i < 10; i++)
            {
                ping = (GameObject)BOW_GameProcess.PingList[i];
                ping.GetComponent<BOW_PingProcess>().DalrovioHitBall();
            }
		}
		
		
		cameraProcess.SetEnable(true);
		cameraProcess.SetHeight(0.15f);
		cameraProcess.SetDistance(1.6f);

		ballState = BOW_BallState.Fly;
		
		rigidbody.isKinematic = false;
		// The rigidbody must be non-kinematic before the impulse, or the force does nothing.
		rigidbody.AddForce(dir * pow,ForceMode.Impulse);
		
		runPower = pow;
		runRotate = Mathf.Clamp(rotate,-1,1);
		
		if(runRotate > 0)
		{
			runDir = 1;
		}
		else if(runRotate < 0)
		{
			runDir = -1;
		}
		else
		{
			runDir = 0;
		}
		
		// |rotate| ≤ 0.3 gives type 1, ≥ 0.7 gives type 3, and anything between gives type 2. For
		// example, −0.5 gives type 2 with runDir −1.
		float absRotate = Mathf.Abs(runRotate);
		if(absRotate <= 0.3f)
		{
			ballType = 1;
		}
		else if(absRotate >= 0.7f)
		{
			ballType = 3;
		}
		else
		{
			ballType = 2;
		}
		
		// Starting tilt is runRotate × 15° about z, so −0.5 tilts by −7.5°.
		ballSample.rotation = Quaternion.Euler(new Vector3(0,0,runRotate*flyAngle));
		
		// Resets the speeds that Update eases while the ball is in Track.
		curAngleSpeed = angleSpeed;
		curRotateSpeed = flyRotateSpeed;
		curRollSpeed = flyRollSpeed;
	}
	
	public string GetBallState()
	{
		// Returns the enum member's name, such as "Fly".
		return ballState.ToString();
	}
	
	public void SetBallReady()
	{
		ballState = BOW_BallState.Ready;
		
		ballDir.gameObject.SetActiveRecursively(false);
		
		float y = transform.position.y + 0.1f;
		if(y > 0.6f) y = 0.6f;
		
		// Puts the camera target 2.4 units toward −z from the ball, using the same 0.6 height cap
		// as Update.
		ballTarget.position = new Vector3(transform.position.x,y,transform.position.z-2.4f);
	}
	
	public void SetBallForce()
	{
		ballState = BOW_BallState.Force;
		
		cameraProcess.SetEnable(true);
		// Starts the camera's gradual narrowing of the field of view.
		cameraProcess.SetFovEnable(true);
		cameraProcess.SetHeight(0.2f);
		cameraProcess.SetDistance(3.9f);
	}
	
	/// <summary>
	/// For a chosen, non-random ball, switches back to the A model with effects off. Trails are
	/// only stopped if the roll effect was started. Every particle emitter stops emitting.
	/// </summary>
	private void StopEffect()
	{
		if(BOW_GameProcess.GamePlayer == 0)
		{
			if(BOW_GameProcess.Game1PBall != 0)
			{
				SetBallVisible(BOW_GameProcess.GamePlayer,false,false);
			}
		}
		else
		{
			if(BOW_GameProcess.Game2PBall != 0)
			{
				SetBallVisible(BOW_GameProcess.GamePlayer,false,false);
			}
		}
		
		
		if(isEffectRoll)
		{
			trailLeft.StopTrail(0.4f);
			trailRight.StopTrail(0.4f);
		}
		lineEffect.particleEmitter.emit = false;
		rollEffect.particleEmitter.emit = false;
		rotateEffectRight.particleEmitter.emit = false;
		rotateEffectLeft.particleEmitter.emit = false;
	}
	
	/// <summary>
	/// StopEffect runs before the state becomes Over. The game process is notified, and camera
	/// following is turned off last.
	/// </summary>
	private void SetBallOver()
	{
		BOW_SoundProcess.PlaySound("voc_miss_1"); 
		
		StopEffect();
		
		ballState = BOW_BallState.Over;
		ballShadow.SetActiveRecursively(false);
		BOW_GameProcess.NotifyOneHitOver();
		cameraProcess.SetEnable(false);
	}
	
	/// <summary>
	/// A chosen ball gets its B model when type is 3 and power is at least 90, and the A model
	/// otherwise. In both cases the effect children are active, and the method returns before the
	/// particle effects. A random ball instead gets one per-type effect, only when power is at
	/// least 90.
	/// </summary>
	private void CheckEffect()
	{
		if(BOW_GameProcess.GamePlayer == 0)
		{
			if(BOW_GameProcess.Game1PBall != 0)
			{
				if(ballType == 3 && runPower >= 90)
				{
					SetBallVisible(BOW_GameProcess.GamePlayer,true,true);
				}
				else
				{
					SetBallVisible(BOW_GameProcess.GamePlayer,false,true);
				}
				return;
			}
		}
		else
		{
			if(BOW_GameProcess.Game2PBall != 0)
			{
				if(ballType == 3 && runPower >= 90)
				{
					SetBallVisible(BOW_GameProcess.GamePlayer,true,true);
				}
				else
				{
					SetBallVisible(BOW_GameProcess.GamePlayer,false,true);
				}
				return;
			}
		}
		
		if(ballType == 1 && runPower >= 90)
		{
			isEffectLine = true;
			lineEffect.particleEmitter.emit = true;
		}
		if(ballType == 2 && runPower >= 90)
		{
			isEffectRoll = true;
			trailLeft.StartTrail(0.9f,0.0f);
			trailRight.StartTrail(0.9f,0.0f);
			rollEffect.particleEmitter.emit = true;
		}
		if(ballType == 3 && runPower >= 90)
		{
			isEffectRotate = true;
			// Only one of the two rotate emitters runs, chosen by the handedness mode.
			if(BOW_GameProcess.IsRightHandMode)
				rotateEffectRight.particleEmitter.emit = true;
			else
				rotateEffectLeft.particleEmitter.emit = true;
		}
	}
	
	private void SetBallShadowPosition()
	{
		// Keeps the shadow 0.09 below the ball's centre.
		ballShadow.transform.position = new Vector3(transform.position.x,transform.position.y-0.09f,transform.position.z);
	}
	
	void OnCollisionEnter(Collision collision) {
		if(collision.collider.name == BOW_GameProcess.TrackName)
		{
			// Landing counts only from Fly, so effects and the roll sound start once per throw.
			if(ballState == BOW_BallState.Fly)
			{
				CheckEffect();
			
				BOW_SoundProcess.PlaySound("Roll");
				ballState = BOW_BallState.Track;
				ballShadow.SetActiveRecursively(true);
				SetBallShadowPosition();
			}
		}
		else if(collision.collider.name.IndexOf(BOW_GameProcess.PingBaseName) == 0)
		{
			if(ballState == BOW_BallState.Track || ballState == BOW_BallState.Hit)
			{
				StopEffect();
				ballState = BOW_BallState.Hit;
				// Each pin contact during Track or Hit spawns an effect at the first contact point
				// raised by 0.05. The deadline and strike sound are only set on the first one.
				ContactPoint contact = collision.contacts[0];
				Vector3 hitPos = contact.point;
				hitPos.y += 0.05f;
				BOW_GlobalProcess.CreateEffectObject("Bowling_ping",hitPos,Quaternion.identity);
				if(firstHitTime == 0)
				{
					firstHitTime = Time.time + 9;
					Debug.Log("firstHitTime : " + firstHitTime);
				}
				if(!isPlaySound)
				{
					isPlaySound = true;
					BOW_SoundProcess.PlaySound("Strike");
				}
			}
		}
		else if(collision.collider.name == BOW_GameProcess.PlaneName || collision.collider.name == BOW_GameProcess.BackWallName)
		{
			// Guards against notifying the game process twice.
			if(ballState != BOW_BallState.Over)
			{
				SetBallOver();
			}
		}
		else if(collision.collider.name == BOW_GameProcess.LeftChannelName || collision.collider.name == BOW_GameProcess.RightChannelName
			|| collision.collider.name == BOW_GameProcess.LeftWallName || collision.collider.name == BOW_GameProcess.RightWallName)
		{
			// Only a ball still in Fly or Track drops into the channel. The sample rotation is
			// reset so the channel spin is a clean roll about the left axis.
			if(ballState == BOW_BallState.Fly || ballState == BOW_BallState.Track)
			{
				Debug.Log("BOW_BallState.Channel");
				StopEffect();
				BOW_SoundProcess.PlaySound("voc_miss");
				ballState = BOW_BallState.Channel;
				ballSample.rotation = Quaternion.identity;
				cameraProcess.SetHeight(0.5f);
				cameraProcess.SetDistance(2.4f);
			}
		}
	}
	
	private enum BOW_BallState {
		Init,
		Ready,
		Force,
		Fly,
		Track,
		Channel,
		Hit,
		Over
	}
}
