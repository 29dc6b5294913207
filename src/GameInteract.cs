/*
 * Marks an object the player can interact with, which competes each frame for
 * World.PlayerScr.Interactable. When active and within Radius in 2D, it claims the slot if the
 * slot is empty or held by a farther object. It releases the slot when out of range or inactive.
 * Active follows whether the player is holding the linked Item, or, for a bag, whether the bag
 * animation has finished with the bag renderer shown. While this object is selected, a "_White"
 * material value fades in on the highlight renderers. Active state is saved and restored only in
 * the "=House" scene.
 */
using UnityEngine;

[System.Serializable]
public class GameInteract : MonoBehaviour {
	public World World;
	public  bool        Active;
	public  float       Radius;
	public  Transform   CameraView;
	public  Transform   Highlight;
	[Range(0,1)]
	public  float       HighlightAmount;
	private Renderer[]  HighlightRnd;
	private float       Highlight01;
	public  Transform   Item;
	private Vector3     ItemPos;
	private Quaternion  ItemRot;
	private Vector3     ItemSca;
	public  Animation   BagAnimation;
	public  Transform   FlashBackTransfer;

	public GameInteract() {
		Active=true;
		Radius=1;
		HighlightAmount=1;
		HighlightRnd=(new Renderer [0]);
	}

	public virtual void Start() {
		if(Highlight) HighlightRnd=Highlight.GetComponentsInChildren<Renderer>();
		if(Item) {
			// The item is detached so its world pose can be stored here and restored by ItemReset
			// after the player has carried it.
			Item.parent=null;
			ItemPos=Item.position;
			ItemRot=Item.rotation;
			ItemSca=Item.localScale;
		}
		StatusGet();
	}

	public virtual void Update() {
		if(World.ChangeSceneNow>0)
			StatusSet();

		if(Item) {
			if(World.PlayerScr.Item==Item) Active=false;
			else Active=true;
		}

		if(BagAnimation) {
			// Stays inactive unless a bag clip is named, has reached normalizedTime 1, and the bag
			// renderer is enabled.
			Active=false;
			if(!string.IsNullOrEmpty(World.BagAniPlay))
			if(BagAnimation[World.BagAniPlay].normalizedTime>=1)
			if(World.BagRnd.enabled) {
				Active=true;
			}
		}

		float D=Vector2.Distance(MLib.Vector3To2(World.PlayerTra.position),
			MLib.Vector3To2(this.transform.position));
		if(D<=Radius&&Active) {
			if(World.PlayerScr.Interactable!=this) {
				if(World.PlayerScr.Interactable) {
					float D1=Vector2.Distance(MLib.Vector3To2(World.PlayerTra.position),
						MLib.Vector3To2(World.PlayerScr.Interactable.transform.position));
					// The current holder is replaced only if it is strictly farther, so equal
					// distances keep the first claimant.
					if(D1>D)
						World.PlayerScr.Interactable=this;
				} else {
					World.PlayerScr.Interactable=this;
				}
			}
		} else {
			if(World.PlayerScr.Interactable==this)
				World.PlayerScr.Interactable=null;
		}

		if(HighlightRnd.Length>0) {
			// The highlight fades over 0.2 s in each direction, but it drops straight to zero
			// while an interaction is running.
			if(World.PlayerScr.Interactable==this&&!World.Interact)
				Highlight01=Mathf.Clamp01(Highlight01+World.DeltaTime*5);
			else {
				Highlight01=Mathf.Clamp01(Highlight01-World.DeltaTime*5);
				if(World.Interact) Highlight01=0;
			}

			foreach(Renderer RR in HighlightRnd) {
				// Renderer.materials returns per-renderer instances, so the value changes only
				// this object's look.
				foreach(Material MM in RR.materials) {
					MM.SetFloat("_White",Highlight01*HighlightAmount);
				}
			}
		}
	}

	public virtual void ItemReset() {
		Item.parent=null;
		Item.position=ItemPos;
		Item.rotation=ItemRot;
		Item.localScale=ItemSca;
		Item.GetComponent<Renderer>().enabled=true;
	}


	public virtual void StatusGet() {
		GameDataTransfer Transfer=World.DataTransfer;
		if(Transfer) {
			if(UnityEngine.SceneManagement.SceneManager.
				GetActiveScene().name=="=House") {
				if(Transfer.Ints.ContainsKey(transform.name)) {
					int O=Transfer.Ints[transform.name];
					Transfer.Ints.Remove(transform.name);

					if(O>0) Active=true;
					if(O<=0) Active=false;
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

				if(Active) Transfer.Ints.Add(transform.name,1);
				if(!Active) Transfer.Ints.Add(transform.name,0);
			}
		}
	}
}
