/*
 * Serializable record describing one part: its name, tooltip, prefab, menu sprite and category.
 */
using UnityEngine;

[System.Serializable]
public class PartInfo {
	public string name;
	public string toolTip;
	public Transform prefab;
	public Sprite menuSprite;
	public PartCategory category;
}
