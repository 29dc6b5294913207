/*
 * Places the game camera each frame after other updates. It picks a third-person follow view, a
 * first-person head view or a fixed interaction view from World.GameStatus, the FPS flag and the
 * player's animation. Each view writes its target pose and field of view straight to the transform
 * and camera. In flat mode the pose saved at the start of the frame is then blended toward that
 * target, unless the view just changed. Peek's offset is cleared at the end of every LateUpdate,
 * so it must be set again each frame. Roof, ceiling, snow and clear flags follow whether the
 * player is indoors.
 */
using UnityEngine;

[System.Serializable]
public class GameCamera : MonoBehaviour
{
	public World World;
	public Camera m_Camera;

	public float CollisionHeight= 1.5f;
	public float CollisionWidth= 1;
	public bool CollisionBothSides;
	public float PeekDistance= 0.5f;
	public float PeekRotate= 10;
	private Vector2 PeekOffset;

	public GamePlayer PlayerScr;
	public Transform PlayerTra;
	public Vector3 PlayerHeadOffset;

	public Vector2 Follow2DOffsetV= new Vector2(2,4);
	public Vector2 Follow2DOffsetH= new Vector2(1,2);
	public float FollowVROffsetV= 2;
	public float FollowVROffsetH= -2;
	public float FollowSmooth= 5;

	public float ScaleTPV= 5;
	public float ScaleFPV= 1;
	public float FieldOfViewTPV= 45;
	public float FieldOfViewFPV= 65;
	public float FieldOfViewSmooth= 5;

	private string CameraType;
	private string CameraTypeOld;
	[Range(0,1)]public float FocusLerp= 0.5f;
	public float FocusFieldOfView= 5;

	public bool FPS;

	public void Start ()
	{
	}

	public void LateUpdate ()
	{
		float Delta = World.DeltaTimeUnscaled;

		// The pose and field of view from before this frame's changes; the blend near the end
		// lerps from these toward the new values, which gives the smoothing.
		Vector3 LastPos = transform.position;
		Vector3 LastEuler = transform.eulerAngles;
		Vector3 LastScale = transform.localScale;
		float LastFOV = m_Camera.fieldOfView;

		RaycastHit Hit = new RaycastHit();

		float FieldOfViewFPVNew = FieldOfViewFPV;
		Transform FocusTra = null;
		bool SnapPosition = false;

		// The Fire animation forces the third-person view even with FPS set. The INTERACT view
		// needs an interaction with a CameraView transform; otherwise the third-person view stays.
		CameraType = "GAMETPV";
		if (World.GameStatus == "GAME")
		{
			if (!FPS)
			{
				CameraType = "GAMETPV";
				if (World.PlayerScr.Interactable) FocusTra = World.PlayerScr.Interactable.transform;
			}
			if (FPS) CameraType = "GAMEFPV";
			if (World.PlayerScr.Anim == "Fire") CameraType = "GAMETPV";
		}
		if (World.GameStatus == "INTERACT")
		{
			if (World.Interact && World.Interact.CameraView) CameraType = "INTERACT";
		}

		if (CameraType == "GAMETPV")
		{
			World.WorldFar = true;

			m_Camera.fieldOfView = FieldOfViewTPV;

			Vector3 TargetPos = PlayerTra.position;

			if (FocusTra)
			{
				TargetPos.x = Mathf.Lerp(TargetPos.x,FocusTra.position.x,FocusLerp);
				TargetPos.z = Mathf.Lerp(TargetPos.z,FocusTra.position.z,FocusLerp);
				m_Camera.fieldOfView = FieldOfViewTPV - FocusFieldOfView;
			}

			if (World.PlayerScr.Anim == "Fire")
			{
				TargetPos = PlayerTra.position;
				m_Camera.fieldOfView = FieldOfViewTPV - FocusFieldOfView;
			}

			if (!World.VR)
			{
				// The offsets are forced positive, so the lerps below always keep the camera above
				// the target and behind it on negative z.
				Follow2DOffsetV.x = Mathf.Abs(Follow2DOffsetV.x); Follow2DOffsetV.y = Mathf.Abs(Follow2DOffsetV.y);
				Follow2DOffsetH.x = Mathf.Abs(Follow2DOffsetH.x); Follow2DOffsetH.y = Mathf.Abs(Follow2DOffsetH.y);
				transform.position = TargetPos + new Vector3(0,Follow2DOffsetV.x,-Follow2DOffsetH.y);

				float FollowStep = 1;

				// A ray is cast from the target at CollisionHeight toward -z. A wall closer than
				// CollisionWidth shrinks FollowStep to the hit distance over the width; a hit at
				// 0.5 with width 1 gives 0.5.
				if (Physics.Raycast(new Vector3(TargetPos.x,CollisionHeight,TargetPos.z),new Vector3(0,0,-1),out Hit,CollisionWidth,World.GetLayerMaskLevel()))
					FollowStep = Hit.distance / CollisionWidth;
				if (CollisionBothSides)
					if (Physics.Raycast(new Vector3(TargetPos.x,CollisionHeight,TargetPos.z),new Vector3(0,0,1),out Hit,CollisionWidth,World.GetLayerMaskLevel()))
						if (Hit.distance/CollisionWidth < FollowStep) FollowStep = Hit.distance/CollisionWidth;

				Vector3 FollowPos = transform.position;
				// FollowStep 1 uses the far offset H.y and the low height V.x, while step 0 pulls
				// in to H.x and raises to V.y. With the defaults, a step of 0.5 puts the camera
				// 1.5 behind and 3 above.
				FollowPos.z = TargetPos.z - Mathf.Lerp(Follow2DOffsetH.x,Follow2DOffsetH.y,FollowStep);
				FollowPos.y = TargetPos.y + Mathf.Lerp(Follow2DOffsetV.y,Follow2DOffsetV.x,FollowStep);
				transform.position = FollowPos;
			}
			if (World.VR) transform.position = TargetPos + new Vector3(0,FollowVROffsetV,FollowVROffsetH);

			transform.LookAt(TargetPos + PlayerHeadOffset);

			transform.localScale = Vector3.one * ScaleTPV;

			PeekOffset = Vector2.zero;
		}

		if (CameraType == "GAMEFPV")
		{
			World.WorldFar = false;

			transform.position = PlayerTra.position + PlayerHeadOffset;
			transform.eulerAngles = new Vector3(PlayerScr.Angle.x,PlayerScr.Angle.y,0);
			transform.localScale = Vector3.one * ScaleFPV;

			m_Camera.fieldOfView = FieldOfViewFPVNew;

			// The peek slides the camera along its right vector and up. A sphere cast twice the
			// near clip distance stops it short of level geometry, and the camera rolls PeekRotate
			// degrees per unit of x offset.
			if (PeekOffset.magnitude > 0)
			{
				Vector3 PeekPosition = transform.position;
				PeekPosition.x += transform.right.x * PeekOffset.x * PeekDistance;
				PeekPosition.z += transform.right.z * PeekOffset.x * PeekDistance;
				PeekPosition.y += PeekOffset.y * PeekDistance;
				if (Physics.SphereCast(transform.position,m_Camera.nearClipPlane * 2,PeekPosition - transform.position,out Hit,Vector3.Distance(PeekPosition,transform.position),World.GetLayerMaskLevel()))
					PeekPosition = transform.position + Hit.distance * (PeekPosition - transform.position).normalized;
				transform.position = PeekPosition;
				transform.Rotate(0,0,PeekOffset.x * -PeekRotate);
			}
		}

		if (CameraType == "INTERACT")
		{
			transform.position = World.Interact.CameraView.position;
			transform.eulerAngles = World.Interact.CameraView.eulerAngles;
			transform.localScale = World.Interact.CameraView.localScale;

			m_Camera.fieldOfView = FieldOfViewTPV;
		}

		// A change of view snaps instead of blending. A snapped flat frame scales the field of
		// view by 1.2 or 0.8, so the following frames' blends ease it back to the target.
		if (CameraTypeOld != CameraType) SnapPosition = true;
		if (!World.VR && !SnapPosition)
		{
			// The factor is FollowSmooth times the delta, clamped by Lerp. At 5 and 0.02 s the
			// camera covers 10% of the remaining gap each frame; a delta of 0.2 s or more jumps
			// straight to the target.
			transform.position = Vector3.Lerp(LastPos,transform.position,FollowSmooth * Delta);
			transform.eulerAngles = MLib.LerpAngle(LastEuler,transform.eulerAngles,FollowSmooth * Delta);
			transform.localScale = Vector3.Lerp(LastScale,transform.localScale,FollowSmooth * Delta);
			m_Camera.fieldOfView = Mathf.Lerp(LastFOV,m_Camera.fieldOfView,FieldOfViewSmooth * Delta);
		} else if (!World.VR)
		{
			if (CameraType == "GAMETPV") m_Camera.fieldOfView = m_Camera.fieldOfView * 1.2f;
			if (CameraType == "GAMEFPV") m_Camera.fieldOfView = m_Camera.fieldOfView * 0.8f;
			if (CameraType == "INTERACT") m_Camera.fieldOfView = m_Camera.fieldOfView * 1.2f;
		} else
		{
			// VR keeps only the yaw from the look rotation and drops pitch and roll.
			Vector3 Euler = transform.eulerAngles; Euler.x = 0; transform.eulerAngles = Euler;
			Euler = transform.eulerAngles; Euler.z = 0; transform.eulerAngles = Euler;
		}

		if (World.VR) { Vector3 VREuler = transform.eulerAngles; VREuler.x = 0; transform.eulerAngles = VREuler; m_Camera.ResetFieldOfView(); }

		if (!FPS) World.WorldColorAlphaSet();
		if (FPS) World.WorldColorAlphaSet(1);

		PeekOffset = Vector2.zero;
		CameraTypeOld = CameraType;

		// The roof hides only when the third-person player is indoors, and the interaction view
		// always shows it; the ceiling shows only in first person.
		bool IsOutside = !World.PlayerScr.InsideHouse;
		if (World.Roof)
		{
			if (!FPS) World.Roof.enabled = IsOutside;
			if (FPS) World.Roof.enabled = true;
			if (CameraType == "INTERACT") World.Roof.enabled = true;
		}
		if (World.SnowPfx)
		{
			if (IsOutside)
			{
				if (!World.SnowPfx.isPlaying) World.SnowPfx.Play(true);
				// The snow emitter jitters within a unit circle around the player on x and z and
				// keeps its own height.
				Vector2 FollowP = Random.insideUnitCircle;
				Vector3 SnowPos = World.SnowTra.position;
				SnowPos.x = World.PlayerTra.position.x + FollowP.x;
				SnowPos.z = World.PlayerTra.position.z + FollowP.y;
				World.SnowTra.position = SnowPos;
			} else if (World.SnowPfx.isPlaying)
			{ World.SnowPfx.Stop(true); World.SnowPfx.Clear(); }
		}
		if (!FPS || IsOutside) m_Camera.clearFlags = CameraClearFlags.Skybox; else m_Camera.clearFlags = CameraClearFlags.SolidColor;
		if (World.Ceiling) World.Ceiling.enabled= FPS;
	}

	/// <summary>
	/// Only the next first-person LateUpdate reads this value, and then it is reset.
	/// </summary>
	public void Peek (Vector2 Value)
	{
		PeekOffset = Value;
	}
}
