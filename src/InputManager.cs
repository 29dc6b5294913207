/*
 * Update rebuilds every field from the Input class each frame, so a value holds only until the
 * next Update. The direction, Accept, Cancel and Fps flags are true only on the frame a key or
 * button goes down, while KeyX, KeyY, the axes and the Hold flags follow what is held. PadLX,
 * PadLY, PadDX and PadDY are both outputs and memory, because the pad direction flags compare them
 * with the new readings before they are overwritten.
 */
using UnityEngine;

/// <summary>
/// Reads the keyboard, pad and mouse once per frame into the fields the other scripts read. One
/// instance per scene, created before the scripts that read it.
/// </summary>
[System.Serializable]
public class InputManager : MonoBehaviour
{
	/// <summary>
	/// -1, 0 or 1: right (D or right arrow) minus left; holding a key from each side gives 0.
	/// </summary>
	public float KeyX;

	public float KeyY;

	public bool KeyU;

	public bool KeyD;

	public bool KeyL;

	public bool KeyR;

	public float PadLX;

	public float PadLY;

	public float PadRX;

	public float PadRY;

	public float PadDX;

	public float PadDY;

	public bool PadLU;

	public bool PadLD;

	public bool PadLL;

	public bool PadLR;

	public bool PadDU;

	public bool PadDD;

	public bool PadDL;

	public bool PadDR;

	public float MouseX;

	public float MouseY;

	public bool KeyAccept;

	public bool KeyCancel;

	public bool KeyFps;

	public bool KeyFpsHold;

	public bool PadAccept;

	public bool PadCancel;

	public bool PadFps;

	public bool PadFpsHold;

	public virtual void Update()
	{
		KeyX = Held(KeyCode.D, KeyCode.RightArrow) - Held(KeyCode.A, KeyCode.LeftArrow);
		KeyY = Held(KeyCode.W, KeyCode.UpArrow) - Held(KeyCode.S, KeyCode.DownArrow);
		KeyU = Input.GetKeyDown(KeyCode.W) || Input.GetKeyDown(KeyCode.UpArrow);
		KeyD = Input.GetKeyDown(KeyCode.S) || Input.GetKeyDown(KeyCode.DownArrow);
		KeyL = Input.GetKeyDown(KeyCode.A) || Input.GetKeyDown(KeyCode.LeftArrow);
		KeyR = Input.GetKeyDown(KeyCode.D) || Input.GetKeyDown(KeyCode.RightArrow);
		// A stick or d-pad direction counts as pressed on the frame it crosses 0.5, comparing with
		// last frame's value.
		float LX = Input.GetAxis("PadLX");
		float LY = Input.GetAxis("PadLY");
		float DX = Input.GetAxis("PadDX");
		float DY = Input.GetAxis("PadDY");
		// Negating both values turns a fall through -0.5 into a rise through 0.5, so PadLY going
		// from 0 to -0.7 sets PadLD.
		PadLU = Crossed(PadLY, LY);
		PadLD = Crossed(-PadLY, -LY);
		PadLL = Crossed(-PadLX, -LX);
		PadLR = Crossed(PadLX, LX);
		PadDU = Crossed(PadDY, DY);
		PadDD = Crossed(-PadDY, -DY);
		PadDL = Crossed(-PadDX, -DX);
		PadDR = Crossed(PadDX, DX);
		// These stores must follow all eight Crossed calls, or every flag would compare a value
		// with itself and stay false.
		PadLX = LX;
		PadLY = LY;
		PadDX = DX;
		PadDY = DY;
		PadRX = Input.GetAxis("PadRX");
		PadRY = Input.GetAxis("PadRY");
		MouseX = Input.GetAxis("Mouse X");
		MouseY = Input.GetAxis("Mouse Y");
		KeyAccept = Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.Space);
		KeyCancel = Input.GetKeyDown(KeyCode.Backspace);
		KeyFps = Input.GetKeyDown(KeyCode.F);
		// Also held while the right mouse button is down.
		KeyFpsHold = Input.GetKey(KeyCode.F) || Input.GetKey(KeyCode.Mouse1);
		PadAccept = Input.GetKeyDown(KeyCode.JoystickButton0);
		PadCancel = Input.GetKeyDown(KeyCode.JoystickButton1);
		PadFps = Input.GetKeyDown(KeyCode.JoystickButton3);
		PadFpsHold = Input.GetKey(KeyCode.JoystickButton3);
	}

	public virtual float Held(KeyCode Key, KeyCode KeyAlt)
	{
		if (Input.GetKey(Key) || Input.GetKey(KeyAlt))
		{
			return 1f;
		}
		return 0f;
	}

	/// <summary>
	/// Only a rising edge counts: a value already at 0.5 or above last frame gives false, so a held
	/// stick fires once. The first frame compares with the field default of 0.
	/// </summary>
	public virtual bool Crossed(float Old, float New)
	{
		return Old < 0.5f && New >= 0.5f;
	}
}
