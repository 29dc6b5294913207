/*
 * Runs the title screen. Start loads the saved quality level and dims each ending label whose
 * PlayerPrefs key is absent. Update moves the cursor, changes quality and picks an action.
 * LateUpdate drives a full-screen fade whose alpha is Transition01. The screen opens opaque, holds
 * for TransitionWaitStart, then fades in; choosing an action fades back out, holds for
 * TransitionWaitEnd, then loads a scene or quits. Menu input is ignored until the fade-in ends,
 * and any input during the fade-in skips the rest of it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

[System.Serializable]
public class TitleMenu : MonoBehaviour {
		//----

		public World World;

		private string Transition = string.Empty;
		private float Transition01 = 1f;

		public Renderer TransitionRenderer;
		public float TransitionLengthStart = 1f;
		public float TransitionLengthEnd = 1f;
		public float TransitionWaitStart = 0.5f;
		public float TransitionWaitEnd = 0.5f;
		public Color TransitionColor = Color.black;

		public Transform[] Menu;
		public Transform MenuSelect;
		public int MenuChoice = 0;

		public TextMesh[] Endings;

		/// <summary>
		/// Quality index runs 0 to 2 (LOW, MID, HIGH), with 2 used when nothing is saved.
		/// </summary>
		private int Quality = 2;
		public TextMesh MenuQuality;

		//----

		public void Start (  ) {

				//----

				Quality = 2;
				if ( PlayerPrefs.HasKey("Quality") )
						Quality = PlayerPrefs.GetInt("Quality");

				//----

				if ( PlayerPrefs.HasKey("A") ) {
						var CC = Endings[0].color;
						CC.a = 1f;
						Endings[0].color = CC;
				} else {
						var CC = Endings[0].color;
						CC.a = 0.25f;
						Endings[0].color = CC;
				}

				if ( PlayerPrefs.HasKey("B") ) {
						var CC = Endings[1].color;
						CC.a = 1f;
						Endings[1].color = CC;
				} else {
						var CC = Endings[1].color;
						CC.a = 0.25f;
						Endings[1].color = CC;
				}

				if ( PlayerPrefs.HasKey("C") ) {
						var CC = Endings[2].color;
						CC.a = 1f;
						Endings[2].color = CC;
				} else {
						var CC = Endings[2].color;
						CC.a = 0.25f;
						Endings[2].color = CC;
				}

				if ( PlayerPrefs.HasKey("D") ) {
						var CC = Endings[3].color;
						CC.a = 1f;
						Endings[3].color = CC;
				} else {
						var CC = Endings[3].color;
						CC.a = 0.25f;
						Endings[3].color = CC;
				}

				if ( PlayerPrefs.HasKey("E") ) {
						var CC = Endings[4].color;
						CC.a = 1f;
						Endings[4].color = CC;
				} else {
						var CC = Endings[4].color;
						CC.a = 0.25f;
						Endings[4].color = CC;
				}

				if ( PlayerPrefs.HasKey("F") ) {
						var CC = Endings[5].color;
						CC.a = 1f;
						Endings[5].color = CC;
				} else {
						var CC = Endings[5].color;
						CC.a = 0.25f;
						Endings[5].color = CC;
				}
		}

		public void Update () {
				// This snapshot lets World.UpdateQuality run only on frames where Quality changed.
				var TempQuality = Quality;

				// Selection:
				// ----------
				if ( Transition == string.Empty && TransitionWaitStart <= 0f && Transition01 <= 0f ) {
						if ( World.INPUT.KeyU || World.INPUT.PadDU || World.INPUT.PadLU )
								MenuChoice--;
						if ( World.INPUT.KeyD || World.INPUT.PadDD || World.INPUT.PadLD )
								MenuChoice++;
						// Repeat wraps the cursor: with 4 items, -1 becomes 3 and 4 becomes 0.
						MenuChoice = (int)Mathf.Repeat(MenuChoice,Menu.Length);
						MenuSelect.position = Menu[MenuChoice].position;

						if ( MenuChoice == 1 ) { // Quality
								if ( World.INPUT.KeyL || World.INPUT.PadDL || World.INPUT.PadLL )
										Quality--;
								if ( World.INPUT.KeyR || World.INPUT.PadDR || World.INPUT.PadLR )
										Quality++;
						}

						// Choices:
						// --------
						if ( World.INPUT.KeyAccept || World.INPUT.PadAccept ) {
								// Accept on the quality item steps it up, so repeated presses
								// cycle LOW, MID, HIGH.
								if ( MenuChoice == 0 )
										Transition = "PLAY";
								if ( MenuChoice == 1 )
										Quality++;
								if ( MenuChoice == 2 )
										Transition = "CREDITS";
								if ( MenuChoice == 3 )
										Transition = "EXIT";
						}
				}

				// Transition Cancel:
				// ------------------
				if ( Transition == string.Empty )
						if ( TransitionWaitStart > 0f || Transition01 > 0f )
								if ( World.INPUT.KeyAccept || World.INPUT.PadAccept || World.INPUT.KeyCancel || World.INPUT.PadCancel || World.INPUT.KeyFps || World.INPUT.PadFps
								|| World.INPUT.KeyU || World.INPUT.PadDU || World.INPUT.PadLU || World.INPUT.KeyD || World.INPUT.PadDD || World.INPUT.PadLD || World.INPUT.KeyL || World.INPUT.PadDL || World.INPUT.PadLL || World.INPUT.KeyR || World.INPUT.PadDR || World.INPUT.PadLR ) {
										// Zeroing both ends the opening hold and fade, so menu
										// input takes effect on the next frame.
										TransitionWaitStart = 0f;
										Transition01 = 0f;
								}

				// UPDATE the Quality:
				// -------------------
				if ( Quality != TempQuality ) {
						// This wraps out-of-range steps: 3 becomes 0 and -1 becomes 2.
						Quality = (int)Mathf.Repeat( Quality, 3 );
						World.UpdateQuality( Quality );
				}

				// DISPLAY Quality:
				// ----------------
				MenuQuality.text = "QUALITY: ";
				if ( Quality == 0 ) MenuQuality.text += "LOW";
				if ( Quality == 1 ) MenuQuality.text += "MID";
				if ( Quality == 2 ) MenuQuality.text += "HIGH";
		}

		public void LateUpdate () {

				//----

				var Snow = Random.insideUnitCircle * 5f;
				// The snow origin jumps to a random point within 5 units in X and Z every frame.
				var SnowPos = World.SnowTra.position;
				SnowPos.x = Snow.x;
				SnowPos.z = Snow.y;
				World.SnowTra.position = SnowPos;

				// TRANSITION:
				// ----------

				if ( TransitionWaitStart > 0f ) {
						// The overlay stays fully opaque while the opening hold counts down.
						Transition01 = 1f;
						TransitionWaitStart -= World.DeltaTimeUnscaled;
				}

				if ( Transition == string.Empty )
						if ( Transition01 > 0f )
								if ( TransitionWaitStart <= 0f ) {
										// Unscaled time keeps the fades running regardless of
										// Time.timeScale.
										Transition01 -= World.DeltaTimeUnscaled / TransitionLengthStart;
										if ( Transition01 <= 0f ) Transition01 = 0f;
								}

				if ( Transition != string.Empty ) {
						if ( Transition01 < 1f ) Transition01 += World.DeltaTimeUnscaled / TransitionLengthEnd;
						if ( Transition01 >= 1f ) {
								// Once the overlay is fully opaque, this hold counts down before
								// the chosen scene loads or the application quits.
								if ( TransitionWaitEnd > 0f ) {
										TransitionWaitEnd -= World.DeltaTimeUnscaled;
								} else if ( Transition == "PLAY" ) {
										SceneManager.LoadScene("=MorningA");
								} else if ( Transition == "CREDITS" ) {
										SceneManager.LoadScene("=Credits");
								} else if ( Transition == "EXIT" ) {
										Application.Quit();
								}
						}
				}

				// Only the alpha comes from Transition01; the RGB channels stay at
				// TransitionColor.
				TransitionRenderer.material.SetColor("_Color", new Color(TransitionColor.r,TransitionColor.g,TransitionColor.b,Transition01));
		}
}
