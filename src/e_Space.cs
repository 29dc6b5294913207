/*
 * Picks whether a value is taken in local or global space.
 */
using Pathfinding;
using UnityEngine;

[System.Serializable]
public enum e_Space
{
	Local,
	Global
}
