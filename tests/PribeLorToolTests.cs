// PribeLorTool, placed in a scene with its fields set, drives its own transform along its
// curve frame by frame: position, scale or rotation, either way.
using UnityEngine;
using Xunit;

public class PribeLorToolTests
{
	// A straight curve from (0, 0) to (1, 1) played over 2 s, scaled to the target.
	static PribeLorTool Place(string name, float target)
	{
		PribeLorTool tool = new GameObject(name).AddComponent<PribeLorTool>();
		tool.mCurve = new AnimationCurve(new Keyframe(0, 0, 1, 1), new Keyframe(1, 1, 1, 1));
		tool.mTargetValue = target;
		tool.mPlayTime = 2;
		tool.mWrapMode = WrapMode.Once;
		return tool;
	}

	[Fact]
	public void MovesScalesAndTurnsAlongItsCurve()
	{
		Host.Reset();
		PribeLorTool mover = null, scaler = null, turner = null;
		Host.RegisterScene("PribeLorToolScene", () =>
		{
			mover = Place("mover", 4);
			mover.mMovePositionX = true;
			scaler = Place("scaler", 3);
			scaler.mMoveScaleY = true;
			turner = Place("turner", 90);
			turner.mMoveRotationZ = true;
		});
		Host.LoadScene("PribeLorToolScene");

		Host.Step();
		Assert.Equal(0, mover.transform.localPosition.x, 3);

		// Fifty more frames: the last sample is taken at 1 s of 2, half way along the curve.
		Host.Run(1f);
		Assert.Equal(2, mover.transform.localPosition.x, 3);
		Assert.Equal(1.5f, scaler.transform.localScale.y, 3);
		Assert.Equal(45, turner.transform.localEulerAngles.z, 2);
		Assert.Equal(1, scaler.transform.localScale.x, 3);

		// Past the curve's end the Once wrap mode holds its last key.
		Host.Run(2f);
		Assert.Equal(4, mover.transform.localPosition.x, 3);
		Assert.Equal(3, scaler.transform.localScale.y, 3);
		Assert.Equal(90, turner.transform.localEulerAngles.z, 2);
	}

	[Fact]
	public void RunsBackwardsFromItsStartValueAndWaitsForPlay()
	{
		Host.Reset();
		PribeLorTool backwards = null, offset = null, tooLong = null, waiting = null;
		Host.RegisterScene("PribeLorToolWrapScene", () =>
		{
			backwards = Place("backwards", 4);
			backwards.mDir = false;
			offset = Place("offset", 3);
			offset.mStartValue = 1;
			// A curve longer than its play time never runs.
			tooLong = Place("tooLong", 4);
			tooLong.mCurve = new AnimationCurve(new Keyframe(0, 0, 1, 1), new Keyframe(3, 3, 1, 1));
			// Without auto-play it waits for Play.
			waiting = Place("waiting", 4);
			waiting.mAutoPlay = false;
			foreach (PribeLorTool tool in new[] { backwards, offset, tooLong, waiting })
			{
				tool.mMovePositionY = true;
			}
		});
		Host.LoadScene("PribeLorToolWrapScene");

		// The last sample at 0.5 s of 2: a quarter along the curve.
		Host.Run(0.52f);
		Assert.Equal(3, backwards.transform.localPosition.y, 3);
		Assert.Equal(1.5f, offset.transform.localPosition.y, 3);
		Assert.Equal(0, tooLong.transform.localPosition.y, 3);
		Assert.Equal(0, waiting.transform.localPosition.y, 3);
		waiting.Play();
		Host.Step();
		Assert.True(waiting.transform.localPosition.y > 0);
	}
}
