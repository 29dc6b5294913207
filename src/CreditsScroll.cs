/*
 * Builds a credits roll of three stacked blocks and scrolls them upward, then changes scene. The
 * blocks are the credits text, a top-50 supporter list and an alphabetical supporter list. Start
 * fills the TextMesh columns and measures each block's rendered height. Update advances PosY at a
 * per-block speed and places each block at PosY minus the heights and gaps above it. Input can
 * pause the automatic scroll, scroll by hand, or skip to the end.
 */
using UnityEngine;

[System.Serializable]
public class CreditsScroll : MonoBehaviour {
		//----

		public World World;

		// CREDITS:

		public TextAsset CreditsAsset;

		public float CreditsInSeconds = 1f;

		public Transform CreditsTransform;
		private TextMesh CreditsTM;
		private float CreditsLength;

		// PATREON TOP:

		public TextAsset PatreonAsset;
		public int PatreonLimit = 1000;
		public float PatreonTopInSeconds = 1f;

		public Transform PatreonTopTransform;
		private TextMesh[] PatreonTopTM;
		private float PatreonTopLength;

		// PATREON:

		public float PatreonInSeconds = 1f;

		public Transform PatreonTransform;
		private TextMesh[] PatreonTM;
		private float PatreonLength;

		// DESIGN:

		public float MidsOffset = 0.5f;
		public float EndsOffset = 0.0f;

		public float WaitStart = 1f;
		public float WaitEnd = 1f;

		public string SceneNext;

		private float PosY;
		private float Speed = 1f;
		private float ScrollSpeed = 0f;

		//----

		public void Start () {

				//----

				CreditsTM = CreditsTransform.GetComponent<TextMesh>();
				CreditsTM.text = CreditsAsset.text.Trim();
				// This rendered height sets the block's scroll speed and the offset of every block
				// below it.
				CreditsLength = CreditsTM.GetComponent<Renderer>().bounds.size.y;

				//----

				var PA = PatreonAsset.text.ToUpper().Trim().Split( '\n' );
				int PC = PA.Length;
				if ( PC > PatreonLimit ) PC = PatreonLimit;
				var PA2 = new string[ PC ];
				for ( int P = 0 ; P < PA2.Length ; P++ ) PA2[P] = PA[P];

				// AP indexes PA2 across both lists: the top list uses entries 0 to 49, and the
				// alphabetical list continues from there.
				int AP = 0; // Atom Pointer

				//----

				// Patreon Top:
				// ------------
				PatreonTopTM = PatreonTopTransform.GetComponentsInChildren<TextMesh>();
				for( int P = 0 ; P < PatreonTopTM.Length ; P++ ) {
						// The middle column carries the heading, and the others get two blank
						// lines so the names in every column start on the same row.
						if ( P == (PatreonTopTM.Length/2) )
								PatreonTopTM[P].text = "Top 50 Patreon Support\n\n";
						else
								PatreonTopTM[P].text = "\n\n";
				}
				int PB = 0;
				// Names are dealt round-robin across the columns: with 3 columns, names 0, 3 and 6
				// land in the first column. Each name shown here is blanked so it does not appear
				// again.
				for( int P = 0 ; P < 50 ; P++ ) {
						PatreonTopTM[PB].text += PA2[AP]+"\n";
						PA2[AP] = string.Empty;
						AP++; PB++;
						if ( PB >= PatreonTopTM.Length ) PB = 0;
				}
				for( int P = 0 ; P < PatreonTopTM.Length ; P++ ) {
						var TL = PatreonTopTM[P].GetComponent<Renderer>().bounds.size.y;
						if ( PatreonTopLength < TL ) PatreonTopLength = TL;
				}

				// Patreon:
				// --------
				System.Array.Sort( PA2, CompareNames );
				PatreonTM = PatreonTransform.GetComponentsInChildren<TextMesh>();
				for( int P = 0 ; P < PatreonTM.Length ; P++ ) {
						if ( P == (PatreonTM.Length/2) )
								PatreonTM[P].text = "Patreon Support (Alphabetical Order)\n\n";
						else
								PatreonTM[P].text = "\n\n";
				}
				// After the sort, the blanked entries sit at the front, because string.Compare
				// ranks empty strings before names. Continuing from AP at 50 therefore lists the
				// remaining names.
				PB = 0;
				while(true) {
						PatreonTM[PB].text += PA2[AP]+"\n";
						AP++; PB++;
						if ( PB >= PatreonTM.Length ) PB = 0;
						if ( AP >= PA2.Length ) break;
				}
				for( int P = 0 ; P < PatreonTM.Length ; P++ ) {
						var TL = PatreonTM[P].GetComponent<Renderer>().bounds.size.y;
						if ( PatreonLength < TL ) PatreonLength = TL;
				}

				//----

				PosY = 0f;
		}

		public void Update () {

				//----

				if ( Speed < 1f ) Speed += World.DeltaTime;

				var PadScr = World.INPUT.KeyY + World.INPUT.PadLY + World.INPUT.PadDY;
				// Input beyond the 0.1 dead zone sets Speed to -3. Speed climbs back by DeltaTime,
				// and Clamp01 holds the automatic scroll at zero for 3 seconds, then ramps it in
				// over 1 second.
				if ( PadScr < -0.1f || PadScr > 0.1f ) Speed = -3f; else PadScr = 0f;
				if ( World.INPUT.KeyAccept || World.INPUT.PadAccept ) Speed = -3f;
				if ( World.INPUT.KeyCancel || World.INPUT.PadCancel ) {
						// Cancel jumps PosY past the end and leaves a near-zero end wait, so the
						// scene change fires almost at once.
						WaitStart = 0f;
						PosY = 99999f;
						WaitEnd = 0.001f;
				}

				//----

				if ( WaitStart > 0f )
						WaitStart -= World.DeltaTime;
				else if ( PosY < EndsOffset + CreditsLength + MidsOffset + PatreonTopLength + MidsOffset + PatreonLength + EndsOffset ) {
						float PVs = 0f;
						if ( PosY < EndsOffset + CreditsLength + MidsOffset ) {
								// Each block scrolls at its height divided by its seconds: a
								// credits block 20 units tall with CreditsInSeconds 40 moves at
								// 0.5 units per second. Lerp eases the change between block
								// speeds.
								PVs = CreditsLength / CreditsInSeconds;
						} else if ( PosY < EndsOffset + CreditsLength + MidsOffset + PatreonTopLength + MidsOffset ) {
								PVs = PatreonTopLength / PatreonTopInSeconds;
						} else {
								PVs = PatreonLength / PatreonInSeconds;
						}
						ScrollSpeed = Mathf.Lerp( ScrollSpeed, PVs, World.DeltaTime * 0.5f );
						PosY += World.DeltaTime * ScrollSpeed * Mathf.Clamp01( Speed );
						PosY -= PadScr * World.DeltaTime;
				} else if ( WaitEnd > 0f ) {
						WaitEnd -= World.DeltaTime;
						if ( WaitEnd <= 0f ) {
								if ( World.DataTransfer.Ints.ContainsKey("ShowEndingFinal") ) {
										World.ChangeScene = SceneNext;
								} else {
										World.ChangeScene = "=MainMenu";
								}
						}
				}

				//----

				var CR = PosY - EndsOffset;
				var CRPos = CreditsTransform.position;
				CRPos.y = CR;
				CreditsTransform.position = CRPos;
				var PT = PosY - EndsOffset - MidsOffset - CreditsLength;
				var PTPos = PatreonTopTransform.position;
				PTPos.y = PT;
				PatreonTopTransform.position = PTPos;
				var PN = PosY - EndsOffset - MidsOffset - CreditsLength - MidsOffset - PatreonTopLength;
				var PNPos = PatreonTransform.position;
				PNPos.y = PN;
				PatreonTransform.position = PNPos;
		}

		internal int CompareNames ( string g1, string g2 ) {
				return string.Compare( g1, g2 );
		}
}
