/*
 * Plays a two-page intro once and then removes itself. Start finds Page1, Page2 and Page2's icon1
 * to icon3 children by name and hides the icons. A second later ClosePage1 hides Page1 and reveals
 * the icons 0, 0.5 and 1 seconds apart, each playing frames 0 to 3 at 10 per second. The third
 * icon's frame-3 event calls ClosePage2, which after one more second clears
 * BOW_GlobalProcess.g_ChinaMoveVerson and destroys the object.
 */
using UnityEngine;
using System.Collections;

public class MChinaMovieManager : MonoBehaviour {
    private GameObject mPage1;
    private GameObject mPage2;
    private GameObject mIcon1;
    private GameObject mIcon2;
    private GameObject mIcon3;
	// Use this for initialization
	void Start () {
        mPage1 = transform.Find("Page1").gameObject;
        mPage2 = transform.Find("Page2").gameObject;
        mIcon1 = mPage2.transform.FindChild("icon1").gameObject;
        mIcon2 = mPage2.transform.FindChild("icon2").gameObject;
        mIcon3 = mPage2.transform.FindChild("icon3").gameObject;

        mIcon1.active = false;
        mIcon2.active = false;
        mIcon3.active = false;

        // Invoke finds the method by its name string, so renaming ClosePage1 breaks the sequence.
        Invoke("ClosePage1", 1);
        
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void ClosePage1()
    {
        mPage1.SetActiveRecursively(false);

        StartCoroutine(ShowPage2Iocn(mIcon1, 0));
        StartCoroutine(ShowPage2Iocn(mIcon2, 0.5f));
        StartCoroutine(ShowPage2Iocn(mIcon3, 1.0f));
    }

    public IEnumerator  ShowPage2Iocn(GameObject iGo,float iWaitTime)
    {
        yield return new WaitForSeconds(iWaitTime);

        iGo.active=true;

        if (iGo == mIcon3)
        {
            // The callback sits in slot 3, which fires when picture 3, the last in this play list,
            // is shown.
            iGo.GetComponent<MDalrovioTextureAni>().SetTexttureEven(null,
                null,
                null,new MDalrovioTextureAni.Even(ClosePage2));
        }
        iGo.GetComponent<MDalrovioTextureAni>().Play(10, new int[] { 0, 1, 2, 3 });
        
    }

    public void ClosePage2()
    {
        Debug.Log("Finish");
        Invoke("InvokeClosePage2", 1);
        
    }

    public  void InvokeClosePage2()
    {
        BOW_GlobalProcess.g_ChinaMoveVerson = false;
        GameObject.Destroy(this.gameObject);
    }
}
