using UnityEngine;

public class TestAchievement : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}	
}
