/*
 * Scrolls the renderer's texture horizontally at scrollSpeed units per second, restarting from
 * offset 0 once it passes 1 or -1.
 */
using UnityEngine;

public class RHS_FlowWater : MonoBehaviour {
	
	public float scrollSpeed = 0.8f; //滚动速度
	private float curX=0;				//当前的x位置
    void Update()
    {
		curX+=Time.deltaTime*scrollSpeed;
		if(curX>1)
		{
			curX=0;	
		}
        if (curX < -1)
        {
            curX = 0;
        }
		renderer.material.mainTextureOffset = new Vector2(curX, 0);
    }
}
