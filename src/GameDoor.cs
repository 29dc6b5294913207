/*
 * Drives a swinging door that opens when a transform listed in World.DoorDetect comes within range
 * and an unlock countdown has run out. Each unlocked side, and a held "Keys" item, drains that
 * countdown. While either lock flag is set, the door stays closed, sits on layer 8 and enables its
 * navmesh obstacle and cut. Once both flags are clear, it moves to layer 9 and stops blocking
 * paths. The lock state is packed into an int under the object's name in the shared
 * GameDataTransfer. It is written while a scene change is pending and consumed once on Start.
 */
using UnityEngine;
using Pathfinding;

[System.Serializable]
public class GameDoor : MonoBehaviour {
	public World                World;
	public Transform            Door;
	private GameObject          DoorObj;
	private NavMeshObstacle     DoorObs;
	private NavmeshCut          DoorCut;
	public  float               AngleClose;
	public  float               AngleOpen;
	public  float               AngleSpeed;
	public  float               Range;
	public  Vector3             RangeOffset;
	public  bool                Lock1;
	public  bool                Lock2;
	public  bool                Open;
	private float               Open01;
	private float               Unlock;

	public GameDoor() {
		AngleOpen=-90;
		AngleSpeed=6.5f;
		Range=0.4f;
		Unlock=0.25f;
	}

	public virtual void Start() {
		DoorObj=Door.gameObject;
		DoorObs=Door.GetComponent<NavMeshObstacle>();
		DoorCut=Door.GetComponent<NavmeshCut>();

		StatusGet();
	}

	public virtual void Update() {
		if(World.ChangeSceneNow>0)
			StatusSet();

		Open=false;
		foreach(Transform OO in World.DoorDetect) {
			// Distance is taken between the Vector3To2 projections, with RangeOffset shifting
			// where the door senses from.
			if(Vector2.Distance(MLib.Vector3To2(transform.position+RangeOffset),
				MLib.Vector3To2(OO.position))<=Range) {
				if(Unlock>0) {
					// The sign of the local z tells which side the detector stands on. Holding
					// keys drains the timer a second time, so the 0.25 s default empties in 0.125
					// s.
					if(transform.InverseTransformPoint(OO.position).z>0&&!Lock1)
						Unlock-=World.DeltaTime;
					if(transform.InverseTransformPoint(OO.position).z<0&&!Lock2)
						Unlock-=World.DeltaTime;
					if(World.PlayerScr.Item&&World.PlayerScr.Item.name=="Keys")
						Unlock-=World.DeltaTime;
				}
				if(Unlock<=0) {
					Open=true;
					Lock1=false;
					Lock2=false;
				}
			}
		}

		if(!Lock1&&!Lock2) {
			DoorObj.layer=9;
			if(DoorObs) DoorObs.enabled=false;
			if(DoorCut) DoorCut.enabled=false;
			// Zeroing Unlock keeps the door openable at once after both locks clear.
			Unlock=0;
		} else {
			Open=false;
			DoorObj.layer=8;
			if(DoorObs) DoorObs.enabled=true;
			if(DoorCut) DoorCut.enabled=true;
		}

		// Open01 moves at AngleSpeed per second, so at 6.5 a full swing from AngleClose to
		// AngleOpen (-90) takes about 0.15 s.
		if(Open) Open01=Mathf.Clamp01(Open01+World.DeltaTime*AngleSpeed);
		if(!Open) Open01=Mathf.Clamp01(Open01-World.DeltaTime*AngleSpeed);
		float AngleY=Mathf.Lerp(AngleClose,AngleOpen,Open01);
		Vector3 Temp=Door.localEulerAngles;
		Temp.y=AngleY;
		Door.localEulerAngles=Temp;
	}

	public virtual void StatusGet() {
		GameDataTransfer Transfer=World.DataTransfer;
		if(Transfer) {
			if(Transfer.Ints.ContainsKey(transform.name)) {
				int O=Transfer.Ints[transform.name];
				Transfer.Ints.Remove(transform.name);

				if(O==0) {
					Lock1=false;
					Lock2=false;
				}
				if(O==1) {
					Lock1=true;
					Lock2=false;
				}
				if(O==2) {
					Lock1=false;
					Lock2=true;
				}
				if(O==3) {
					Lock1=true;
					Lock2=true;
				}
			}
		}
	}

	public virtual void StatusSet() {
		GameDataTransfer Transfer=World.DataTransfer;
		if(Transfer) {
			if(Transfer.Ints.ContainsKey(transform.name))
				Transfer.Ints.Remove(transform.name);

			// Lock1 adds 1 and Lock2 adds 2, giving 0 to 3, which matches the cases decoded in
			// StatusGet.
			int Num=0;
			if(Lock1) Num+=1;
			if(Lock2) Num+=2;
			Transfer.Ints.Add(transform.name,Num);
		}
	}
}
