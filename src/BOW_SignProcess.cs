using System.Collections;
using UnityEngine;

public class BOW_SignProcess : MonoBehaviour
{
    private ArrayList signList = new ArrayList();

    private int signIndex = -1;

    public void InitSign(Vector3 pos)
    {
        for (int i = 0; i < this.signList.Count; i++)
        {
            GameObject gameObject = (GameObject)this.signList[i];
            gameObject.renderer.material.color = Color.green;
        }
        this.signIndex = -1;
        this.NotifyPosition(pos);
    }

    private void Start()
    {
        this.signList.Clear();
        for (int i = 1; i <= 7; i++)
        {
            GameObject value = GameObject.Find("Bowling_Front_sight0" + i.ToString());
            this.signList.Add(value);
        }
    }

    public void NotifyPosition(Vector3 pos)
    {
        if (BOW_GameProcess.IsRightHandMode)
        {
            pos.x += BOW_GameProcess.BallOffset;
        }
        else
        {
            pos.x -= BOW_GameProcess.BallOffset;
        }
        float num = 90f;
        int num2 = 0;
        for (int i = 0; i < 7; i++)
        {
            GameObject gameObject = (GameObject)this.signList[i];
            Vector3 from = new Vector3(gameObject.transform.position.x - pos.x, 0f, gameObject.transform.position.z - pos.z);
            Vector3 vector = Quaternion.Euler(0f, BOW_GameProcess.FireDirVal, 0f) * Vector3.back;
            float num3 = Vector3.Angle(from, vector);
            if (num3 < num)
            {
                num = num3;
                num2 = i;
            }
        }
        if (this.signIndex == -1 || this.signIndex != num2)
        {
            if (this.signIndex != -1)
            {
                GameObject gameObject2 = (GameObject)this.signList[this.signIndex];
                gameObject2.renderer.material.color = Color.green;
            }
            this.signIndex = num2;
            GameObject gameObject3 = (GameObject)this.signList[this.signIndex];
            gameObject3.renderer.material.color = Color.red;
        }
    }
}
