/*
 * Holds a name and a prefab name, both empty by default.
 */
using UnityEngine;

/**
 * 记录角色必要的信息
 */
public class BOW_CharacterData : MonoBehaviour
{
	public string Name = string.Empty;
	public string PrefabName = string.Empty;
	
}
