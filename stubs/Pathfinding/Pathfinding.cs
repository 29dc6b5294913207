// Stand-in for the third-party A* path-finding package that GameSanta, GameKid, World, GameDoor and
// GameGasArea use: not that package, a small working replacement with only the members they call
// (shared/pathfinding.md). Paths are searched for real, on a 0.25-unit grid round the enabled cuts;
// a cell that a cut overlaps at all is blocked.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
	public delegate void OnPathDelegate(Path p);

	public class Path
	{
		/// <summary>The start first, then the turning points, then the end (or the reachable point nearest to it).</summary>
		public List<Vector3> vectorPath = new List<Vector3>();
	}

	/// <summary>While enabled, its footprint on the ground (position, lossyScale x and z, turned by its yaw) is a hole.</summary>
	public class NavmeshCut : MonoBehaviour { }

	static class GridSearch
	{
		const float Cell = 0.25f;
		const float Margin = 5;

		struct Hole { public float x, z, halfX, halfZ, cos, sin; }

		static List<Hole> Holes()
		{
			List<Hole> holes = new List<Hole>();
			foreach (Component component in EngineLoop.components)
			{
				if (!(component is NavmeshCut cut) || !cut || !cut.enabled || !cut.gameObject.activeInHierarchy) continue;
				Vector3 c = cut.transform.position, s = cut.transform.lossyScale;
				double yaw = cut.transform.eulerAngles.y * Math.PI / 180;
				holes.Add(new Hole { x = c.x, z = c.z, halfX = Math.Abs(s.x) / 2, halfZ = Math.Abs(s.z) / 2, cos = (float)Math.Cos(yaw), sin = (float)Math.Sin(yaw) });
			}
			return holes;
		}

		// A hole's half size along x and along z of the world.
		static float ExtentX(Hole h) => h.halfX * Math.Abs(h.cos) + h.halfZ * Math.Abs(h.sin);
		static float ExtentZ(Hole h) => h.halfX * Math.Abs(h.sin) + h.halfZ * Math.Abs(h.cos);

		/// <summary>Whether any hole overlaps the square of half size r round (x, z).</summary>
		static bool Blocked(List<Hole> holes, float x, float z, float r)
		{
			foreach (Hole h in holes)
			{
				float dx = x - h.x, dz = z - h.z, turned = r * (Math.Abs(h.cos) + Math.Abs(h.sin));
				if (Math.Abs(dx) <= r + ExtentX(h) && Math.Abs(dz) <= r + ExtentZ(h)
					&& Math.Abs(dx * h.cos - dz * h.sin) <= h.halfX + turned && Math.Abs(dx * h.sin + dz * h.cos) <= h.halfZ + turned) return true;
			}
			return false;
		}

		internal static List<Vector3> Find(Vector3 start, Vector3 end)
		{
			List<Hole> holes = Holes();
			float length = Vector2.Distance(new Vector2(start.x, start.z), new Vector2(end.x, end.z));
			// Squares round samples a step apart cover the whole line.
			bool clear = !Blocked(holes, end.x, end.z, Cell / 8);
			for (float d = 0; clear && d < length; d += Cell / 4)
				clear = !Blocked(holes, start.x + (end.x - start.x) * d / length, start.z + (end.z - start.z) * d / length, Cell / 8);
			if (clear) return new List<Vector3> { start, end };

			// The grid takes in start, end and every hole, so a way round any of them is found.
			float minX = Math.Min(start.x, end.x), minZ = Math.Min(start.z, end.z), maxX = Math.Max(start.x, end.x), maxZ = Math.Max(start.z, end.z);
			foreach (Hole hole in holes)
			{
				minX = Math.Min(minX, hole.x - ExtentX(hole));
				maxX = Math.Max(maxX, hole.x + ExtentX(hole));
				minZ = Math.Min(minZ, hole.z - ExtentZ(hole));
				maxZ = Math.Max(maxZ, hole.z + ExtentZ(hole));
			}
			minX -= Margin;
			minZ -= Margin;
			int w = (int)Math.Ceiling((maxX + Margin - minX) / Cell);
			int h = (int)Math.Ceiling((maxZ + Margin - minZ) / Cell);
			Func<int, Vector3> centre = i => new Vector3(minX + (i % w + 0.5f) * Cell, start.y, minZ + (i / w + 0.5f) * Cell);
			int from = (int)((start.x - minX) / Cell) + (int)((start.z - minZ) / Cell) * w;
			int goal = (int)((end.x - minX) / Cell) + (int)((end.z - minZ) / Cell) * w;

			float[] cost = new float[w * h];
			int[] came = new int[w * h];
			bool[] blocked = new bool[w * h], closed = new bool[w * h];
			for (int i = 0; i < w * h; i++)
			{
				cost[i] = float.PositiveInfinity;
				blocked[i] = i != from && Blocked(holes, centre(i).x, centre(i).z, Cell / 2);
			}
			Func<int, float> toEnd = i => Vector2.Distance(new Vector2(centre(i).x, centre(i).z), new Vector2(end.x, end.z));
			PriorityQueue<int, float> open = new PriorityQueue<int, float>();
			cost[from] = 0;
			came[from] = -1;
			open.Enqueue(from, toEnd(from));
			int nearest = from;
			while (open.Count > 0)
			{
				int i = open.Dequeue();
				if (closed[i]) continue;
				closed[i] = true;
				if (toEnd(i) < toEnd(nearest) || i == goal) nearest = i;
				if (i == goal) break;
				int x = i % w, z = i / w;
				for (int dx = -1; dx <= 1; dx++)
					for (int dz = -1; dz <= 1; dz++)
					{
						int nx = x + dx, nz = z + dz, n = nx + nz * w;
						if ((dx == 0 && dz == 0) || nx < 0 || nz < 0 || nx >= w || nz >= h || blocked[n] || closed[n]) continue;
						// No cutting a corner of a hole on a diagonal step.
						if (dx != 0 && dz != 0 && (blocked[nx + z * w] || blocked[x + nz * w])) continue;
						float g = cost[i] + (dx != 0 && dz != 0 ? 1.4142135f : 1) * Cell;
						if (g >= cost[n]) continue;
						cost[n] = g;
						came[n] = i;
						open.Enqueue(n, g + toEnd(n));
					}
			}

			bool reached = nearest == goal;
			List<int> cells = new List<int>();
			for (int i = reached ? goal : nearest; i != -1; i = came[i]) cells.Insert(0, i);
			List<Vector3> path = new List<Vector3> { start };
			for (int k = 1; k < cells.Count - 1; k++)
				if (cells[k] - cells[k - 1] != cells[k + 1] - cells[k]) path.Add(centre(cells[k]));
			path.Add(reached ? end : centre(cells[cells.Count - 1]));
			return path;
		}
	}
}

/// <summary>Asks for paths; each is handed to its callback on a later frame, never inside StartPath.</summary>
public class Seeker : MonoBehaviour, IFrameTimed
{
	readonly List<(int frame, Pathfinding.Path path, Pathfinding.OnPathDelegate callback)> pending = new List<(int, Pathfinding.Path, Pathfinding.OnPathDelegate)>();

	public Pathfinding.Path StartPath(Vector3 start, Vector3 end, Pathfinding.OnPathDelegate callback)
	{
		Pathfinding.Path p = new Pathfinding.Path { vectorPath = Pathfinding.GridSearch.Find(start, end) };
		pending.Add((EngineLoop.frameCount, p, callback));
		return p;
	}

	void IFrameTimed.Advance()
	{
		foreach (var request in pending.ToArray())
			if (request.frame < EngineLoop.frameCount)
			{
				pending.Remove(request);
				request.callback(request.path);
			}
	}
}
