/*
 * The view camera component on the game object: a black cover
 * drawn over the screen while visible, faded to black (FadeIn) or to the scene (FadeOut).
 */
using UnityEngine;
using System.Collections;

public class BOW_ViewCamera : MonoBehaviour
{
	private bool visible = false;
	/// <summary>
	/// Starts at 1 so the cover is fully black as soon as SetVisible(true) is called, before any
	/// fade has run.
	/// </summary>
	private float alpha = 1.0f;
	private float fromAlpha = 1.0f;
	private float toAlpha = 1.0f;
	private float fadeTime = 0.0f;
	private float fadeElapsed = 0.0f;
	private bool fading = false;
	private Texture2D blackTexture;

	void Awake()
	{
		// A 1x1 texture is enough, because DrawTexture stretches it over the whole screen and
		// GUI.color supplies the tint and alpha.
		blackTexture = new Texture2D(1, 1);
		blackTexture.SetPixel(0, 0, Color.black);
		blackTexture.Apply();
		blackTexture.name = "black";
	}

	void Update()
	{
		if (!fading)
			return;

		fadeElapsed += Time.deltaTime;
		if (fadeElapsed >= fadeTime)
		{
			alpha = toAlpha;
			fading = false;
		}
		else
		{
			// Example: FadeIn(2) after 0.5 s gives Lerp(0, 1, 0.25) = 0.25.
			alpha = Mathf.Lerp(fromAlpha, toAlpha, fadeElapsed / fadeTime);
		}
	}

	void StartFade(float from, float to, float t)
	{
		fromAlpha = from;
		toAlpha = to;
		fadeTime = t;
		fadeElapsed = 0.0f;
		alpha = from;
		// A time of zero or less sets the target at once, so Update never divides by a zero
		// fadeTime.
		fading = t > 0.0f;
		if (!fading)
			alpha = to;
	}

	public void SetVisible(bool show)
	{
		visible = show;
	}

	// 渐黑
	public void FadeIn(float t)
	{
		StartFade(0.0f, 1.0f, t);
	}

	// 渐显场景
	public void FadeOut(float t)
	{
		StartFade(1.0f, 0.0f, t);
	}

	public bool IsFadeOver()
	{
		return !fading;
	}

	void OnGUI()
	{
		if (!visible || alpha <= 0.0f)
			return;

		Color old = GUI.color;
		GUI.color = new Color(0, 0, 0, alpha);
		GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), blackTexture);
		GUI.color = old;
	}
}
