/*
 * Paints red whichever of seven aim markers lies closest to the throw direction as seen from the
 * ball position, and paints the rest green. Start collects the markers, so it must run before
 * InitSign or NotifyPosition. InitSign resets every color and then calls NotifyPosition, which can
 * be called again whenever the position or direction changes.
 */
using System.Collections;
using UnityEngine;

public class BOW_SignProcess : MonoBehaviour
{
    private ArrayList signList = new ArrayList();

    /// <summary>
    /// -1 means no marker is red yet, which makes the next NotifyPosition paint one.
    /// </summary>
    private int signIndex = -1;

    public void InitSign(Vector3 pos)
    {
        for (int i = 0; i < this.signList.Count; i++)
        {
            GameObject sign = (GameObject)this.signList[i];
            sign.renderer.material.color = Color.green;
        }
        this.signIndex = -1;
        this.NotifyPosition(pos);
    }

    private void Start()
    {
        this.signList.Clear();
        for (int i = 1; i <= 7; i++)
        {
            // Markers are found by the name suffixes 01 to 07, and the list follows that order.
            GameObject sign = GameObject.Find("Bowling_Front_sight0" + i.ToString());
            this.signList.Add(sign);
        }
    }

    public void NotifyPosition(Vector3 pos)
    {
        // pos is a struct copy, so shifting x by the ball offset (right in right-hand mode, left
        // otherwise) does not change the caller's value.
        if (BOW_GameProcess.IsRightHandMode)
        {
            pos.x += BOW_GameProcess.BallOffset;
        }
        else
        {
            pos.x -= BOW_GameProcess.BallOffset;
        }
        // Only markers within 90 degrees of the throw direction can win; if none is, index 0 is
        // kept.
        float minAngle = 90f;
        int nearestIndex = 0;
        for (int i = 0; i < 7; i++)
        {
            GameObject sign = (GameObject)this.signList[i];
            Vector3 from = new Vector3(sign.transform.position.x - pos.x, 0f, sign.transform.position.z - pos.z);
            // The throw direction is Vector3.back turned FireDirVal degrees around Y, and the
            // marker vector is flattened to the XZ plane.
            Vector3 fireDir = Quaternion.Euler(0f, BOW_GameProcess.FireDirVal, 0f) * Vector3.back;
            float angle = Vector3.Angle(from, fireDir);
            if (angle < minAngle)
            {
                minAngle = angle;
                nearestIndex = i;
            }
        }
        if (this.signIndex == -1 || this.signIndex != nearestIndex)
        {
            if (this.signIndex != -1)
            {
                GameObject oldSign = (GameObject)this.signList[this.signIndex];
                oldSign.renderer.material.color = Color.green;
            }
            this.signIndex = nearestIndex;
            GameObject newSign = (GameObject)this.signList[this.signIndex];
            newSign.renderer.material.color = Color.red;
        }
    }
}
