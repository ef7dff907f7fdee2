/*
 * A node in a path graph that holds directed links to other points and two lists of attached game
 * objects, strong and weak. The create methods append only absent entries, so no array holds
 * duplicates; the remove methods rebuild the array without the entry. Queries over objectLinks
 * skip null entries, which also covers destroyed Unity objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PathPoint : MonoBehaviour
{
	public int sortingLayerId = 3;
	public bool isStatic = true;
	public PathPoint[] links = new PathPoint[0];
	public GameObject[] objectLinks = new GameObject[0];
	public GameObject[] objectWeakLinks = new GameObject[0];
	internal int searchWeight;
	public Transform cachedTransform;

	public void Awake()
	{
		cachedTransform = transform;
	}

	public void CreateLink(PathPoint point)
	{
		// Links are one-way: the other point's array is untouched, so a two-way link needs
		// CreateLink on both points.
		if (Array.IndexOf(links, point) < 0)
		{
			Array.Resize(ref links, links.Length + 1);
			links[links.Length - 1] = point;
		}
	}

	public int GetObjectCount()
	{
		int count = 0;
		foreach (GameObject linked in objectLinks)
		{
			if (linked != null)
			{
				count++;
			}
		}
		return count;
	}

	public List<GameObject> GetObjects()
	{
		List<GameObject> list = new List<GameObject>();
		foreach (GameObject linked in objectLinks)
		{
			if (linked != null)
			{
				list.Add(linked);
			}
		}
		return list;
	}

	public GameObject GetObject()
	{
		foreach (GameObject linked in objectLinks)
		{
			if (linked != null)
			{
				return linked;
			}
		}
		return null;
	}

	public void RemoveLink(PathPoint point)
	{
		// Builds a new array that drops every match and keeps the rest in order.
		links = (from p in links
		where p != point
		select p).ToArray();
	}

	public bool HaveLink(PathPoint point)
	{
		return Array.IndexOf(links, point) > -1;
	}

	public void CreateObjectLink(GameObject target)
	{
		if (Array.IndexOf(objectLinks, target) < 0)
		{
			Array.Resize(ref objectLinks, objectLinks.Length + 1);
			objectLinks[objectLinks.Length - 1] = target;
		}
	}

	/// <summary>
	/// Gives the same result as GetObject: the first non-null object link, or null.
	/// </summary>
	public GameObject GetFirstAttachedObject()
	{
		for (int i = 0; i < objectLinks.Length; i++)
		{
			if (objectLinks[i] != null)
			{
				return objectLinks[i];
			}
		}
		return null;
	}

	public void RemoveObjectLink(GameObject target)
	{
		objectLinks = (from p in objectLinks
		where p != target
		select p).ToArray();
	}

	public void CreateObjectWeakLink(GameObject target)
	{
		if (Array.IndexOf(objectWeakLinks, target) < 0)
		{
			Array.Resize(ref objectWeakLinks, objectWeakLinks.Length + 1);
			objectWeakLinks[objectWeakLinks.Length - 1] = target;
		}
	}

	public void RemoveObjectWeakLink(GameObject target)
	{
		objectWeakLinks = (from p in objectWeakLinks
		where p != target
		select p).ToArray();
	}

	public bool HaveObjectWeakLink(GameObject target)
	{
		return Array.IndexOf(objectWeakLinks, target) > -1;
	}

	public bool HaveObjectLink(GameObject target)
	{
		return Array.IndexOf(objectLinks, target) > -1;
	}
}
