/*
 * A found route: PathPoint nodes plus world positions to walk, with queries for length, blocking
 * objects and a sampled approach toward the first blocker. Index 0 is the starting point, and
 * every blocker check skips it.
 */
using System.Collections.Generic;
using UnityEngine;
using GartaLin.Services;
using static GartaLin.Extensions;

namespace GartaLin.Classes.Path
{
	public class Path
	{
		public PathPoint[] points = new PathPoint[0];
		public Vector3[] walkPoints = new Vector3[0];

		public Path()
		{

		}

		public float GetLength()
		{
			float result = 0;
			// Distances are measured in the XY plane; walk points (0,0), (3,4), (3,10) give 5 + 6
			// = 11.
			for(int i = 0; i < walkPoints.Length - 1; i++)
			{
				result += Vector2.Distance(walkPoints[i], walkPoints[i + 1]);
			}
			return result;
		}

		public void InitWalkpoints()
		{
			// Copies positions at call time, so it must run after points is assigned; later moves
			// of the points are not reflected.
			walkPoints = new Vector3[points.Length];
			for (int i = 0; i < points.Length; i++)
			{
				walkPoints[i] = points[i].transform.position;
			}
		}

		public PathPoint GetPoint(Vector3 position)
		{
			for (int i = 0; i < points.Length; i++)
			{
				if(Vector2.Distance(points[i].transform.position, position) < 0.001f)
				{
					return points[i];
				}
			}
			return null;
		}

		public bool HasBarrier(GameObject barrier)
		{
			for(int i = 1; i < points.Length; i++)
			{
				if(points[i].HaveObjectLink(barrier))
				{
					return true;
				}
			}
			return false;
		}

		public int GetBarriersCount()
		{
			int result = 0;

			// Counts points that carry objects, not the objects themselves.
			for(int i = 1; i < points.Length; i++)
			{
				if (points[i].GetObjectCount() > 0) result++;
			}
			return result;
		}

		public List<GameObject> GetAllBlockerObjects()
		{
			// With path checks switched off in DebugService, this returns null rather than an
			// empty list, and IsBlocked reports false.
			if (DebugService.ignorepath) return null;

			var result = new List<GameObject>();
			for (int i = 1; i < points.Length; i++)
			{
				if (points[i].GetObjectCount() > 0) { result.AddRange(points[i].GetObjects()); }
			}
			return result;
		}

		public GameObject GetBlockerObject()
		{
			if (DebugService.ignorepath) return null;

			for (int i = 1; i < points.Length; i++)
			{
				if (points[i].GetObjectCount() > 0) { return points[i].GetObject(); }
			}
			return null;
		}

		public bool IsBlocked()
		{
			return GetBlockerObject() != null;
		}

		public bool IsValid()
		{
			return points != null && points.Length > 0;
		}

		public Vector3[] GetPathToBlocker(float step)
		{
			if (walkPoints.Length < 1) return new Vector3[0];

			var result = new List<Vector3>();
			int walkPointIndex = 0;
			Vector3 current = walkPoints[walkPointIndex];
			// Steps along the walk points, recording each position, until it reaches the last
			// segment or a point after the start that has linked objects. step must be positive;
			// the walk moves to the next segment once the position is within step of the current
			// segment's end.
			while (walkPointIndex < walkPoints.Length - 1 && (walkPointIndex < 1 || points[walkPointIndex].GetObjectCount() == 0))
			{
				result.Add(current);
				current = Vector3.MoveTowards(current, walkPoints[walkPointIndex + 1], step);
				if(Vector2.Distance(current, walkPoints[walkPointIndex + 1]) < step)
				{
					walkPointIndex++;
				}
			}
			return result.ToArray();
		}
	}
}
