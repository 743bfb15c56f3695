/*
 * Keeps the camera trailing the object found by the target name. Each LateUpdate eases its yaw,
 * height and distance toward the target's heading, places it behind and above the target, then
 * looks at it. Following stays off until SetEnable(true).
 */
using UnityEngine;

public class BOW_BallCamera : MonoBehaviour {

	Transform target;
	bool enable;
	bool fovEnable;
	
	float currentDistance;
	float distance = 1f;
	float height = 1f;
	float heightDamping = 4f;
	float rotationDamping = 4f;
	float distanceDamping = 3f;
	
	void Start () {
		target = GameObject.Find(BOW_GameProcess.TargetName).transform;
		currentDistance = distance;
	}	
	
	void LateUpdate() {
		// The zoom runs before the enable check, so the field of view keeps narrowing toward 50
		// even while following is off.
		if(fovEnable) {
			camera.fov = Mathf.Lerp(camera.fov,50,Time.deltaTime*0.4f);
		}
	
		if(!enable) {
			return;
		}
		
		if(!target) {
			return;
		}
	
		float wantedRotationAngle = target.eulerAngles.y;
		float currentRotationAngle = transform.eulerAngles.y;
		// Damping times deltaTime is the lerp fraction: at 60 fps, 4 × 0.0167 ≈ 0.067, so about
		// 6.7% of the remaining gap closes each frame.
		currentRotationAngle = Mathf.LerpAngle(currentRotationAngle,wantedRotationAngle,rotationDamping * Time.deltaTime);
		
		float wantedHeight = target.position.y + height;
		float currentHeight = transform.position.y;
		currentHeight = Mathf.Lerp(currentHeight,wantedHeight,heightDamping*Time.deltaTime);
		
		float wantedDistance = distance;
		currentDistance = Mathf.Lerp(currentDistance,wantedDistance,distanceDamping * Time.deltaTime);
		
        Quaternion currentRotation = Quaternion.Euler(0,currentRotationAngle,0) ;
        Vector3 pos = target.position;
		// Backs off along the smoothed yaw only; the height from the separate lerp then replaces
		// y.
		pos -= currentRotation * Vector3.forward * currentDistance;
		pos = new Vector3(pos.x,currentHeight,pos.z);
		transform.position = pos;
		
		transform.LookAt(target);
	}
	
	public void SetEnable(bool val) {
		enable = val;
	}
	public void SetFovEnable(bool val) {
		fovEnable = val;
	}
	public void SetHeight(float val) {
		height = val;
	}
	
	public void SetDistance(float val) {
		distance = val;
	}
}
