/*
 * Simulates one bowling pin as a Rigidbody with a small state machine. InitBowlingPing resets the
 * pin and holds it kinematic until ActivePing hands it to physics. OnCollisionEnter reacts
 * differently to the ball, to other pins and to the lane and walls, adding impulses and moving the
 * centre of mass. FixedUpdate detects tipping, settles lightly touched pins and adds extra spin
 * after a curved ball hit. When a pin is judged fallen it reports its number to
 * BOW_GameProcess.NotifyPingFall, and both update methods do nothing while the game is over or
 * paused.
 */
using UnityEngine;

public class BOW_PingProcess : MonoBehaviour {
	
	/// <summary>
	/// Init is the standing, untouched state; both fall checks test for Fall before acting.
	/// </summary>
	private enum BOW_PingState
	{
		Init,
		HitByBall,
		HitByPing,
		SpecialRot,
		Shake,
		Fall,
		Over
	}
	
	private BOW_PingState pingState;
	private float rotateTime;
	/// <summary>
	/// Centre-of-mass height used while shaking; placing it below the origin makes the pin tend to
	/// right itself.
	/// </summary>
	private float offMass = -0.16f;
	private float shakeSpeed = 30f;
	private float rotateSpeed = 300f;
	/// <summary>
	/// After a ball hit, the special spin lasts this many seconds, and rotateTime is set to when it
	/// ends.
	/// </summary>
	private float rotateMaxTime = 1.5f;
	private float fallAngle = 12f;
	private Vector3 hitVelocity = Vector3.zero;
	
	public void InitBowlingPing() {
		pingState = BOW_PingState.Init;
		hitVelocity = Vector3.zero;
        rotateTime = 0;
		
        rigidbody.centerOfMass = Vector3.zero;
        rigidbody.velocity = Vector3.zero;			//更新速度为零
        rigidbody.angularVelocity = Vector3.zero;	//更新角速度为零
        rigidbody.rotation = Quaternion.identity;	//重置角度
        rigidbody.position = transform.position;	//重置位置
		// Being kinematic keeps the pin fixed in place until ActivePing is called.
		rigidbody.isKinematic = true;
	}
	
	public void ActivePing()
	{
		rigidbody.isKinematic = false;
	}
	
	// Use this for initialization
	void Start () {
		//算空气摩擦
		rigidbody.drag = 0.8f;
		//算表面摩擦
		rigidbody.angularDrag = 0.1f;
		//质量
		rigidbody.mass = 0.6f;
	}
	
	// Update is called once per frame
	void Update () {
				
		if(BOW_GameProcess.IsGameOver || BOW_GameProcess.IsGamePause)
		{
			return;
		}
		
	}
	
	void FixedUpdate()
	{		
		if(BOW_GameProcess.IsGameOver || BOW_GameProcess.IsGamePause)
		{
			return;
		}
		
		// 检测是否 倒下
		if(pingState != BOW_PingState.Fall)
		{
			float angle = Vector3.Angle(transform.up, Vector3.up);  
			// A tilt of 12 degrees or more from vertical counts as fallen.
			if(angle >= fallAngle)
			{
				// Raising the centre of mass slightly and tripling the angular velocity speed up
				// the fall.
				rigidbody.centerOfMass = new Vector3(0,0.02f,0);		
				pingState = BOW_PingState.Fall;
				// 倒下的时候，角速度咋个突增
				rigidbody.angularVelocity *= 3;
				
				// The pin number is the part of the name after the PingBaseName prefix, so
				// PingBaseName + "7" gives 7; int.TryParse writes 0 to pingIndex if the suffix is
				// not a number.
				string pingName = gameObject.name.Substring(BOW_GameProcess.PingBaseName.Length);
				int pingIndex = 1;
				int.TryParse(pingName,out pingIndex);
				Debug.Log("BowlingPing Fall ------" + pingIndex);
				BOW_GameProcess.NotifyPingFall(pingIndex);
			}			
		}
		
		if(pingState == BOW_PingState.Shake)
		{
			// Each step pulls the rotation deltaTime * 30 of the way toward upright and zeroes
			// velocity, so a lightly bumped pin wobbles back into place.
			rigidbody.rotation = Quaternion.Lerp(rigidbody.rotation, Quaternion.identity, Time.deltaTime * shakeSpeed);
			rigidbody.velocity = Vector3.zero;
		}
		
		if(pingState == BOW_PingState.SpecialRot || pingState == BOW_PingState.Fall)
		{
			if(Time.time >= rotateTime)
			{
				rotateTime = 0;	
			}

			if(rotateTime != 0)
			{
				float rotVal = 0;
				if(pingState == BOW_PingState.SpecialRot)
				{
					// Because rotateTime lies in the future, rotVal runs from -rotateSpeed (-300)
					// at the hit up to 0 when the spin ends, and a Fall pin uses 60% of that. Only
					// hitVelocity.y is ever set, so the extra rotation is about the Y axis.
					rotVal = ((Time.time - rotateTime)/rotateMaxTime) * rotateSpeed;
				}
				else
				{
					rotVal = ((Time.time - rotateTime)/rotateMaxTime) * rotateSpeed * 0.6f;
				}
				Quaternion rot = Quaternion.Euler(hitVelocity.x * Time.deltaTime,hitVelocity.y * Time.deltaTime * rotVal ,hitVelocity.z * Time.deltaTime );
                rigidbody.MoveRotation( rigidbody.rotation * rot);
			}
		}
	}
	
	// 全倒瓶子，测试碰撞体用
	public void DalrovioHitBall()
	{
		pingState = BOW_PingState.HitByBall;	
		rigidbody.centerOfMass = Vector3.zero;
		rigidbody.AddForce(Vector3.up * 10 * BOW_GameProcess.RealBounceOfBall,ForceMode.Impulse);
	}
		
	void OnCollisionEnter(Collision collision) {     
		
		if(collision.collider.name == BOW_GameProcess.BallName)
		{
			// A pin already in HitByBall, SpecialRot or Fall ignores further ball contacts.
			if(pingState == BOW_PingState.Init || pingState == BOW_PingState.HitByPing || pingState == BOW_PingState.Shake)
			{
				pingState = BOW_PingState.HitByBall;
				rigidbody.centerOfMass = Vector3.zero;

                // A strongly curved throw (|FireRotateVal| of 0.7 or more) that hits with sideways
                // relative speed above 0.1, or forward speed above 2, also makes the pin spin.
                if (Mathf.Abs(BOW_GameProcess.FireRotateVal) >= 0.7f)
				{
                    if (Mathf.Abs(collision.relativeVelocity.x) > 0.1f || Mathf.Abs(collision.relativeVelocity.z) > 2f)
					{
						Debug.Log("BOW_PingState.SpecialRot : " + gameObject.name);
						rotateTime = Time.time + rotateMaxTime;
						hitVelocity.y =  collision.relativeVelocity.magnitude;
						pingState = BOW_PingState.SpecialRot;
					}
				}
					
				ContactPoint contact = collision.contacts[0];				
				rigidbody.AddForce(contact.normal * BOW_GameProcess.RealBounceOfBall,ForceMode.Impulse);
				rigidbody.AddForce(Vector3.up * 0.3f * BOW_GameProcess.RealBounceOfBall,ForceMode.Impulse);
			}
		}
		else if(collision.collider.name.IndexOf(BOW_GameProcess.PingBaseName) == 0)
		{
			if(pingState == BOW_PingState.Init)
			{
				pingState = BOW_PingState.HitByPing;
				// A pin-to-pin contact at a relative speed of 0.5 or less only shakes the struck
				// pin; faster contacts bounce it along the contact normal.
				if(collision.relativeVelocity.magnitude <= 0.5f)
				{
					Debug.Log("BOW_PingState.Shake : " + gameObject.name);
					pingState = BOW_PingState.Shake;
					rigidbody.centerOfMass = new Vector3(0,offMass,0);					
					rigidbody.angularVelocity *= 0.3f;
					rigidbody.velocity *= 0.2f;
					rigidbody.velocity = new Vector3(rigidbody.velocity.x,0,rigidbody.velocity.z);					
				}
				else
				{					
					ContactPoint contact = collision.contacts[0];					
					rigidbody.AddForce(contact.normal * BOW_GameProcess.BounceOfPing,ForceMode.Impulse);
				}
			}			
		}
		else if(collision.collider.name == BOW_GameProcess.PlaneName
				|| collision.collider.name == BOW_GameProcess.BackWallName
				|| collision.collider.name == BOW_GameProcess.LeftWallName
				|| collision.collider.name == BOW_GameProcess.RightWallName
				|| collision.collider.name == BOW_GameProcess.UpWallName
				|| collision.collider.name == BOW_GameProcess.LeftChannelName
				|| collision.collider.name == BOW_GameProcess.RightChannelName)
		{
			if(pingState != BOW_PingState.Fall)
			{
				// Touching the floor, walls or channels counts as fallen immediately, with a
				// torque that tips the pin over.
				rigidbody.AddTorque(-Vector3.right * 10,ForceMode.Impulse);
				rigidbody.centerOfMass = Vector3.zero;
				pingState = BOW_PingState.Fall;
				
				string pingName = gameObject.name.Substring(BOW_GameProcess.PingBaseName.Length);
				int pingIndex = 1;
				int.TryParse(pingName,out pingIndex);
				Debug.Log("BowlingPing Fall ======" + pingIndex);
				BOW_GameProcess.NotifyPingFall(pingIndex);
			}			
		}
	}
}
