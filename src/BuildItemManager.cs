/*
 * Shared build data types: part categories, named spawn points, and circular scatter exclusion
 * zones given by a 2D center and radius.
 */
using UnityEngine;
using UnityEngine.UI;


public enum PartCategory { Structural, ControlSurface, Engine, Misc, Wheels, Fashion }

[System.Serializable]
public struct SpawnPoint {
	public Vector3 point;
	public string name;
}

[System.Serializable]
public struct ScatterExclusionZone {
	public Vector2 center;
	public float radius;
}
