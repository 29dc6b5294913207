/*
 * Picks a three-digit code for each of three clue groups and places seven clue prefabs at child
 * markers of this object. Start draws each digit at random unless the scene-transfer dictionary
 * already holds it, then writes the digits back for the next scene. LateUpdate calls Init every
 * frame until it is done. Each call places the first clue not yet spawned at a random or saved
 * child index, stores that index, destroys the marker and sets the digit textures. So clue A1
 * appears on the first frame and C2 on the seventh.
 */
using UnityEngine;

[System.Serializable]
public class GameClues : MonoBehaviour
{
	public World World;
	private bool InitDone;
	
	public int[] ClueA;
	public int[] ClueB;
	public int[] ClueC;

	public GameObject ClueA1;
	public GameObject ClueA2;
	public GameObject ClueA3;
	public GameObject ClueB1;
	public GameObject ClueB2;
	public GameObject ClueC1;
	public GameObject ClueC2;

	/// <summary>
	/// Spawned instances. The first null entry in A1..C2 order marks the clue that Init places
	/// next.
	/// </summary>
	private GameObject ClueUseA1;
	private GameObject ClueUseA2;
	private GameObject ClueUseA3;
	private GameObject ClueUseB1;
	private GameObject ClueUseB2;
	private GameObject ClueUseC1;
	private GameObject ClueUseC2;
	
	public void Start ()
	{
		GameDataTransfer DataTransfer = World.DataTransfer;

		// The arrays are rebuilt here, so any values set in the Inspector are replaced.
		ClueA = new int[3];
		ClueB = new int[3];
		ClueC = new int[3];
		for (int i=0;i<3;i++)
		{
			ClueA[i] = Random.Range(0,10);
			ClueB[i] = Random.Range(0,10);
			ClueC[i] = Random.Range(0,10);
			// Digits carried over from the previous scene replace the random ones; the digits in use
			// are stored again for the next scene.
			if (DataTransfer.Ints.ContainsKey("ClueA"+i)) ClueA[i] = DataTransfer.Ints["ClueA"+i];
			if (DataTransfer.Ints.ContainsKey("ClueB"+i)) ClueB[i] = DataTransfer.Ints["ClueB"+i];
			if (DataTransfer.Ints.ContainsKey("ClueC"+i)) ClueC[i] = DataTransfer.Ints["ClueC"+i];
			// Existing keys are removed before Add so each key is stored only once.
			DataTransfer.Ints.Remove("ClueA"+i);
			DataTransfer.Ints.Remove("ClueB"+i);
			DataTransfer.Ints.Remove("ClueC"+i);
			DataTransfer.Ints.Add("ClueA"+i,ClueA[i]);
			DataTransfer.Ints.Add("ClueB"+i,ClueB[i]);
			DataTransfer.Ints.Add("ClueC"+i,ClueC[i]);
		}
	}

	public void Init ()
	{
		GameDataTransfer DataTransfer = World.DataTransfer;

		// The index counts the children left at this call, because earlier calls destroyed one
		// marker each. A saved location therefore means the same marker only if the same clues
		// were placed in the same order before it. At least one child must remain on each call.
		int ClueLocation = Random.Range(0,transform.childCount);

		if (!ClueUseA1)
		{
			if (DataTransfer.Ints.ContainsKey("ClueA1Location"))
			{ ClueLocation = DataTransfer.Ints["ClueA1Location"]; DataTransfer.Ints.Remove("ClueA1Location");}
			DataTransfer.Ints.Add("ClueA1Location",ClueLocation);
			ClueUseA1 = Instantiate(ClueA1,transform.GetChild(ClueLocation).position,transform.GetChild(ClueLocation).rotation);
			ClueUseA1.transform.localScale = Vector3.one;

			GameObject ClueUseNumber = GameObject.Find("ClueA1Number");
			// The vertical offset (9 - digit) * 0.1 steps through ten texture cells: digit 7 gives
			// 0.2 and digit 0 gives 0.9.
			if (ClueUseNumber) ClueUseNumber.GetComponent<Renderer>().material.SetTextureOffset("_MainTex",new Vector2(0,(9-ClueA[0])*0.1f));
		} else if (!ClueUseA2)
		{
			if (DataTransfer.Ints.ContainsKey("ClueA2Location"))
			{ ClueLocation = DataTransfer.Ints["ClueA2Location"]; DataTransfer.Ints.Remove("ClueA2Location");}
			DataTransfer.Ints.Add("ClueA2Location",ClueLocation);
			ClueUseA2 = Instantiate(ClueA2,transform.GetChild(ClueLocation).position,transform.GetChild(ClueLocation).rotation);
			ClueUseA2.transform.localScale = Vector3.one;

			GameObject ClueUseNumber = GameObject.Find("ClueA2Number");
			if (ClueUseNumber) ClueUseNumber.GetComponent<Renderer>().material.SetTextureOffset("_MainTex",new Vector2(0,(9-ClueA[1])*0.1f));
		} else if (!ClueUseA3)
		{
			if (DataTransfer.Ints.ContainsKey("ClueA3Location"))
			{ ClueLocation = DataTransfer.Ints["ClueA3Location"]; DataTransfer.Ints.Remove("ClueA3Location");}
			DataTransfer.Ints.Add("ClueA3Location",ClueLocation);
			ClueUseA3 = Instantiate(ClueA3,transform.GetChild(ClueLocation).position,transform.GetChild(ClueLocation).rotation);
			ClueUseA3.transform.localScale = Vector3.one;

			GameObject ClueUseNumber = GameObject.Find("ClueA3Number");
			if (ClueUseNumber) ClueUseNumber.GetComponent<Renderer>().material.SetTextureOffset("_MainTex",new Vector2(0,(9-ClueA[2])*0.1f));
		} else if (!ClueUseB1)
		{
			if (DataTransfer.Ints.ContainsKey("ClueB1Location"))
			{ ClueLocation = DataTransfer.Ints["ClueB1Location"]; DataTransfer.Ints.Remove("ClueB1Location");}
			DataTransfer.Ints.Add("ClueB1Location",ClueLocation);
			ClueUseB1 = Instantiate(ClueB1,transform.GetChild(ClueLocation).position,transform.GetChild(ClueLocation).rotation);
			ClueUseB1.transform.localScale = Vector3.one;

			// Both B clues show all three B digits on separate objects.
			GameObject ClueUseNumber = GameObject.Find("ClueB1A");
			if (ClueUseNumber) ClueUseNumber.GetComponent<Renderer>().material.SetTextureOffset("_MainTex",new Vector2(0,(9-ClueB[0])*0.1f));
			ClueUseNumber = GameObject.Find("ClueB1B");
			if (ClueUseNumber) ClueUseNumber.GetComponent<Renderer>().material.SetTextureOffset("_MainTex",new Vector2(0,(9-ClueB[1])*0.1f));
			ClueUseNumber = GameObject.Find("ClueB1C");
			if (ClueUseNumber) ClueUseNumber.GetComponent<Renderer>().material.SetTextureOffset("_MainTex",new Vector2(0,(9-ClueB[2])*0.1f));
		} else if (!ClueUseB2)
		{
			if (DataTransfer.Ints.ContainsKey("ClueB2Location"))
			{ ClueLocation = DataTransfer.Ints["ClueB2Location"]; DataTransfer.Ints.Remove("ClueB2Location");}
			DataTransfer.Ints.Add("ClueB2Location",ClueLocation);
			ClueUseB2 = Instantiate(ClueB2,transform.GetChild(ClueLocation).position,transform.GetChild(ClueLocation).rotation);
			ClueUseB2.transform.localScale = Vector3.one;

			GameObject ClueUseNumber = GameObject.Find("ClueB2A");
			if (ClueUseNumber) ClueUseNumber.GetComponent<Renderer>().material.SetTextureOffset("_MainTex",new Vector2(0,(9-ClueB[0])*0.1f));
			ClueUseNumber = GameObject.Find("ClueB2B");
			if (ClueUseNumber) ClueUseNumber.GetComponent<Renderer>().material.SetTextureOffset("_MainTex",new Vector2(0,(9-ClueB[1])*0.1f));
			ClueUseNumber = GameObject.Find("ClueB2C");
			if (ClueUseNumber) ClueUseNumber.GetComponent<Renderer>().material.SetTextureOffset("_MainTex",new Vector2(0,(9-ClueB[2])*0.1f));
		} else if (!ClueUseC1)
		{
			if (DataTransfer.Ints.ContainsKey("ClueC1Location"))
			{ ClueLocation = DataTransfer.Ints["ClueC1Location"]; DataTransfer.Ints.Remove("ClueC1Location");}
			DataTransfer.Ints.Add("ClueC1Location",ClueLocation);
			ClueUseC1 = Instantiate(ClueC1,transform.GetChild(ClueLocation).position,transform.GetChild(ClueLocation).rotation);
			ClueUseC1.transform.localScale = Vector3.one;

			// Group C's digits are split over two clues: C1 shows digits 0 and 1, and C2 shows
			// digits 1 and 2.
			GameObject ClueUseNumber = GameObject.Find("ClueC1");
			if (ClueUseNumber) ClueUseNumber.GetComponent<Renderer>().material.SetTextureOffset("_MainTex",new Vector2(0,(9-ClueC[0])*0.1f));
			ClueUseNumber = GameObject.Find("ClueC2A");
			if (ClueUseNumber) ClueUseNumber.GetComponent<Renderer>().material.SetTextureOffset("_MainTex",new Vector2(0,(9-ClueC[1])*0.1f));
		} else if (!ClueUseC2)
		{
			if (DataTransfer.Ints.ContainsKey("ClueC2Location"))
			{ ClueLocation = DataTransfer.Ints["ClueC2Location"]; DataTransfer.Ints.Remove("ClueC2Location");}
			DataTransfer.Ints.Add("ClueC2Location",ClueLocation);
			ClueUseC2 = Instantiate(ClueC2,transform.GetChild(ClueLocation).position,transform.GetChild(ClueLocation).rotation);
			ClueUseC2.transform.localScale = Vector3.one;

			GameObject ClueUseNumber = GameObject.Find("ClueC2B");
			if (ClueUseNumber) ClueUseNumber.GetComponent<Renderer>().material.SetTextureOffset("_MainTex",new Vector2(0,(9-ClueC[1])*0.1f));
			ClueUseNumber = GameObject.Find("ClueC3");
			if (ClueUseNumber) ClueUseNumber.GetComponent<Renderer>().material.SetTextureOffset("_MainTex",new Vector2(0,(9-ClueC[2])*0.1f));
		
			// Only the seventh placement stops the LateUpdate calls.
			InitDone = true;
		}

		// Destroy takes effect at the end of the frame, so the marker still gives its pose above,
		// and the next call one frame later sees one child fewer.
		Destroy(transform.GetChild(ClueLocation).gameObject);
	}

	public void LateUpdate ()
	{
		if (!InitDone) Init();
	}
}
