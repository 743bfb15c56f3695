/*
 * Keeps a static reference to the component set in Awake. Awake also sets several global feature
 * flags and picks the server address from mDebug.
 */
using UnityEngine;

public class MDefine_Center : MonoBehaviour {
	
	private static MDefine_Center Self;
	public string ServerUrl;
	public bool mDebug;
	public bool mShowDymsn;
	
	/// <summary>
	/// Returns null until an instance's Awake has run.
	/// </summary>
	public static MDefine_Center Instance() {
		return Self;
	}
	
	void Awake() {
		Self = this;
		
		BOW_GlobalProcess.sShowDemoText = false;
		
		BOW_GlobalProcess.g_UseAchivment = false;
		BOW_GlobalProcess.g_ChinaMoveVerson = false;
		BOW_GlobalProcess.g_UseShopping = true;
		BOW_GlobalProcess.sIsDemo = false;
		if(mDebug)
			ServerUrl = "http://server.example/test_bowling/manager.aspx?data=";
		else
			ServerUrl = "http://server.example/bowling/manager.aspx?data=";
	}
	
	// Update is called once per frame
	void Update () {
	}
}
