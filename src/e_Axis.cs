/*
 * Names one of the three axes, or None for no axis.
 */
using UnityEngine;

[System.Serializable]
public enum e_Axis
{
	None,
	X,
	Y,
	Z
}
