/*
 * Drives one float along an animation curve over time and writes it into the selected local
 * position, scale or rotation axes of its own transform each frame. Start reads the curve's last
 * key and the wrap mode, then decides once whether the component may run. Update turns elapsed
 * time into a curve sample and hands it to UpdateTransform. Play and Stop only toggle a flag that
 * Update checks.
 */
using UnityEngine;

public class PribeLorTool : MonoBehaviour
{
    public float mStartValue;
    public float mTargetValue = 1;
    public AnimationCurve mCurve;

    public float mPlayTime = 1f;
    public bool mDir = true;

    public bool mAutoPlay = true;

    public bool mMovePositionX;
    public bool mMovePositionY;
    public bool mMovePositionZ;

    public bool mMoveRotationX;
    public bool mMoveRotationY;
    public bool mMoveRotationZ;

    public bool mMoveScaleX;
    public bool mMoveScaleY;
    public bool mMoveScaleZ;

    public WrapMode mWrapMode;

    float mRunTime;
    float mLastTime;
    Keyframe[] mKs;
    byte mCanRun = 0;

    bool mRun;

    float mChangeValue;
    Quaternion mQua;

    void Start()
    {
        // Needs at least one key, because the last key's time is taken as the curve's end.
        int count = mCurve.length;
        Keyframe key = mCurve[count - 1];
        mLastTime = key.time;
        mCurve.postWrapMode = mWrapMode;
        mCurve.preWrapMode = mWrapMode;
        // Runs only when the curve ends no later than mPlayTime; otherwise Update returns at once
        // for the component's whole life.
        if (mLastTime <= mPlayTime)
        {
            mCanRun = 1;
        }
        else
        {
            mCanRun = 0;
        }
        mRun = mAutoPlay;
    }

    // Update is called once per frame
    void Update()
    {
        if (mCanRun == 0)
        {
            return;
        }
        // Normalized time: after 0.5 s with mPlayTime 2 this is 0.25, and past 1 the curve's wrap
        // mode decides the sample.
        float time = mRunTime / mPlayTime;

        if (mDir)
        {
            mChangeValue = mCurve.Evaluate(time);
        }
        else
        {
            // Reverse direction samples the curve from its end back to its start.
            mChangeValue = mCurve.Evaluate(1 - time);
        }

        // The sample is scaled by the range and offset by the start: curve value 0.5, start 1 and
        // target 3 give 2.
        mChangeValue = mStartValue + mChangeValue * (mTargetValue - mStartValue);
        // Time advances after sampling, so the first frame uses time 0, and it keeps advancing
        // while stopped.
        mRunTime += Time.deltaTime;
        // With mAutoPlay set, Stop has no effect.
        if (mAutoPlay || mRun)
        {
            UpdateTransform();
        }
    }

    void UpdateTransform()
    {
        if (mMovePositionX)
        {
            transform.localPosition =
                new Vector3(mChangeValue, transform.localPosition.y, transform.localPosition.z);
        }

        if (mMovePositionY)
        {
            transform.localPosition =
                new Vector3(transform.localPosition.x, mChangeValue, transform.localPosition.z);
        }

        if (mMovePositionZ)
        {
            transform.localPosition =
                new Vector3(transform.localPosition.x, transform.localPosition.y, mChangeValue);
        }

        if (mMoveScaleX)
        {
            transform.localScale =
                    new Vector3(mChangeValue, transform.localScale.y, transform.localScale.z);
        }

        if (mMoveScaleY)
        {
            transform.localScale =
                    new Vector3(transform.localScale.x, mChangeValue, transform.localScale.z);
        }

        if (mMoveScaleZ)
        {
            transform.localScale =
                    new Vector3(transform.localScale.x, transform.localScale.y, mChangeValue);
        }

        if (mMoveRotationX)
        {
            mQua = Quaternion.Euler(mChangeValue, transform.localEulerAngles.y, transform.localEulerAngles.z);
            transform.localRotation = mQua;
        }

        if (mMoveRotationY)
        {
            mQua = Quaternion.Euler(transform.localEulerAngles.x, mChangeValue, transform.localEulerAngles.z);
            transform.localRotation = mQua;
        }

        if (mMoveRotationZ)
        {
            mQua = Quaternion.Euler(transform.localEulerAngles.x, transform.localEulerAngles.y, mChangeValue);
            transform.localRotation = mQua;
        }
    }

    public void Play()
    {
        mRun = true;
    }

    public void Stop()
    {
        mRun = false;
    }

    enum State : byte
    {
        Once,
        Loop,
        PingPong,
    }
}
