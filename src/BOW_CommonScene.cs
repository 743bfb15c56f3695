/*
 * Keeps the child ViewCamera swaying slowly around the rotation it had at start, and can give each
 * animation under the NPC a random looping clip at a random speed.
 */
using UnityEngine;

public class BOW_CommonScene : MonoBehaviour {

    Transform sceneCamera;
    float startAngleX;
    float startAngleY;

    void Awake()
    {
        // Start angles are read once here, and Update offsets from them every frame, overwriting
        // any other rotation set on the camera.
        sceneCamera = transform.Find("ViewCamera");
        startAngleX = sceneCamera.localRotation.eulerAngles.x;
        startAngleY = sceneCamera.localRotation.eulerAngles.y;

        sceneNpc = transform.Find("SceneLogic/BowLing_ball_NPC");


    }

    Transform sceneNpc;
    void ResetNpc()
    {
        Animation[] tAnis = sceneNpc.GetComponentsInChildren<Animation>();
        foreach (Animation tAni in tAnis)
        {
            string tName = string.Empty;
            // Half the time one of three back clips is picked (about 40/30/30), otherwise one of
            // two left clips; every Animation must hold the picked clip.
            if (Random.value > 0.5f)
            {
                float tValue = Random.value;
                if (tValue > 0.6f) { tName = "act_into_back_01"; }
                else if (tValue > 0.3f) { tName = "act_into_back_02"; }
                else { tName = "act_into_back_03"; }
            }
            else
            {
                if (Random.value > 0.5f) { tName = "act_into_left_01"; }
                else { tName = "act_into_left_02"; }
            }
            tAni.Stop();
            AnimationState tAniS = tAni[tName];
            tAniS.wrapMode = WrapMode.Loop;
            tAniS.layer = 1;
            tAniS.weight = 1;
            tAniS.speed = Random.Range(0.6f, 0.9f);
            tAni.CrossFade(tName, 0.3f);

        }
    }

    void Update()
    {
        float spanX = 5f;
        float spanY = 4f;        
        // PingPong runs from 0 up to twice the span and back, so X swings 5 degrees and Y 4
        // degrees either side of the start; e.g. at 5 s X gets PingPong(6, 10) = 6, so start + 1.
        sceneCamera.localRotation = Quaternion.Euler(
                Mathf.PingPong(Time.time * 1.2f, spanX * 2f) + startAngleX - spanX,
                Mathf.PingPong(Time.time * 1.2f, spanY * 2f) + startAngleY - spanY,
                0);
   }

}
