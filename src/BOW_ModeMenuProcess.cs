/*
 * Runs a two-page game-mode selection screen. Awake collects each page's buttons from menuRoot
 * into two lists, and changePage shows one page, hides the other, refreshes the lock icons and
 * highlights one entry. Touch raycasts and messages from a global input queue either move the
 * highlight through onMenuMove or pick an action through onMenuSelect and onMenuEsc. Those
 * handlers only record nextSceneName, and Update performs the scene change on a later frame. While
 * the intro animation started in Start is playing, Update only polls it, so input and scene
 * changes wait until it ends.
 */
using UnityEngine;

public class BOW_ModeMenuProcess : MonoBehaviour {

    /// <summary>
    /// Empty means stay on this screen. Any other value is taken by Update as the scene to leave
    /// for.
    /// </summary>
    private string nextSceneName = string.Empty;

    /// <summary>
    /// Indexed by (curPage - 1) * 4 + menuIndex, so page 1 uses entries 0–3 and page 2 uses 4–6.
    /// The array therefore needs at least 7 textures.
    /// </summary>
    public Texture2D[] adTex;

    public Transform uiCamera;

    public Transform menuRoot;

    /// <summary>
    /// Position of the highlighted entry within menuList, whichever page list it currently refers
    /// to.
    /// </summary>
    private int menuIndex;

    private string curAnimName = string.Empty;

    /// <summary>
    /// Earliest Time.time at which onMenuMove accepts another move.
    /// </summary>
    private float lastMoveTime;

    private float moveDelayTime;

    private float menuAnimSpeed = 1.0f;

    private GameObject curHilightMenu;

    /// <summary>
    /// Together with curAnimName, this marks an animation in progress. A non-empty curAnimName
    /// makes Update do nothing but poll that animation.
    /// </summary>
    private Transform curAnimMenu;

    private float curAnimTime;

    /// <summary>
    /// Assigned by reference to menuList1 or menuList2 in changePage, so it is an alias of the
    /// active page's list rather than a copy.
    /// </summary>
    private System.Collections.ArrayList menuList = new System.Collections.ArrayList();

    /// <summary>
    /// Holds the "The ball mark" child of each page-1 button. Their parents are what get shown or
    /// hidden per page.
    /// </summary>
    private System.Collections.ArrayList menuList1 = new System.Collections.ArrayList();

    private System.Collections.ArrayList menuList2 = new System.Collections.ArrayList();

    private int curPage = 1;

    private GameObject leftArrowMenu;

    private GameObject rightArrowMenu;

    private GameObject backButtonMenu;

    private GameObject okButtonMenu;

    void Awake() {
        // Global state must be initialised first, because initMenu calls changePage, which reads
        // the mode lock flags from BOW_GlobalProcess.
        BOW_GlobalProcess.InitGlobal();
        this.initMenu();
    }

    void Start() {
        BOW_SoundProcess.PlayMusic("MainMenu");
        BOW_GlobalProcess.SetFifoScene(1, 1);
        BOW_GlobalProcess.SetFifoScene(2, 1);
        BOW_GlobalProcess.ClearFifoMessage();
        BOW_LoadingProcess.LoadingClear();
        // Reset on every entry to this screen, so a previous run's score or player setting does
        // not carry over.
        BOW_GameProcess.ChallengeScore = 0;
        BOW_GameProcess.IsSingleMode = true;

        // Until this clip finishes, Update ignores both input and scene changes.
        this.playMenuAnim(this.menuRoot, "Bowling_UI_Mode selection", this.menuAnimSpeed, false, WrapMode.Once);
    }

    void initMenu() {
        this.menuList1.Clear();
        // Find paths must match the hierarchy exactly. A missing child makes .gameObject throw
        // here.
        this.menuList1.Add(this.menuRoot.Find("Buttion_Challenge mode single/The ball mark").gameObject);
        this.menuList1.Add(this.menuRoot.Find("Buttion_The general pattern of double/The ball mark").gameObject);
        this.menuList1.Add(this.menuRoot.Find("Buttion_Spare mode single/The ball mark").gameObject);
        this.menuList1.Add(this.menuRoot.Find("Buttion_Fill double mode/The ball mark").gameObject);

        this.menuList2.Clear();
        this.menuList2.Add(this.menuRoot.Find("Buttion_Challenge mode single2/The ball mark").gameObject);
        this.menuList2.Add(this.menuRoot.Find("Buttion_The general pattern of double2/The ball mark").gameObject);
        this.menuList2.Add(this.menuRoot.Find("Buttion_Spare mode single2/The ball mark").gameObject);

        this.menuList.Clear();

        this.leftArrowMenu = this.menuRoot.Find("The left button").gameObject;
        this.rightArrowMenu = this.menuRoot.Find("The right button").gameObject;
        this.backButtonMenu = this.menuRoot.Find("return").gameObject;
        this.okButtonMenu = this.menuRoot.Find("confirm").gameObject;

        // With first set to true, the arrow colliders keep whatever state they already had in the
        // scene.
        this.changePage(1, true);
    }

    /// <summary>
    /// Both arrow renderers are hidden first, and then only the arrow leading to the other page is
    /// shown. When first is false, the colliders follow the same pattern.
    /// </summary>
    void changePage(int page, bool first) {
        this.curPage = page;

        this.leftArrowMenu.renderer.enabled = false;
        this.rightArrowMenu.renderer.enabled = false;

        if (!first)
        {
            this.leftArrowMenu.collider.enabled = false;
            this.rightArrowMenu.collider.enabled = false;
        }

        if (page == 1)
        {
            // A flag of 0 means the mode is locked, so its lock icon is drawn.
            if (BOW_GlobalProcess.g_ModeLock1a == 0)
                menuRoot.Find("Buttion_Spare mode single/lock").renderer.enabled = true;
            else
                menuRoot.Find("Buttion_Spare mode single/lock").renderer.enabled = false;

            if (BOW_GlobalProcess.g_ModeLock1b == 0)
                menuRoot.Find("Buttion_Fill double mode/lock").renderer.enabled = true;
            else
                menuRoot.Find("Buttion_Fill double mode/lock").renderer.enabled = false;

            this.rightArrowMenu.renderer.enabled = true;
            if (!first)
                this.rightArrowMenu.collider.enabled = true;

            for (int i = 0; i < this.menuList1.Count; i++)
            {
                GameObject go = this.menuList1[i] as GameObject;
                // Each entry is un-highlighted before it is shown, so no stale highlight survives
                // a page switch.
                this.notifyMenuState(go, BOW_MenuState.DisActive, 0);
                go.transform.parent.gameObject.SetActiveRecursively(true);
            }

            for (int i = 0; i < this.menuList2.Count; i++)
            {
                GameObject go = this.menuList2[i] as GameObject;
                go.transform.parent.gameObject.SetActiveRecursively(false);
            }
            // Returning from page 2 lands on the last entry, index 3, so moving left from page 2's
            // first entry continues to its neighbour. The initial load starts at index 0.
            if (first)
            {
                this.menuIndex = 0;
            }
            else
            {
                this.menuIndex = 3;
            }
            this.menuList = this.menuList1;
        }
        else
        {
            if (BOW_GlobalProcess.g_ModeLock2a == 0)
                menuRoot.Find("Buttion_Challenge mode single2/lock").renderer.enabled = true;
            else
                menuRoot.Find("Buttion_Challenge mode single2/lock").renderer.enabled = false;

            if (BOW_GlobalProcess.g_ModeLock2b == 0)
                menuRoot.Find("Buttion_The general pattern of double2/lock").renderer.enabled = true;
            else
                menuRoot.Find("Buttion_The general pattern of double2/lock").renderer.enabled = false;

            this.leftArrowMenu.renderer.enabled = true;
            if (!first)
                this.leftArrowMenu.collider.enabled = true;

            for (int i = 0; i < this.menuList1.Count; i++)
            {
                GameObject go = this.menuList1[i] as GameObject;
                go.transform.parent.gameObject.SetActiveRecursively(false);
            }

            for (int i = 0; i < this.menuList2.Count; i++)
            {
                GameObject go = this.menuList2[i] as GameObject;
                this.notifyMenuState(go, BOW_MenuState.DisActive, 0);
                go.transform.parent.gameObject.SetActiveRecursively(true);
            }

            this.menuIndex = 0;

            this.menuList = this.menuList2;
        }

        // notifyMenuState reads curPage and menuIndex to pick the description texture, so both
        // must already be set at this point.
        this.curHilightMenu = this.menuList[this.menuIndex] as GameObject;
        this.notifyMenuState(this.curHilightMenu, BOW_MenuState.Active, 0);
    }

    void onMenuMove(int row) {
        // Throttle: calls arriving before lastMoveTime are dropped, including their sound.
        if (Time.time < this.lastMoveTime)
            return;

        this.lastMoveTime = Time.time + this.moveDelayTime;

        BOW_SoundProcess.PlaySound("MenuMove");

        if (this.menuList.Count == 0)
            return;

        // C# remainder keeps the sign: with 4 entries, row -1 gives -1 and row 5 gives 1. This
        // keeps a move within one list length.
        int moveIndex = row % this.menuList.Count;
        int newIndex = this.menuIndex + moveIndex;

        // Example: page 2, index 0, row -1 gives newIndex -1, which switches to page 1 at index 3.
        // On page 1 the move is ignored.
        if (newIndex < 0)
        {
            if (this.curPage == 1)
                return;

            this.changePage(1, false);
            return;
        }

        // Example: page 1, index 3, row 1 gives newIndex 4, which is past 3, so the screen
        // switches to page 2 at index 0. Past the end of page 2 nothing happens.
        if (newIndex > (this.menuList.Count - 1))
        {
            if (this.curPage == 1)
                this.changePage(2, false);
            return;
        }

        this.menuIndex = newIndex;

        GameObject newMenu = this.menuList[this.menuIndex] as GameObject;

        this.notifyMenuState(this.curHilightMenu, BOW_MenuState.DisActive, 0);
        this.notifyMenuState(newMenu, BOW_MenuState.Active, 0);

        this.curHilightMenu = newMenu;
    }

    void onMenuSelect() {
        BOW_SoundProcess.PlaySound("MenuSelect");
        // Default destination, which the branches below may override. Locked entries call
        // GoModeBuyMenu, and that rewrites nextSceneName.
        this.nextSceneName = "BOW_Character1PMenu";

        if (this.curPage == 1)
        {
            if (this.menuIndex == 0)
            {
                BOW_GameProcess.GameMode = 1;
                BOW_GameProcess.IsSingleMode = true;
            }
            else if (this.menuIndex == 1)
            {
                BOW_GameProcess.GameMode = 1;
                BOW_GameProcess.IsSingleMode = false;
            }
            else if (this.menuIndex == 2)
            {
                // Page-1 entries 2 and 3 are gated by g_ModeLock1a and g_ModeLock1b, the same
                // flags changePage uses for their lock icons.
                if (BOW_GlobalProcess.g_ModeLock1a == 0)
                    GoModeBuyMenu(1);
                else
                {
                    BOW_GameProcess.GameMode = 2;
                    BOW_GameProcess.IsSingleMode = true;
                }
            }
            else if (this.menuIndex == 3)
            {
                if (BOW_GlobalProcess.g_ModeLock1b == 0)
                    GoModeBuyMenu(1);
                else
                {
                    BOW_GameProcess.GameMode = 2;
                    BOW_GameProcess.IsSingleMode = false;
                }
            }
        }
        else
        {
            if (this.menuIndex == 0)
            {
                if (BOW_GlobalProcess.g_ModeLock2a == 0)
                    GoModeBuyMenu(2);
                else
                {
                    BOW_GameProcess.GameMode = 3;
                    BOW_GameProcess.IsSingleMode = true;
                }

            }
            else if (this.menuIndex == 1)
            {
                if (BOW_GlobalProcess.g_ModeLock2b == 0)
                    GoModeBuyMenu(2);
                else
                {
                    BOW_GameProcess.GameMode = 3;
                    BOW_GameProcess.IsSingleMode = false;
                }
            }
            else if (this.menuIndex == 2)
            {
                // The third page-2 entry uses mode 1 in single mode but routes to a different
                // scene than the default.
                BOW_GameProcess.GameMode = 1;
                BOW_GameProcess.IsSingleMode = true;
                this.nextSceneName = "BOW_ChallengeMenu";
            }
        }
    }

    /// <summary>
    /// BuyIndex is 1 for page-1 locks and 2 for page-2 locks. It selects the price in g_ModeMoney
    /// and is handed to the buy screen.
    /// </summary>
    void GoModeBuyMenu(int BuyIndex)
    {
        if (!BOW_GlobalProcess.g_UseShopping)
        {
            // With shopping off, selecting a locked mode clears the pending scene, so the
            // selection does nothing.
            this.nextSceneName = string.Empty;
            return;
        }

        // Example: money 50 and price 80 give -30, so the player is sent to the add-money screen
        // instead of the buy screen.
        if (BOW_GlobalProcess.g_Money - BOW_GlobalProcess.g_ModeMoney[BuyIndex] < 0)
        {
            BOW_AddMoneyMenuProcess.EnterIndex = 1;
            BOW_AddMoneyMenuProcess.EnterSelf = false;
            this.nextSceneName = "BOW_AddMoneyMenu";
        }
        else
        {
            BOW_ModeBuyMenuProcess.BuyIndex = BuyIndex;
            this.nextSceneName = "BOW_ModeBuyMenu";
        }
    }

    void onMenuEsc() {
        BOW_SoundProcess.PlaySound("MenuSelect");
        this.nextSceneName = "BOW_MainMenu";
    }

    void notifyMenuState(GameObject hitMenu, BOW_MenuState state, int index) {
        if (state == BOW_MenuState.Active)
        {
            // Highlighting works by toggling the renderer of a "300 points_choose" sibling under
            // the same button parent.
            hitMenu.transform.parent.Find("300 points_choose").renderer.enabled = true;

            // Example: page 2, index 1 gives texture 5. This uses menuIndex rather than hitMenu,
            // so callers set menuIndex before activating.
            int indexNo = (this.curPage - 1) * 4 + this.menuIndex;
            menuRoot.Find("Text description2/AD_All the double description model").renderer.material.mainTexture = this.adTex[indexNo];
        }
        else
        {
            hitMenu.transform.parent.Find("300 points_choose").renderer.enabled = false;
        }
    }

    /// <summary>
    /// Turns a tapped entry into a relative move, so throttling and highlighting go through
    /// onMenuMove. Example: current index 1 and tapped index 3 give onMenuMove(2). Objects not
    /// found in the current list are ignored.
    /// </summary>
    void moveToMenu(GameObject menu) {
        if (this.curHilightMenu == menu)
            return;

        for (int i = 0; i < this.menuList.Count; i++)
        {
            if (this.menuIndex == i)
                continue;

            GameObject hitMenu = this.menuList[i] as GameObject;
            if (hitMenu == menu)
            {
                this.onMenuMove(i - this.menuIndex);
                break;
            }
        }
    }

    void checkTouchInput() {
        if (this.uiCamera == null)
            return;

        if (BOW_GlobalProcess.IsFingerDown()) {
            // The finger position is cast through the UI camera, and the first collider hit
            // decides the action.
            Ray ray = this.uiCamera.camera.ScreenPointToRay(BOW_GlobalProcess.GetFingerPosition());
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit, Mathf.Infinity))
	        {
                GameObject hitMenu = hit.transform.gameObject;
                // Arrows and the two buttons are tested before list entries. Tapping the
                // highlighted entry selects it, and tapping another entry only moves the highlight
                // to it.
                if (hitMenu == this.leftArrowMenu)
                {
                    // The target page is set directly, without checking which page is currently
                    // shown.
                    this.changePage(1, false);
                }
                else if (hitMenu == this.rightArrowMenu)
                {
                    this.changePage(2, false);
                }
                else if (hitMenu == this.backButtonMenu)
                {
                    this.onMenuEsc();
                }
                else if (hitMenu == this.okButtonMenu)
                {
                    this.onMenuSelect();
                }
                else if (this.curHilightMenu != hitMenu)
                {
                    this.moveToMenu(hitMenu);
                }
                else
                {
                    this.onMenuSelect();
                }
 	        }
        }
    }

    void updateUIAnim() {
        // Once the clip stops, the animation state is cleared. Queued input that arrived during
        // the animation is discarded, so it cannot fire when control resumes.
        if (!this.curAnimMenu.animation.IsPlaying(this.curAnimName))
        {
            this.curAnimName = string.Empty;
            this.curAnimTime = 0.0f;
            this.curAnimMenu = null;
            BOW_GlobalProcess.ClearFifoMessage();
        }
    }

    void playMenuAnim(Transform menu, string animName, float speed, bool mid, WrapMode mode) {
        // A speed of 0 is rejected before any state is touched, which also avoids dividing by zero
        // below.
        if (speed == 0.0f)
            return;

        AnimationState state = menu.animation[animName];
        // AnimationState converts to false when the clip is missing. In that case only a log entry
        // is written, and curAnimName stays empty, so Update is not blocked.
        if (state)
        {
            state.speed = speed;
            state.wrapMode = mode;

            // A negative speed plays the clip backwards, so it starts from the end.
            if (speed < 0.0f)
                state.time = state.length;
            else
                state.time = 0.0f;

            float absSpeed = Mathf.Abs(state.speed);

            this.curAnimMenu = menu;
            this.curAnimName = animName;
            // Expected duration in seconds. Example: a 2 s clip at speed 0.5 gives 4 s, and
            // starting mid-clip halves that to 2 s.
            this.curAnimTime = state.length / absSpeed;
            if (mid)
            {
                state.time = state.length / 2.0f;
                this.curAnimTime /= 2.0f;
            }

            menu.animation.Play(animName);
        }
        else
        {
            Debug.Log("Can not found anim: " + animName);
        }
    }

    void checkFifoMenu()
    {
        string msg = BOW_GlobalProcess.GetFifoMsg(true);

        // Substring matching with first-match-wins in this order. Left and Up both move by -1, and
        // Right and Down both move by +1.
        if (msg.IndexOf("Left:Down") >= 0)
        {
            this.onMenuMove(-1);
        }
        else if (msg.IndexOf("Right:Down") >= 0)
        {
            this.onMenuMove(1);
        }
        else if (msg.IndexOf("Up:Down") >= 0)
        {
            this.onMenuMove(-1);
        }
        else if (msg.IndexOf("Down:Down") >= 0)
        {
            this.onMenuMove(1);
        }
        else if (msg.IndexOf("Back:Down") >= 0)
        {
            this.onMenuEsc();
        }
        else if (msg.IndexOf("Enter:Down") >= 0)
        {
            this.onMenuSelect();
        }
    }

    void Update() {
        // Three phases, in priority order: finish the animation, leave for a pending scene, then
        // read input.
        if (this.curAnimName != string.Empty)
        {
            this.updateUIAnim();
            return;
        }

        if (this.nextSceneName != string.Empty)
        {
            // The main menu goes through ReturnMainMenu instead of ChangeLevel.
            if (this.nextSceneName == "BOW_MainMenu")
            {
                BOW_GlobalProcess.ReturnMainMenu();
            }
            else
            {
                BOW_GlobalProcess.ChangeLevel(this.nextSceneName);
            }
            // Once a scene is pending, input is no longer read.
            return;
        }

        if (BOW_GlobalProcess.g_UseTouchMenu)
        {
            // Touch is checked before the input queue, so both may act in the same frame.
            this.checkTouchInput();
        }

        this.checkFifoMenu();
    }

}
