/*
 * The achievement UI: a persistent object made on first use that
 * shows the achievement list by pages (mUI is set while it is open) and a "new achievement" note
 * for each newly earned one, one at a time, each for a few seconds (mInfoUI is set while shown).
 */
using UnityEngine;
using System.Collections;

public class MAchivementUIManager : MonoBehaviour
{
	/// <summary>
	/// Set only by Instance(), which makes the object lazily on the first call.
	/// </summary>
	static MAchivementUIManager g_Instance;

	public GameObject mUI;
	public GameObject mInfoUI;

	private const int pageSize = 5;
	private const float infoShowTime = 3.0f;
	private int page = 0;
	private Queue pendingList = new Queue();
	private int infoID = -1;
	private float infoEndTime = 0.0f;

	static public MAchivementUIManager Instance()
	{
		if (g_Instance == null)
		{
			GameObject manager = new GameObject("MAchivementUIManager");
			// DontDestroyOnLoad keeps the manager, its pending queue and its child UI objects
			// alive across scene loads.
			DontDestroyOnLoad(manager);
			g_Instance = manager.AddComponent<MAchivementUIManager>();
		}
		return g_Instance;
	}

	// 把新获得的成就逐一排入提示
	static public void GetSingleAchievement()
	{
		MAchivementUIManager manager = Instance();
		// A negative id means nothing new is left, so every newly earned id is queued in the order
		// it was taken.
		int id = AchievementManager.TakeNewAchievement();
		while (id >= 0)
		{
			manager.pendingList.Enqueue(id);
			id = AchievementManager.TakeNewAchievement();
		}
	}

	int PageCount()
	{
		// Ceiling division: with 12 achievements and pageSize 5, (12 + 4) / 5 = 3 pages.
		return (AchievementManager.g_List.Length + pageSize - 1) / pageSize;
	}

	GameObject CreateChild(string name)
	{
		GameObject child = new GameObject(name);
		// Parenting to the persistent manager lets the list and note objects outlive scene loads.
		child.transform.parent = transform;
		return child;
	}

	//------------------------------------------------------------
	public void OpenListUI()
	{
		// Opening it again while it is already open keeps the current page.
		if (mUI != null)
			return;
		mUI = CreateChild("AchievementListUI");
		page = 0;
	}

	public void CloseListUI()
	{
		if (mUI == null)
			return;
		Destroy(mUI);
		mUI = null;
	}

	public void ToPageGO(int step)
	{
		// Stops at the first or last page. For example, on page 2 of 3 (0-based), step +1 gives
		// Clamp(3, 0, 2) = 2.
		page = Mathf.Clamp(page + step, 0, PageCount() - 1);
	}

	public void CleanInfoJob()
	{
		if (mInfoUI != null)
			Destroy(mInfoUI);
		mInfoUI = null;
		infoID = -1;
	}

	void Update()
	{
		// realtimeSinceStartup is unaffected by Time.timeScale, so the 3 s display still runs out
		// while the game is paused.
		if (mInfoUI != null && Time.realtimeSinceStartup >= infoEndTime)
		{
			CleanInfoJob();
		}
		// This runs after the expiry check in the same Update, so the next queued note replaces an
		// expired one without a blank frame.
		if (mInfoUI == null && pendingList.Count > 0)
		{
			infoID = (int)pendingList.Dequeue();
			mInfoUI = CreateChild("AchievementInfoUI");
			infoEndTime = Time.realtimeSinceStartup + infoShowTime;
		}
	}

	void OnGUI()
	{
		// Layout units are one percent of the screen width and height.
		float w = Screen.width / 100.0f;
		float h = Screen.height / 100.0f;
		// A lower GUI.depth draws on top, so these boxes cover OnGUI output from scripts with a
		// higher depth.
		GUI.depth = -5;

		if (mUI != null)
		{
			GUI.Box(new Rect(w * 20, h * 10, w * 60, h * 80), "Achievements");
			GUI.Label(new Rect(w * 68, h * 12, w * 10, h * 5), (page + 1) + "/" + PageCount());

			for (int row = 0; row < pageSize; row++)
			{
				// For example, page 1 shows indices 5 to 9. The break ends the last, partly filled
				// page early.
				int index = page * pageSize + row;
				if (index >= AchievementManager.g_List.Length)
					break;

				AchievementManager.AchievementData data = AchievementManager.g_List[index];
				bool earned = AchievementManager.CheckAchievementGet(data.ID);
				// Progress is capped at the target, so an overshooting counter still shows, for
				// example, 10/10.
				int count = Mathf.Min(AchievementManager.GetVarCount(data.VarName), data.Target);
				float y = h * (20 + row * 13);
				GUI.Label(new Rect(w * 22, y, w * 44, h * 6), data.Title);
				GUI.Label(new Rect(w * 66, y, w * 12, h * 6), count + "/" + data.Target);
				if (earned)
					GUI.Label(new Rect(w * 66, y + h * 5, w * 12, h * 6), "Earned");
			}
		}

		if (mInfoUI != null)
		{
			AchievementManager.AchievementData data = AchievementManager.GetAchievement(infoID);
			GUI.Box(new Rect(w * 30, h * 4, w * 40, h * 14), "New achievement");
			// The box is still drawn when the id has no data; only the title is left out.
			if (data != null)
				GUI.Label(new Rect(w * 32, h * 10, w * 36, h * 6), data.Title);
		}
	}
}
