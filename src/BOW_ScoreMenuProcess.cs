/*
 * Slides a bowling score panel in from the left, holds it, then slides it back out, filled with
 * one player's results for three frames in a row ending at the given round. ShowScore is the entry
 * point and runs as a coroutine. It picks the head texture and background, labels the three
 * columns and hides every score digit. ShowScoreCommon, or ShowScoreSpecial for the tenth frame in
 * game mode 1, then re-enables only the digits that have data. Motion is driven only through
 * scoreState, which Update reads each frame to ease the panel toward its target.
 */
using System.Collections;
using UnityEngine;

public class BOW_ScoreMenuProcess : MonoBehaviour
{
    public Texture2D normalBG;

    public Texture2D specialBG;

    public Texture2D boyHead;

    public Texture2D girlHead;

    /// <summary>
    /// Looked up by value: entries 0 to 9 are used for digits and pin counts, and the fill methods
    /// also use 10 for "/", 11 for "X" and 13 for "-".
    /// </summary>
    public Texture2D[] numTexture1;

    /// <summary>
    /// Round labels, looked up by the round number itself (numTexture2[round]); ten is spelled from
    /// entries 1 and 0.
    /// </summary>
    public Texture2D[] numTexture2;

    private Transform headMenu;

    private Transform bgMenu;

    /// <summary>
    /// Column highlight frames; SetBackGround turns all four off and then enables exactly one.
    /// </summary>
    private Transform markMenu1;

    private Transform markMenu2;

    private Transform markMenu3;

    private Transform markMenu4;

    /// <summary>
    /// 0 leaves the panel where it is, 1 eases it to the origin and 2 eases it back to x = -8; only
    /// ShowScore changes it.
    /// </summary>
    private int scoreState;

    private void Start()
    {
        this.headMenu = base.transform.Find("Jack");
        this.bgMenu = base.transform.Find("score");
        this.markMenu1 = base.transform.Find("Frame1");
        this.markMenu2 = base.transform.Find("Frame2");
        this.markMenu3 = base.transform.Find("Frame3");
        this.markMenu4 = base.transform.Find("Frame4");
        // The panel is parked off screen at x = -8 until ShowScore brings it in.
        base.transform.localPosition = new Vector3(-8f, 0f, 0f);
    }

    private void Update()
    {
        if (this.scoreState == 1)
        {
            // Exponential easing: each frame covers deltaTime*3 of the remaining distance, about
            // 5% at 60 fps, so the panel slows as it nears the target.
            base.transform.localPosition = Vector3.Lerp(base.transform.localPosition, Vector3.zero, Time.deltaTime * 3f);
        }
        else if (this.scoreState == 2)
        {
            base.transform.localPosition = Vector3.Lerp(base.transform.localPosition, new Vector3(-8f, 0f, 0f), Time.deltaTime * 3f);
        }
    }

    /// <summary>
    /// player is 0 or 1 and round is a 1-based frame number; any other player value leaves the head
    /// texture from the previous call.
    /// </summary>
    public IEnumerator ShowScore(int player, int round)
    {
        if (player == 0)
        {
            // A Game1P or Game2P value of 0 selects the boy head; any other value selects the girl
            // head.
            if (BOW_GameProcess.Game1P == 0)
            {
                this.SetHeadTexture(true);
            }
            else
            {
                this.SetHeadTexture(false);
            }
        }
        else if (player == 1)
        {
            if (BOW_GameProcess.Game2P == 0)
            {
                this.SetHeadTexture(true);
            }
            else
            {
                this.SetHeadTexture(false);
            }
        }
        this.SetBackGround(round);
        // Both optional label slots are hidden first, so a previous round-10 display leaves no
        // stray digits.
        base.transform.Find("ScoreRound3").renderer.enabled = false;
        base.transform.Find("ScoreRound4").renderer.enabled = false;
        // Rounds 1 and 2 both label columns 1, 2 and 3, so three frames are always listed; later
        // rounds label round-2 to round, e.g. round 5 gives 3, 4, 5.
        if (round == 1 || round == 2)
        {
            base.transform.Find("ScoreRound3").renderer.enabled = true;
            base.transform.Find("ScoreRound1").renderer.material.mainTexture = this.numTexture2[1];
            base.transform.Find("ScoreRound2").renderer.material.mainTexture = this.numTexture2[2];
            base.transform.Find("ScoreRound3").renderer.material.mainTexture = this.numTexture2[3];
        }
        else if (round == 10)
        {
            base.transform.Find("ScoreRound3").renderer.enabled = true;
            base.transform.Find("ScoreRound4").renderer.enabled = true;
            // Round 10 labels 8 and 9, then writes ten across two slots holding digit 1 and digit
            // 0.
            base.transform.Find("ScoreRound1").renderer.material.mainTexture = this.numTexture2[round - 2];
            base.transform.Find("ScoreRound2").renderer.material.mainTexture = this.numTexture2[round - 1];
            base.transform.Find("ScoreRound3").renderer.material.mainTexture = this.numTexture2[1];
            base.transform.Find("ScoreRound4").renderer.material.mainTexture = this.numTexture2[0];
        }
        else
        {
            base.transform.Find("ScoreRound3").renderer.enabled = true;
            base.transform.Find("ScoreRound1").renderer.material.mainTexture = this.numTexture2[round - 2];
            base.transform.Find("ScoreRound2").renderer.material.mainTexture = this.numTexture2[round - 1];
            base.transform.Find("ScoreRound3").renderer.material.mainTexture = this.numTexture2[round];
        }
        // Hides every renderer under each score column, including nested digits; the fill methods
        // below re-enable only what has data, and Score04 stays hidden unless the special layout
        // is used.
        this.SetMenuVisible(base.transform.Find("Score01"), false);
        this.SetMenuVisible(base.transform.Find("Score02"), false);
        this.SetMenuVisible(base.transform.Find("Score03"), false);
        this.SetMenuVisible(base.transform.Find("Score04"), false);
        if (round == 1 || round == 2)
        {
            this.ShowScoreCommon("Score01", player, 1);
            this.ShowScoreCommon("Score02", player, 2);
            this.ShowScoreCommon("Score03", player, 3);
        }
        else
        {
            this.ShowScoreCommon("Score01", player, round - 2);
            this.ShowScoreCommon("Score02", player, round - 1);
            // In game mode 1 the tenth frame goes to the Score04 column, which has a third ball
            // slot, instead of Score03.
            if (BOW_GameProcess.GameMode == 1 && round == 10)
            {
                this.ShowScoreSpecial(player, round);
            }
            else
            {
                this.ShowScoreCommon("Score03", player, round);
            }
        }
        // Each phase snaps the panel to its start point before Update begins easing, so the motion
        // does not depend on where the last ease stopped: 3 s sliding in and held, then 2 s
        // sliding out.
        this.scoreState = 1;
        base.transform.localPosition = new Vector3(-8f, 0f, 0f);
        yield return new WaitForSeconds(3f);
        this.scoreState = 2;
        base.transform.localPosition = Vector3.zero;
        yield return new WaitForSeconds(2f);
        // State 0 stops Update from moving the panel, and the snap leaves it off screen.
        this.scoreState = 0;
        base.transform.localPosition = new Vector3(-8f, 0f, 0f);
        yield break;
    }

    /// <summary>
    /// Fills one column: ScoreNumA and ScoreNumB get the frame's two ball marks, and ScoreNumC, D
    /// and E get the digits of its RoundScore. round is 1-based and is turned into a zero-based
    /// index into the result arrays.
    /// </summary>
    private void ShowScoreCommon(string objname, int player, int round)
    {
        string firstBall = BOW_GameProcess.PlayerResultArray[player].BallResult1[round - 1];
        // An empty string means the ball has not been thrown, so its digit is hidden.
        if (firstBall == string.Empty)
        {
            base.transform.Find(objname).Find("ScoreNumA").renderer.enabled = false;
        }
        else
        {
            base.transform.Find(objname).Find("ScoreNumA").renderer.enabled = true;
            if (firstBall == "X")
            {
                base.transform.Find(objname).Find("ScoreNumA").renderer.material.mainTexture = this.numTexture1[11];
            }
            else if (firstBall == "-")
            {
                base.transform.Find(objname).Find("ScoreNumA").renderer.material.mainTexture = this.numTexture1[13];
            }
            else
            {
                // Any mark other than X or - must be a pin count; int.Parse throws on other text,
                // and the number indexes numTexture1 directly, e.g. "7" shows numTexture1[7].
                int pins = int.Parse(firstBall);
                base.transform.Find(objname).Find("ScoreNumA").renderer.material.mainTexture = this.numTexture1[pins];
            }
        }
        string secondBall = BOW_GameProcess.PlayerResultArray[player].BallResult2[round - 1];
        if (secondBall == string.Empty)
        {
            base.transform.Find(objname).Find("ScoreNumB").renderer.enabled = false;
        }
        else
        {
            base.transform.Find(objname).Find("ScoreNumB").renderer.enabled = true;
            // The second ball checks for a spare, shown with entry 10, where the first ball checks
            // for X.
            if (secondBall == "/")
            {
                base.transform.Find(objname).Find("ScoreNumB").renderer.material.mainTexture = this.numTexture1[10];
            }
            else if (secondBall == "-")
            {
                base.transform.Find(objname).Find("ScoreNumB").renderer.material.mainTexture = this.numTexture1[13];
            }
            else
            {
                int pins = int.Parse(secondBall);
                base.transform.Find(objname).Find("ScoreNumB").renderer.material.mainTexture = this.numTexture1[pins];
            }
        }
        int roundScore = BOW_GameProcess.PlayerResultArray[player].RoundScore[round - 1];
        // A RoundScore of 0 counts as not yet scored, so C, D and E stay hidden from
        // SetMenuVisible.
        if (roundScore == 0)
        {
            // Outside game mode 1 the ball marks are replaced by a single ScoreNumF mark. After a
            // strike it shows entry 10 in game mode 2 and entry 11 otherwise. After any other
            // thrown ball it shows entry 13, and with no ball thrown it shows nothing.
            if (BOW_GameProcess.GameMode != 1)
            {
                base.transform.Find(objname).Find("ScoreNumA").renderer.enabled = false;
                base.transform.Find(objname).Find("ScoreNumB").renderer.enabled = false;
                base.transform.Find(objname).Find("ScoreNumF").renderer.enabled = false;
                if (firstBall == "X")
                {
                    base.transform.Find(objname).Find("ScoreNumF").renderer.enabled = true;
                    if (BOW_GameProcess.GameMode == 2)
                    {
                        base.transform.Find(objname).Find("ScoreNumF").renderer.material.mainTexture = this.numTexture1[10];
                    }
                    else
                    {
                        base.transform.Find(objname).Find("ScoreNumF").renderer.material.mainTexture = this.numTexture1[11];
                    }
                }
                else if (firstBall != string.Empty)
                {
                    base.transform.Find(objname).Find("ScoreNumF").renderer.enabled = true;
                    base.transform.Find(objname).Find("ScoreNumF").renderer.material.mainTexture = this.numTexture1[13];
                }
            }
        }
        else
        {
            // The score is split into hundreds, tens and ones, e.g. 187 gives 1, 8, 7 and 45 gives
            // 0, 4, 5. Leading zero digits are then hidden, so 45 shows only D and E.
            int hundred = roundScore / 100;
            int ten = roundScore % 100 / 10;
            int one = roundScore % 100 % 10;
            base.transform.Find(objname).Find("ScoreNumC").renderer.material.mainTexture = this.numTexture1[hundred];
            base.transform.Find(objname).Find("ScoreNumD").renderer.material.mainTexture = this.numTexture1[ten];
            base.transform.Find(objname).Find("ScoreNumE").renderer.material.mainTexture = this.numTexture1[one];
            if (roundScore >= 100)
            {
                base.transform.Find(objname).Find("ScoreNumC").renderer.enabled = true;
                base.transform.Find(objname).Find("ScoreNumD").renderer.enabled = true;
                base.transform.Find(objname).Find("ScoreNumE").renderer.enabled = true;
            }
            else if (roundScore >= 10)
            {
                base.transform.Find(objname).Find("ScoreNumC").renderer.enabled = false;
                base.transform.Find(objname).Find("ScoreNumD").renderer.enabled = true;
                base.transform.Find(objname).Find("ScoreNumE").renderer.enabled = true;
            }
            else
            {
                base.transform.Find(objname).Find("ScoreNumC").renderer.enabled = false;
                base.transform.Find(objname).Find("ScoreNumD").renderer.enabled = false;
                base.transform.Find(objname).Find("ScoreNumE").renderer.enabled = true;
            }
        }
    }

    /// <summary>
    /// Fills Score04 for the tenth frame of game mode 1, which can hold three balls. Bonus balls
    /// after a strike or spare are read from entries past the tenth frame, so after two strikes the
    /// result arrays need at least round + 2 entries.
    /// </summary>
    private void ShowScoreSpecial(int player, int round)
    {
        string firstBall = BOW_GameProcess.PlayerResultArray[player].BallResult1[round - 1];
        if (firstBall == string.Empty)
        {
            base.transform.Find("Score04").Find("ScoreNumA").renderer.enabled = false;
        }
        else
        {
            base.transform.Find("Score04").Find("ScoreNumA").renderer.enabled = true;
            if (firstBall == "X")
            {
                base.transform.Find("Score04").Find("ScoreNumA").renderer.material.mainTexture = this.numTexture1[11];
            }
            else if (firstBall == "-")
            {
                base.transform.Find("Score04").Find("ScoreNumA").renderer.material.mainTexture = this.numTexture1[13];
            }
            else
            {
                int pins = int.Parse(firstBall);
                base.transform.Find("Score04").Find("ScoreNumA").renderer.material.mainTexture = this.numTexture1[pins];
            }
        }
        string secondBall = string.Empty;
        // After a strike, the second ball is the first ball of the next slot, BallResult1[10] for
        // round 10; otherwise it is the tenth frame's own second ball.
        if (firstBall == "X")
        {
            secondBall = BOW_GameProcess.PlayerResultArray[player].BallResult1[round];
        }
        else
        {
            secondBall = BOW_GameProcess.PlayerResultArray[player].BallResult2[round - 1];
        }
        if (secondBall == string.Empty)
        {
            base.transform.Find("Score04").Find("ScoreNumB").renderer.enabled = false;
        }
        else
        {
            base.transform.Find("Score04").Find("ScoreNumB").renderer.enabled = true;
            if (secondBall == "/")
            {
                base.transform.Find("Score04").Find("ScoreNumB").renderer.material.mainTexture = this.numTexture1[10];
            }
            else if (secondBall == "-")
            {
                base.transform.Find("Score04").Find("ScoreNumB").renderer.material.mainTexture = this.numTexture1[13];
            }
            else if (secondBall == "X")
            {
                base.transform.Find("Score04").Find("ScoreNumB").renderer.material.mainTexture = this.numTexture1[11];
            }
            else
            {
                int pins = int.Parse(secondBall);
                base.transform.Find("Score04").Find("ScoreNumB").renderer.material.mainTexture = this.numTexture1[pins];
            }
        }
        string thirdBall = string.Empty;
        if (firstBall == "X")
        {
            // Example for X, X, 7: BallResult1[9] = X and BallResult1[10] = X, so the third ball
            // is BallResult1[11] = 7. For X then 6, 3 it is BallResult2[10], and after a spare it
            // is BallResult1[10]. With neither strike nor spare it stays empty and G is hidden.
            if (BOW_GameProcess.PlayerResultArray[player].BallResult1[round] == "X")
            {
                thirdBall = BOW_GameProcess.PlayerResultArray[player].BallResult1[round + 1];
            }
            else
            {
                thirdBall = BOW_GameProcess.PlayerResultArray[player].BallResult2[round];
            }
        }
        else if (BOW_GameProcess.PlayerResultArray[player].BallResult2[round - 1] == "/")
        {
            thirdBall = BOW_GameProcess.PlayerResultArray[player].BallResult1[round];
        }
        if (thirdBall == string.Empty)
        {
            base.transform.Find("Score04").Find("ScoreNumG").renderer.enabled = false;
        }
        else
        {
            base.transform.Find("Score04").Find("ScoreNumG").renderer.enabled = true;
            if (thirdBall == "/")
            {
                base.transform.Find("Score04").Find("ScoreNumG").renderer.material.mainTexture = this.numTexture1[10];
            }
            else if (thirdBall == "X")
            {
                base.transform.Find("Score04").Find("ScoreNumG").renderer.material.mainTexture = this.numTexture1[11];
            }
            else if (thirdBall == "-")
            {
                base.transform.Find("Score04").Find("ScoreNumG").renderer.material.mainTexture = this.numTexture1[13];
            }
            else
            {
                int pins = int.Parse(thirdBall);
                base.transform.Find("Score04").Find("ScoreNumG").renderer.material.mainTexture = this.numTexture1[pins];
            }
        }
        int roundScore = BOW_GameProcess.PlayerResultArray[player].RoundScore[round - 1];
        // A zero score leaves C, D and E hidden, as SetMenuVisible set them.
        if (roundScore == 0)
        {
        }
        else
        {
            int hundred = roundScore / 100;
            int ten = roundScore % 100 / 10;
            int one = roundScore % 100 % 10;
            base.transform.Find("Score04").Find("ScoreNumC").renderer.material.mainTexture = this.numTexture1[hundred];
            base.transform.Find("Score04").Find("ScoreNumD").renderer.material.mainTexture = this.numTexture1[ten];
            base.transform.Find("Score04").Find("ScoreNumE").renderer.material.mainTexture = this.numTexture1[one];
            if (roundScore >= 100)
            {
                base.transform.Find("Score04").Find("ScoreNumC").renderer.enabled = true;
                base.transform.Find("Score04").Find("ScoreNumD").renderer.enabled = true;
                base.transform.Find("Score04").Find("ScoreNumE").renderer.enabled = true;
            }
            else if (roundScore >= 10)
            {
                base.transform.Find("Score04").Find("ScoreNumC").renderer.enabled = false;
                base.transform.Find("Score04").Find("ScoreNumD").renderer.enabled = true;
                base.transform.Find("Score04").Find("ScoreNumE").renderer.enabled = true;
            }
            else
            {
                base.transform.Find("Score04").Find("ScoreNumC").renderer.enabled = false;
                base.transform.Find("Score04").Find("ScoreNumD").renderer.enabled = false;
                base.transform.Find("Score04").Find("ScoreNumE").renderer.enabled = true;
            }
        }
    }

    /// <summary>
    /// Switches every Renderer found under menu, including one on menu itself.
    /// </summary>
    private void SetMenuVisible(Transform menu, bool visible)
    {
        Renderer[] componentsInChildren = menu.GetComponentsInChildren<Renderer>();
        for (int i = 0; i < componentsInChildren.Length; i++)
        {
            Renderer renderer = componentsInChildren[i];
            renderer.enabled = visible;
        }
    }

    private void SetHeadTexture(bool boy)
    {
        if (boy)
        {
            this.headMenu.renderer.material.mainTexture = this.boyHead;
        }
        else
        {
            this.headMenu.renderer.material.mainTexture = this.girlHead;
        }
    }

    /// <summary>
    /// Uses the special background only for round 10 in game mode 1, then highlights the column
    /// holding the current round. Frame1 is used for round 1, Frame2 for round 2, Frame4 for the
    /// special tenth frame and Frame3 otherwise, since from round 3 on the current round is the
    /// third column.
    /// </summary>
    private void SetBackGround(int round)
    {
        bool isSpecial = false;
        if (BOW_GameProcess.GameMode == 1 && round == 10)
        {
            isSpecial = true;
        }
        if (isSpecial)
        {
            this.bgMenu.renderer.material.mainTexture = this.specialBG;
        }
        else
        {
            this.bgMenu.renderer.material.mainTexture = this.normalBG;
        }
        this.markMenu1.renderer.enabled = false;
        this.markMenu2.renderer.enabled = false;
        this.markMenu3.renderer.enabled = false;
        this.markMenu4.renderer.enabled = false;
        if (round == 1)
        {
            this.markMenu1.renderer.enabled = true;
        }
        else if (round == 2)
        {
            this.markMenu2.renderer.enabled = true;
        }
        else if (round == 10)
        {
            if (isSpecial)
            {
                this.markMenu4.renderer.enabled = true;
            }
            else
            {
                this.markMenu3.renderer.enabled = true;
            }
        }
        else
        {
            this.markMenu3.renderer.enabled = true;
        }
    }
}
