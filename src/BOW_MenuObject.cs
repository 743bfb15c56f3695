/*
 * The menu item component: setMenuState shows the item
 * highlighted (Active: activeTexture) or not (DisActive: normalTexture) on its material, and
 * shown (Render) or hidden (NoRender) by enabling the renderers under it. state keeps the last
 * state set.
 */
using UnityEngine;
using System.Collections;

public class BOW_MenuObject : MonoBehaviour
{
	public Texture2D normalTexture;
	public Texture2D activeTexture;
	public BOW_MenuState state = BOW_MenuState.None;

	public void setMenuState(BOW_MenuState menuState, int index = 0)
	{
		state = menuState;

		if (menuState == BOW_MenuState.Active)
		{
			if (activeTexture != null)
				renderer.material.mainTexture = activeTexture;
		}
		else if (menuState == BOW_MenuState.DisActive)
		{
			if (normalTexture != null)
				renderer.material.mainTexture = normalTexture;
		}
		else if (menuState == BOW_MenuState.Render || menuState == BOW_MenuState.NoRender)
		{
			Renderer[] renderers = GetComponentsInChildren<Renderer>();
			foreach (Renderer r in renderers)
				r.enabled = (menuState == BOW_MenuState.Render);
		}
	}
}
