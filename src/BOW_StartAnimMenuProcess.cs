/*
 * Shows a per-player message that animates in, holds, animates out and then hides. ShowMessage
 * runs as a coroutine: it swaps the message texture and plays the "1p tap" clip forward. After 1.5
 * s it plays the clip in reverse, and after another 1.5 s it hides the children. Update polls the
 * clip and clears the tracked animation state once it stops.
 */
using System.Collections;
using UnityEngine;

public class BOW_StartAnimMenuProcess : MonoBehaviour
{
    public Texture[] textureList;

    private GameObject message;

    private Transform curAnimMenu;

    private float curAnimTime;

    private string curAnimName = string.Empty;

    private float menuAnimSpeed = 1.2f;

    private int curStep;

    private void Awake()
    {
        this.message = base.transform.Find("1p tap").gameObject;
        this.setMenuActive(false);
    }

    public IEnumerator ShowMessage(int player)
    {
        // player indexes textureList directly, so it must be within the array.
        this.message.renderer.material.mainTexture = this.textureList[player];
        this.setMenuActive(true);
        this.curStep = 1;
        this.playMenuAnim(base.transform, "1p tap", this.menuAnimSpeed, false, WrapMode.Once);
        yield return new WaitForSeconds(1.5f);
        this.curStep = 2;
        this.playMenuAnim(base.transform, "1p tap", -this.menuAnimSpeed, false, WrapMode.Once);
        yield return new WaitForSeconds(1.5f);
        this.curStep = 0;
        this.setMenuActive(false);
        yield break;
    }

    private void Update()
    {
        if (this.curAnimName != string.Empty)
        {
            this.updateUIAnim();
            return;
        }
    }

    private void updateUIAnim()
    {
        if (!this.curAnimMenu.animation.IsPlaying(this.curAnimName))
        {
            this.curAnimName = string.Empty;
            this.curAnimTime = 0f;
            this.curAnimMenu = null;
        }
    }

    /// <summary>
    /// Negative speed starts the clip at its end so it runs backwards. curAnimTime stores the
    /// expected duration, e.g. a 1.8 s clip at speed 1.2 lasts 1.5 s. mid starts halfway and halves
    /// that time, and speed 0 is ignored.
    /// </summary>
    private void playMenuAnim(Transform menu, string animName, float speed, bool mid, WrapMode mode)
    {
        if (speed == 0f)
        {
            return;
        }
        AnimationState animationState = menu.animation[animName];
        // A missing clip name gives a null state, which only logs.
        if (animationState)
        {
            if (menu.animation.IsPlaying(this.curAnimName))
            {
                menu.animation.Stop(this.curAnimName);
            }
            animationState.speed = speed;
            animationState.wrapMode = mode;
            if (speed < 0f)
            {
                animationState.time = animationState.length;
            }
            else
            {
                animationState.time = 0f;
            }
            float absSpeed = Mathf.Abs(animationState.speed);
            this.curAnimMenu = menu;
            this.curAnimName = animName;
            this.curAnimTime = animationState.length / absSpeed;
            if (mid)
            {
                animationState.time = animationState.length / 2f;
                this.curAnimTime /= 2f;
            }
            menu.animation.Play(animName);
        }
        else
        {
            Debug.Log("Can not found anim: " + animName);
        }
    }

    /// <summary>
    /// Turns the object and all its children on or off; when hiding, the root is switched back on
    /// so it stays active and its Update keeps running while the children are hidden.
    /// </summary>
    public void setMenuActive(bool active)
    {
        base.gameObject.SetActiveRecursively(active);
        if (!active)
        {
            base.gameObject.active = true;
        }
    }
}
