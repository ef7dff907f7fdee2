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
		if (Array.IndexOf(links, point) < 0)
		{
			Array.Resize(ref links, links.Length + 1);
			links[links.Length - 1] = point;
		}
	}

	public int GetObjectCount()
	{
		int num = 0;
		foreach (GameObject gameObject in objectLinks)
		{
			if (!(gameObject == null))
			{
				num++;
			}
		}
		return num;
	}

	public List<GameObject> GetObjects()
	{
		List<GameObject> list = new List<GameObject>();
		foreach (GameObject gameObject in objectLinks)
		{
			if (!(gameObject == null))
			{
				list.Add(gameObject);
			}
		}
		return list;
	}

	public GameObject GetObject()
	{
		foreach (GameObject gameObject in objectLinks)
		{
			if (gameObject != null)
			{
				return gameObject;
			}
		}
		return null;
	}

	public void RemoveLink(PathPoint point)
	{
		links = (from p in links
		where p != point
		select p).ToArray<PathPoint>();
	}

	public bool HaveLink(PathPoint point)
	{
		return Array.IndexOf(links, point) > -1;
	}

	public void CreateObjectLink(GameObject point)
	{
		if (Array.IndexOf(objectLinks, point) < 0)
		{
			Array.Resize(ref objectLinks, objectLinks.Length + 1);
			objectLinks[objectLinks.Length - 1] = point;
		}
	}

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

	public void RemoveObjectLink(GameObject point)
	{
		objectLinks = (from p in objectLinks
		where p != point
		select p).ToArray<GameObject>();
	}

	public void CreateObjectWeakLink(GameObject point)
	{
		if (Array.IndexOf(objectWeakLinks, point) < 0)
		{
			Array.Resize(ref objectWeakLinks, objectWeakLinks.Length + 1);
			objectWeakLinks[objectWeakLinks.Length - 1] = point;
		}
	}

	public void RemoveObjectWeakLink(GameObject point)
	{
		objectWeakLinks = (from p in objectWeakLinks
		where p != point
		select p).ToArray<GameObject>();
	}

	public bool HaveObjectWeakLink(GameObject point)
	{
		return Array.IndexOf(objectWeakLinks, point) > -1;
	}

	public bool HaveObjectLink(GameObject point)
	{
		return Array.IndexOf(objectLinks, point) > -1;
	}
}
