/*
 * Keeps keyed string, float and int dictionaries on an object that persists across scene loads, so
 * components can save state for the next scene.
 */
using UnityEngine;

[System.Serializable]
public class GameDataTransfer : MonoBehaviour {
	public System.Collections.Generic.Dictionary<string,       string> Strings;
	public System.Collections.Generic.Dictionary<string,        float> Floats;
	public System.Collections.Generic.Dictionary<string,          int> Ints;

	public GameDataTransfer() {
		Strings = new   System.Collections.Generic.Dictionary<string,       string>();
		Floats  = new   System.Collections.Generic.Dictionary<string,        float>();
		Ints    = new   System.Collections.Generic.Dictionary<string,          int>();
	}

	public virtual void Start() {
		// DontDestroyOnLoad works only on root objects, so the parent is cleared first.
		transform.parent = null;
		DontDestroyOnLoad(this.gameObject);
	}
}
