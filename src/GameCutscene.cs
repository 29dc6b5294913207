/*
 * Plays a cutscene by setting its animation clip time by hand from World.DeltaTime times Speed. It
 * fades TransitionRenderer's color in at the start and out at the end, can show an end text, and
 * finally sets World.ChangeScene to SceneNext. Start records the camera's offset from its follow
 * target, uses a length of 5 seconds when there is no animation, writes the optional transfer
 * entry and player pref, and puts the World into cutscene status. Skipping jumps the clip to its
 * end.
 */
using UnityEngine;

[System.Serializable]
public class GameCutscene : MonoBehaviour
{
	public World World;
	
	public bool Skippable= true;
	public float Speed= 1;
	public Transform _Camera;
	public Transform _CameraFollow;
	public float _CameraSmooth= 10;
	private Vector3 _CameraOffset;
	
	public Animation m_Animation;
	private string AnimName;
	private float AnimLength;
	private float AnimTime;
	private float Transition;

	public Renderer TransitionRenderer;
	public float TransitionLengthStart= 1;
	public float TransitionLengthEnd= 1;
	public float TransitionWaitStart= 0.5f;
	public float TransitionWaitEnd= 0.5f;
	public Color TransitionColorStart= Color.black;
	public Color TransitionColorEnd= Color.black;

	public Renderer EndText;
	float EndTextTime;
	float EndTextWait;

	public string SceneNext;
	public string AddTransferData;
	public string AddPref;

	public void Start ()
	{
		Transition = 1;

		if (_Camera && _CameraFollow) _CameraOffset = _Camera.position - _CameraFollow.position;
		
		if (m_Animation)
		{
			AnimName = m_Animation.clip.name;
			AnimLength = m_Animation[AnimName].length;
		} else
		{
			AnimLength = 5;
		}

		if (EndText) { EndTextTime = 4; EndTextWait = 0.5f; } else { EndTextTime = 0; EndTextWait = 0; }
		
		if (!string.IsNullOrEmpty(AddTransferData))
		{
			if (World.DataTransfer.Ints.ContainsKey(AddTransferData)) World.DataTransfer.Ints.Remove(AddTransferData);
			World.DataTransfer.Ints.Add(AddTransferData,0);
		}
		if (!string.IsNullOrEmpty(AddPref))
		{
			PlayerPrefs.SetInt(AddPref,1);
			PlayerPrefs.Save();
		}

		World.GameStatus = "CUTSCENE";
	}

	public void Update ()
	{
		if (World.SnowTra)
		{
			Vector2 FollowP = Random.insideUnitCircle * 5;
			Vector3 SnowPos = World.SnowTra.position;
			SnowPos.x = _Camera.position.x + FollowP.x;
			SnowPos.z = _Camera.position.z + FollowP.y;
			World.SnowTra.position = SnowPos;
		}
	
		if (_Camera && _CameraFollow) _Camera.position = Vector3.Lerp(_Camera.position,_CameraFollow.position + _CameraOffset,_CameraSmooth * World.DeltaTime);
	
		// While the start wait runs down in unscaled time, AnimTime is reset every frame, so the
		// clip holds at a single frame's increment.
		if (TransitionWaitStart > 0) { TransitionWaitStart -= World.DeltaTimeUnscaled; AnimTime = 0; }
	
		AnimTime += World.DeltaTime * Speed;
		if (m_Animation) m_Animation[AnimName].time = AnimTime;
		
		if (Skippable) if (World.INPUT.KeyCancel || World.INPUT.PadCancel) { AnimTime = AnimLength; TransitionWaitEnd = 0; }
	
		// Alpha fades from 1 to 0 over TransitionLengthStart and back up to 1 over the last
		// TransitionLengthEnd. With a length of 5 and an end length of 1, AnimTime 4.5 gives alpha
		// 0.5.
		if (AnimTime < TransitionLengthStart) { Transition = 1-Mathf.Clamp01(AnimTime / TransitionLengthStart); TransitionRenderer.material.SetColor("_Color",new Color(TransitionColorStart.r,TransitionColorStart.g,TransitionColorStart.b,Transition)); }
		else if (AnimTime > AnimLength - TransitionLengthEnd) { Transition = 1-Mathf.Clamp01((AnimLength - AnimTime) / TransitionLengthEnd); TransitionRenderer.material.SetColor("_Color",new Color(TransitionColorEnd.r,TransitionColorEnd.g,TransitionColorEnd.b,Transition)); }
		else
		{
			Transition = 0;
			TransitionRenderer.material.SetColor("_Color",new Color(0,0,0,0));
		}
		
		// The end wait only counts once the clip reaches its length, and a skip sets it to zero.
		if (AnimTime >= AnimLength) if (TransitionWaitEnd > 0) TransitionWaitEnd -= World.DeltaTimeUnscaled;
		
		if (EndText)
		{
			if (TransitionWaitEnd <= 0)
			{
				EndTextTime -= World.DeltaTimeUnscaled;
				float EndTextA = 0;
				// The end text runs on a 4 s countdown: it fades in from 4 to 3.5, holds, and
				// fades out below 0.5.
				if (EndTextTime > 2.5f) { EndTextA = Mathf.InverseLerp(4f,3.5f,EndTextTime); }
				else if (EndTextTime < 0.5f) { EndTextA = Mathf.InverseLerp(0,0.5f,EndTextTime); }
				else { EndTextA = 1; }
				EndText.material.SetColor("_Color",new Color(1,1,1,EndTextA));
			} else
			{
				EndText.material.SetColor("_Color",new Color(1,1,1,0));
			}
		}
		
		if ((EndTextTime <= 0) && (EndTextWait > 0)) EndTextWait -= World.DeltaTimeUnscaled;
	
		// The scene change is requested every frame once both waits have ended. Without EndText
		// both the text time and text wait start at 0, so only the end transition wait holds it
		// back.
		if ((TransitionWaitEnd <= 0) && (EndTextWait <= 0)) World.ChangeScene = SceneNext;
	}
}
