/*
 * Recomputes each frame whether an area is explorable. It is not when the Santa script's GasAreaID
 * equals the linked gas area's sibling index, or when the linked door has either lock set.
 */
using UnityEngine;

[System.Serializable]
public class GameExploreArea : MonoBehaviour {
	public World World;
	public bool Explorable;
	public  GameGasArea DisableOnGasArea;
	private Transform DisableOnGasAreaTra;
	public GameDoor DisableOnDoorLock;

	public GameExploreArea() {
		Explorable=true;
	}

	public virtual void Start() {
		if(DisableOnGasArea) DisableOnGasAreaTra=DisableOnGasArea.transform;
	}

	public virtual void Update() {
		Explorable=true;
		if(DisableOnGasArea&&
			World.SantaScr.GasAreaID==DisableOnGasAreaTra.GetSiblingIndex())
			Explorable=false;
		if(DisableOnDoorLock)
			if(DisableOnDoorLock.Lock1||DisableOnDoorLock.Lock2)
				Explorable=false;
	}
}
