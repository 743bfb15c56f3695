/*
 * Flip-book animation that swaps the renderer material's main texture through mPicAy. Play sets a
 * frame rate and a list of picture indices; Update shows one picture per frame interval and stops
 * after the last, leaving it on screen. Callbacks in mTextEvenAy are indexed by picture index, not
 * by play position, and run whenever that picture is shown, including through SetTexture.
 */
using UnityEngine;
using System.Collections;


public class MDalrovioTextureAni : MonoBehaviour
{
    public delegate void Even();
    public MDalrovioTextureAni.Even[] mTextEvenAy;
    public Texture[] mPicAy;
    private float mWaitTime = 0;
    private float mFrameTime = 0;
    private bool mRuning = false;
    private Material mMaterial;
	// Use this for initialization
	void Start () {
        // renderer.material gives this renderer its own material instance, so texture and colour
        // changes don't reach other objects that share the material.
        mMaterial = transform.renderer.material;
	}
    int mTextureIndex = 0;
    int[] mPlayPicAY;
	// Update is called once per frame
	void Update () {
	    if(mRuning)
	    {
            mWaitTime += Time.deltaTime;
            if (mWaitTime >= mFrameTime)
            {
                mMaterial.mainTexture = mPicAy[mPlayPicAY[mTextureIndex]];
                // Once callbacks are set, the array must be longer than every picture index
                // played, or this lookup throws.
                if (mTextEvenAy != null && mTextEvenAy[mPlayPicAY[mTextureIndex]] != null)
                {
                    mTextEvenAy[mPlayPicAY[mTextureIndex]]();
                }
                mWaitTime = 0;
                ++mTextureIndex;
                if (mTextureIndex >= mPlayPicAY.Length)
                {
                    mRuning = false;
                }
            }
	    }
	}


    /// <summary>
    /// Slot i holds the callback for picture i; a null entry leaves that picture without a
    /// callback.
    /// </summary>
    public void SetTexttureEven(params MDalrovioTextureAni.Even[] iEvenAy)
    {
        mTextEvenAy = new MDalrovioTextureAni.Even[iEvenAy.Length];
        for (int i = 0; i < iEvenAy.Length;++i )
        {
            if (iEvenAy[i] != null)
            {
                mTextEvenAy[i] += iEvenAy[i];
            }
        }
    }
    public void Play(float iSpeed,params int[] iPic)
    {
        mFrameTime = 1.0F / iSpeed;
        // Starting with the wait already full shows the first picture on the next Update. Example:
        // iSpeed 10 gives 0.1 s per frame, so with four pictures the fourth appears about 0.3 s
        // after the first.
        mWaitTime = mFrameTime;
        mPlayPicAY = new int[iPic.Length];
        for (int i = 0; i < mPlayPicAY.Length;++i )
        {
            mPlayPicAY[i] = iPic[i];
        }
        mTextureIndex = 0;
        mRuning = true;
    }

    public void SetTexture(int iIndex)
    {
        mMaterial.mainTexture = mPicAy[iIndex];
        if (mTextEvenAy != null && mTextEvenAy[iIndex] != null)
        {
            mTextEvenAy[iIndex]();
        }
    }

    /// <summary>
    /// Coroutine form: it must be started with StartCoroutine to wait iWaitTime seconds before
    /// switching.
    /// </summary>
    public IEnumerator SetTexture(int iIndex,float iWaitTime)
    {
       
        yield return new WaitForSeconds(iWaitTime);
        mMaterial.mainTexture = mPicAy[iIndex];
        if (mTextEvenAy != null && mTextEvenAy[iIndex] != null)
        {
            mTextEvenAy[iIndex]();
        }
    }
    

    public void SetAlpha(byte iAlpha)
    {
        // A white tint keeps the texture's colours, so only the alpha changes.
        mMaterial.color = new Color32(255, 255, 255, iAlpha);
    }

    private void OnDestroy()
    {
        mTextEvenAy = null;
    }
}
