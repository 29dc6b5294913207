/*
 * Runs a gas area that can be on fire and that owns a sequence of points given by its child
 * transforms. A change in fire state toggles the collider, navmesh obstacle and cut. Particles
 * play only while on fire and while the off particles are not playing, and OnFireAlpha fades over
 * half a second. PointID walks the children through NextPointPosition and ProgressPoint until
 * Done. The bag and toss-fire points are local offsets converted to world space. Fire state is
 * saved and restored through the shared transfer store only in the scene named "=House".
 */
using UnityEngine;

[System.Serializable]
public class GameGasArea : MonoBehaviour {
	public World            World;
	public float            LightScale;
	public ParticleSystem   m_Particles;
	public ParticleSystem   m_ParticlesOff;
	public Collider         m_Collision;
	public NavMeshObstacle  m_Obstacle;
	public Pathfinding.NavmeshCut  m_Cut;
	public GameDoor         Door;
	public bool             OnFire;
	public float            OnFireAlpha;
	private bool            OnFireOld;
	private bool            OnFireDisable;
	public Vector2          PointBag;
	public Vector3          PointTossFire;
	public int              PointID;
	public float            PointIB;
	public bool             ParentOnly;
	private Vector3         OldPos;

	public GameGasArea() {
		LightScale=1;
	}

	public virtual void Start() {
		StatusGet();
		// Starting OnFireOld opposite to OnFire forces the first Update to apply the component
		// toggles.
		OnFireOld=!OnFire;
	}

	public virtual void Update() {
		if(World.ChangeSceneNow>0)
			StatusSet();

		if(OnFireOld!=OnFire) {
			if(m_Collision) m_Collision.enabled=OnFire;
			if(m_Obstacle) m_Obstacle.enabled=OnFire;
			if(m_Cut) m_Cut.enabled=OnFire;

			OnFireOld=OnFire;

			// When fire starts with the player's x and z inside the collider transform's scaled
			// footprint, the player animation becomes "Fire". For example, scale 2 at x 5 covers x
			// 4 to 6.
			if(OnFire&&m_Collision) {
				Transform OO=m_Collision.transform;
				if(World.PlayerTra.position.x>=OO.position.x-OO.lossyScale.x/2)
				if(World.PlayerTra.position.x<=OO.position.x+OO.lossyScale.x/2)
				if(World.PlayerTra.position.z>=OO.position.z-OO.lossyScale.z/2)
				if(World.PlayerTra.position.z<=OO.position.z+OO.lossyScale.z/2)
					World.PlayerScr.Anim="Fire";
			}
		}

		OnFireDisable=false;
		if(m_ParticlesOff&&m_ParticlesOff.isPlaying==true)
			OnFireDisable=true;
		if(m_Particles) {
			if(OnFire&&!OnFireDisable) {
				if(m_Particles.isPlaying==false)
					m_Particles.Play(true);
			} else {
				if(m_Particles.isPlaying==true)
					m_Particles.Stop(true);
			}
		}

		if(OnFire) OnFireAlpha=Mathf.Clamp01(OnFireAlpha+World.DeltaTime*2);
		if(!OnFire) OnFireAlpha=Mathf.Clamp01(OnFireAlpha-World.DeltaTime*2);
	}

	public virtual bool HasChildren() {
		return transform.childCount>0;
	}

	public virtual bool Done() {
		bool Done=false;
		// PointID beyond childCount means finished, but an area with no children never reports
		// done.
		if(PointID>transform.childCount) Done=true;
		if(transform.childCount==0) Done=false;
		return Done;
	}

	public virtual Vector3 BagPosition() {
		return transform.TransformPoint(MLib.Vector2To3(PointBag));
	}

	public virtual Vector3 TossFirePosition() {
		// The implicit Vector3 to Vector2 conversion drops z, which TossFireAngle uses as the
		// angle instead.
		return transform.TransformPoint(MLib.Vector2To3(PointTossFire));
	}

	public virtual float TossFireAngle() {
		return PointTossFire.z;
	}

	public virtual Vector3 NextPointPosition() {
		Vector3 Temp=Vector3.zero;

		if(transform.childCount>0) {
			if(PointID>=0&&PointID<transform.childCount)
				Temp=transform.GetChild(PointID).position;

			// An index equal to childCount returns the first child again, closing the loop before
			// Done turns true on the next step. Any index beyond that yields Vector3.zero.
			if(PointID==transform.childCount)
				Temp=transform.GetChild(0).position;
		}

		return Temp;
	}

	public virtual void ProgressPoint() {
		PointID+=1;
	}

	public virtual void StatusGet() {
		GameDataTransfer Transfer=World.DataTransfer;
		if(Transfer) {
			if(UnityEngine.SceneManagement.SceneManager.
				GetActiveScene().name=="=House") {
				if(Transfer.Ints.ContainsKey(transform.name)) {
					int O=Transfer.Ints[transform.name];
					Transfer.Ints.Remove(transform.name);

					// Any positive stored value means on fire.
					if(O>0) OnFire=true;
					if(O<=0) OnFire=false;
				}
			}
		}
	}

	public virtual void StatusSet() {
		GameDataTransfer Transfer=World.DataTransfer;
		if(Transfer) {
			if(UnityEngine.SceneManagement.SceneManager.
				GetActiveScene().name=="=House") {
				if(Transfer.Ints.ContainsKey(transform.name))
					Transfer.Ints.Remove(transform.name);

				if(OnFire) Transfer.Ints.Add(transform.name,1);
				if(!OnFire) Transfer.Ints.Add(transform.name,0);
			}
		}
	}
}
