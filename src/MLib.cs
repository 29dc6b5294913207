using UnityEngine;

/// <summary>
/// Shared helpers: ground-plane conversions, yaw angles in degrees (0 along +z, 90 along +x), the
/// next corner of a navmesh path and the disc push-out that keeps the player out of walls.
/// </summary>
public static class MLib
{
	public static Vector2 Vector3To2(Vector3 v)
	{
		return new Vector2(v.x, v.z);
	}

	/// <summary>
	/// Only x and y are used; a z such as PointTossFire's angle is dropped.
	/// </summary>
	public static Vector3 Vector2To3(Vector2 v)
	{
		return new Vector3(v.x, 0f, v.y);
	}

	/// <summary>
	/// Vector2.Angle returns only 0..180, so a leftward direction is mirrored into 180..360.
	/// </summary>
	public static float DirectionToAngle(Vector2 dir)
	{
		float angle = Vector2.Angle(new Vector2(0f, 1f), dir);
		if (dir.x < 0f)
		{
			angle = 360f - angle;
		}
		return AngleWrap(angle);
	}

	public static float DirectionToAngle(Vector3 dir)
	{
		return DirectionToAngle(Vector3To2(dir));
	}

	public static Vector3 AngleToDirection(float yaw)
	{
		return new Vector3(Mathf.Sin(yaw * Mathf.PI / 180f), 0f, Mathf.Cos(yaw * Mathf.PI / 180f));
	}

	public static float AngleWrap(float angle)
	{
		angle = Mathf.Repeat(angle, 360f);
		if (angle >= 360f)
		{
			angle = 0f;
		}
		return angle;
	}

	public static Vector3 LerpAngle(Vector3 from, Vector3 to, float t)
	{
		return new Vector3(Mathf.LerpAngle(from.x, to.x, t), Mathf.LerpAngle(from.y, to.y, t), Mathf.LerpAngle(from.z, to.z, t));
	}

	/// <summary>
	/// Corner 0 is where the agent stands, so corner 1 is the next one; a path with no corners gives
	/// Vector3.zero.
	/// </summary>
	public static Vector3 NavPathNext(NavMeshPath path)
	{
		if (path == null || path.corners.Length == 0)
		{
			return Vector3.zero;
		}
		if (path.corners.Length > 1)
		{
			return path.corners[1];
		}
		return path.corners[0];
	}

	/// <summary>
	/// Casts quality rays evenly round the disc, each radius long; a hit at distance d moves the
	/// centre back along that ray by radius - d. This is repeated iterations times.
	/// </summary>
	public static Vector3 DiscCollide(Vector3 centre, float radius, int layerMask, int quality, int iterations)
	{
		RaycastHit hit;
		for (int i = 0; i < iterations; i++)
		{
			for (int q = 0; q < quality; q++)
			{
				Vector3 dir = AngleToDirection(360f * q / quality);
				if (Physics.Raycast(centre, dir, out hit, radius, layerMask))
				{
					centre -= dir * (radius - hit.distance);
				}
			}
		}
		return centre;
	}
}
