/*
 * Searches the graph of PathPoint children for routes between objects or positions. Awake caches
 * the points. Each search resets their weights, spreads weights outward from the start in
 * FillRecursive, then walks back from the destination along decreasing weights in BuildPath.
 * Searches share pathBuffer and the points' searchWeight fields, so one search must finish before
 * the next begins.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GartaLin.Classes.Path;
using static GartaLin.Extensions;
using UnityEngine;

[ExecuteInEditMode]
public class PathData : MonoBehaviour
{
	private PathPoint[] innerPoints;

	/// <summary>
	/// Reused by every search; SearchPathRaw copies it out with ToArray, while
	/// CheckPathValidAndUnblocked reads it in place.
	/// </summary>
	private List<PathPoint> pathBuffer = new List<PathPoint>(255);

	public void Awake()
	{
		innerPoints = this.transform.GetComponentsInChildren<PathPoint>();
	}

	public int GetPathCount()
	{
		// Counts all direct children, not only PathPoint components.
		return transform.childCount;
	}

	public void RemoveObjectLink(GameObject target)
	{
		foreach (var point in innerPoints)
		{
			if (point.HaveObjectLink(target))
			{
				point.RemoveObjectLink(target);
			}
		}
	}

	public PathPoint[] GetAnnouncedPoints(GameObject obj)
	{
		return innerPoints.Where(x => x.HaveObjectWeakLink(obj)).ToArray();
	}

	public Path SearchPathAdvanced(GameObject from, GameObject to, int entryIndex = 0)
	{
		PathPoint origPoint = GetBestPointFor(from);
		PathPoint destinationPoint = GetBestPointFor(to);
		var result = SearchPath(origPoint, destinationPoint);

		if (result.IsValid())
		{
			// The entry point adjustment needs at least two walk points, and it never rewrites
			// indexes 0 and 1.
			if (result.walkPoints.Length > 1)
			{
				// A negative entryIndex picks the entry point nearest the route's last walk point,
				// among those of 0–3 that exist on the target.
				if (entryIndex < 0)
				{
					int count = 0;
					for (int i = 0; i < 4; i++) if (to.HaveEntryPoint(i)) count++;
					if (count > 0)
					{
						entryIndex = 0;
						var dist = to.HaveEntryPoint(entryIndex) ? Vector2.Distance(to.GetEntryPoint(entryIndex), result.walkPoints[result.walkPoints.Length - 1]) : float.MaxValue;
						for (int i = 1; i < 4; i++)
						{
							if (to.HaveEntryPoint(i))
							{
								var current = Vector2.Distance(to.GetEntryPoint(i), result.walkPoints[result.walkPoints.Length - 1]);
								if (current < dist)
								{
									entryIndex = i;
									dist = current;
								}
							}
						}
					}
				}

				if (to.HaveEntryPoint(entryIndex))
				{
					// Walking back from the end, each walk point closer to the target's centre
					// than the chosen entry point is moved onto the entry point, and the first
					// farther one stops the walk. The last point is then set to the entry point in
					// every case.
					for (int i = result.walkPoints.Length - 1; i > 1; i--)
					{
						if (Vector2.Distance(result.walkPoints[i], to.transform.position) < Vector2.Distance(to.GetEntryPoint(entryIndex), to.transform.position))
						{
							result.walkPoints[i] = to.GetEntryPoint(entryIndex);
						}
						else
						{
							break;
						}
					}
					result.walkPoints[result.walkPoints.Length - 1] = to.GetEntryPoint(entryIndex);
				}
			}
		}

		return result;
	}

	public PathPoint GetPointAttached(GameObject go)
	{
		for (int i = 0; i < innerPoints.Length; i++)
		{
			if (innerPoints[i] != null && innerPoints[i].HaveObjectLink(go))
			{
				return innerPoints[i];
			}
		}
		return null;
	}

	public PathPoint GetBestPointFor(GameObject go)
	{
		// A point linked to the object is chosen over the nearest point, even if it is farther
		// away.
		for (int i = 0; i < innerPoints.Length; i++)
		{
			if (innerPoints[i].HaveObjectLink(go))
			{
				return innerPoints[i];
			}
		}

		return GetNearestPathPoint(go.transform.position);
	}

	public Path SearchPathGameObject(GameObject from, GameObject to)
	{
		PathPoint origPoint = GetBestPointFor(from);
		PathPoint destinationPoint = GetBestPointFor(to);

		return SearchPathRaw(origPoint, destinationPoint);
	}

	public bool CheckPathGameObject(GameObject from, GameObject to)
	{
		PathPoint origPoint = GetBestPointFor(from);
		PathPoint destinationPoint = GetBestPointFor(to);

		return CheckPathValidAndUnblocked(origPoint, destinationPoint);
	}

	public Path SearchPath(object from, object to)
	{
		// Each end may be a Vector3, resolved to the nearest point, or a PathPoint; anything else
		// becomes null.
		PathPoint origPoint = from is Vector3 ? GetNearestPathPoint((Vector3)from) : from as PathPoint;
		PathPoint destinationPoint = to is Vector3 ? GetNearestPathPoint((Vector3)to) : to as PathPoint;

		return SearchPathRaw(origPoint, destinationPoint);
	}

	private PathPoint GetNearestPathPoint(Vector3 position)
	{
		float dist = float.MaxValue;
		PathPoint result = null;


		// Uses 3D distance and returns null when there are no points.
		for (int i = 0; i < innerPoints.Length; i++)
		{
			if (Vector3.Distance(position, innerPoints[i].transform.position) < dist)
			{
				dist = Vector3.Distance(position, innerPoints[i].transform.position);
				result = innerPoints[i];
			}
		}
		return result;
	}

	public Path SearchPathRaw(PathPoint from, PathPoint to)
	{
		CleanupSearch();

		FillRecursive(from, 0);

		pathBuffer.Clear();

		// Builds the list destination first. After Reverse it runs from start to destination, and
		// RemoveAt drops the destination itself. An unreachable destination keeps weight -1, so
		// the list holds only that point and ends up empty, which IsValid reports as invalid. The
		// same happens when start and destination are the same point.
		BuildPath(from, to, pathBuffer);

		pathBuffer.Reverse();
		pathBuffer.RemoveAt(pathBuffer.Count - 1);

		var result = new Path() { points = pathBuffer.ToArray() };
		result.InitWalkpoints();
		return result;
	}

	public bool CheckPathValidAndUnblocked(PathPoint from, PathPoint to)
	{
		CleanupSearch();

		FillRecursive(from, 0);

		pathBuffer.Clear();

		BuildPath(from, to, pathBuffer);

		pathBuffer.Reverse();
		pathBuffer.RemoveAt(pathBuffer.Count - 1);

		return IsValidAndNonBlocked(pathBuffer);
	}

	private bool IsValidAndNonBlocked(List<PathPoint> pathList)
	{
		if (pathList == null || pathList.Count == 0)
		{
			return false;
		}

		// With path checks switched off, any non-empty route counts as open.
		if (GartaLin.Services.DebugService.ignorepath)
		{
			return true;
		}

		for (int i = 1 /*Exept first point */; i < pathList.Count; i++)
		{
			if (pathList[i].GetObjectCount() > 0)
			{
				return false;
			}
		}
		return true;
	}

	private void BuildPath(PathPoint from, PathPoint current, List<PathPoint> path)
	{
		path.Add(current);

		// Moves to the neighbour with the lowest weight below the current one; the start has
		// weight 0, so the walk stops there.
		int minWeight = current.searchWeight;
		PathPoint lightest = null;
		for (int i = 0; i < current.links.Length; i++)
		{
			if (current.links[i].searchWeight < minWeight)
			{
				minWeight = current.links[i].searchWeight;
				lightest = current.links[i];
			}
		}

		if (lightest != null)
		{
			BuildPath(from, lightest, path);
		}
	}

	private void FillRecursive(PathPoint point, int weight)
	{
		point.searchWeight = weight;

		for (int i = 0; i < point.links.Length; i++)
		{
			PathPoint next = point.links[i];
			// Each hop costs 1 plus the rounded distance, plus 10000 if the next point has object
			// links. A 2.4-unit hop from weight 5 into a linked point gives 5 + 1 + 10000 + 2 =
			// 10008.
			var nextWeight = weight + 1 + (next.objectLinks.Length > 0 ? 1 : 0) * 10000 + Mathf.RoundToInt(Vector3.Distance(next.cachedTransform.position, point.cachedTransform.position));
			// A point is visited again whenever a cheaper weight reaches it, so the final weights
			// are the lowest totals from the start.
			if (next.searchWeight == -1 || next.searchWeight > nextWeight)
			{
				FillRecursive(next, nextWeight);
			}
		}
	}

	private void CleanupSearch()
	{
		for (int i = 0; i < innerPoints.Length; i++)
		{
			// -1 marks a point FillRecursive has not reached yet.
			innerPoints[i].searchWeight = -1;
		}
	}
}
