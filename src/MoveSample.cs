/*
 * Starts an endless iTween ping-pong move along x after a short delay.
 */
using UnityEngine;

public class MoveSample : MonoBehaviour
{

	// Use this for initialization
	void Start ()
    {
        iTween.MoveBy(gameObject, iTween.Hash("x", 2, "easeType", "easeInOutExpo", "loopType", "pingPong", "delay", .1));
    }
}
