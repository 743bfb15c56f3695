/*
 * Plain data for one trail sample: position, up direction and time.
 */
using UnityEngine;

class TrailSection {
	public Vector3 point;
	public Vector3 upDir;
	public float time;
}
