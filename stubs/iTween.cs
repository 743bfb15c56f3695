// Stands in for the iTween plug-in: Hash and MoveBy only. MoveBy adds this component, which moves
// its object by the hash's x/y/z (in its own space) over "time" after "delay", eased
// ("easeType" easeInOutExpo or linear) and repeated by "loopType" (none, loop, pingPong).
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	Vector3 amount;
	float duration = 1, delay, elapsed, lastEase;
	bool expo, pingPong, loop, backwards;

	// Keys are kept lower-case, so MoveBy reads them whatever their case.
	public static Hashtable Hash(params object[] args)
	{
		var hash = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2) hash[args[i].ToString().ToLowerInvariant()] = args[i + 1];
		return hash;
	}

	static float Number(Hashtable args, string key, float fallback) =>
		args.Contains(key) ? Convert.ToSingle(args[key], System.Globalization.CultureInfo.InvariantCulture) : fallback;
	static string Word(Hashtable args, string key) => args.Contains(key) ? args[key].ToString().ToLowerInvariant() : "";

	public static void MoveBy(GameObject target, Hashtable args)
	{
		iTween tween = target.AddComponent<iTween>();
		tween.amount = new Vector3(Number(args, "x", 0), Number(args, "y", 0), Number(args, "z", 0));
		tween.duration = Number(args, "time", 1);
		tween.delay = Number(args, "delay", 0);
		tween.expo = Word(args, "easetype") == "easeinoutexpo";
		tween.pingPong = Word(args, "looptype") == "pingpong";
		tween.loop = Word(args, "looptype") == "loop";
	}

	// 0 at the start, 1 at the end of a leg.
	float Ease(float t)
	{
		if (t <= 0) return 0;
		if (t >= 1) return 1;
		if (!expo) return t;
		t *= 2;
		return t < 1 ? 0.5f * Mathf.Pow(2, 10 * (t - 1)) : 0.5f * (2 - Mathf.Pow(2, -10 * (t - 1)));
	}

	void Update()
	{
		float dt = Time.deltaTime;
		if (delay > 0) { delay -= dt; if (delay > 0) return; dt = -delay; }
		elapsed += dt;
		float t = Mathf.Clamp01(elapsed / duration), e = Ease(t);
		transform.Translate(amount * ((backwards ? -1 : 1) * (e - lastEase)), Space.Self);
		lastEase = e;
		if (t < 1) return;
		if (!pingPong && !loop) { Destroy(this); return; }
		elapsed -= duration;
		lastEase = 0;
		if (pingPong) backwards = !backwards;
		else transform.Translate(-amount, Space.Self);
	}
}
