/*
 * The loading process: the loading state (BOW_LoadState), the
 * wait that ends the loading and starts the game (the only caller of BOW_GameProcess.StartGame),
 * and, on the global object, the loading picture drawn over the screen while loading.
 */
using UnityEngine;
using System.Collections;

public class BOW_LoadingProcess : MonoBehaviour
{
	static BOW_LoadState g_LoadState = BOW_LoadState.LoadNone;

	static public void LoadingStart()
	{
		g_LoadState = BOW_LoadState.LoadIng;
	}

	static public bool IsLoading()
	{
		return g_LoadState != BOW_LoadState.LoadNone;
	}

	static public void LoadingClear()
	{
		g_LoadState = BOW_LoadState.LoadNone;
	}

	static public IEnumerator LoadingEnd(float seconds)
	{
		g_LoadState = BOW_LoadState.LoadWait;
		yield return new WaitForSeconds(seconds);
		g_LoadState = BOW_LoadState.LoadEnd;
		BOW_GameProcess.StartGame();
	}

	void OnGUI()
	{
		if (!IsLoading())
			return;

		GUI.depth = -10;
		GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), BOW_GUIProcess.GetLanguagePicture("loading"));
	}
}
