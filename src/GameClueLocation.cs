/*
 * Removes only this component at start; its GameObject stays.
 */
using UnityEngine;

[System.Serializable]
public class GameClueLocation : MonoBehaviour
{
	public bool SnapByCamera;

	public void Start ()
	{
		Destroy(this);
	}
}
