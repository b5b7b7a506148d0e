using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Pool of manage-panel list items. A build calls ReleaseOccupy, spawns (reusing items no longer
/// occupied), then ReleaseBackward hides every item the build did not take again. Items
/// destroyed by others are dropped.
/// </summary>
public class N5PoolManager : MonoBehaviour
{
	public static N5PoolManager Static = null;

	/// <summary>
	/// Templates; a new item is put under its template's parent (the list content).
	/// </summary>
	public N5UIListItemKnight pooledItemKnight;
	public N5UIListItemCannonball pooledItemCannonball;

	List<Component> listItem = new List<Component>();
	Dictionary<Component, Component> dicTemplate = new Dictionary<Component, Component>();

	void Awake()
	{
		Static = this;
	}

	void OnDestroy()
	{
		if (Static == this)
			Static = null;
	}

	public T Spawn<T>(T inTemplate) where T : Component
	{
		Purge();
		T result = null;
		foreach (Component item in listItem)
		{
			if (dicTemplate[item] == inTemplate && IsOccupied(item) == false)
			{
				result = (T)item;
				break;
			}
		}
		if (result == null)
		{
			result = Object.Instantiate<T>(inTemplate);
			result.gameObject.name = inTemplate.gameObject.name;
			result.transform.SetParent(inTemplate.transform.parent != null ? inTemplate.transform.parent : transform, false);
			listItem.Add(result);
			dicTemplate[result] = inTemplate;
		}
		result.gameObject.SetActive(true);
		SetOccupied(result, true);
		return result;
	}

	public void ReleaseOccupy()
	{
		Purge();
		foreach (Component item in listItem)
			SetOccupied(item, false);
	}

	public void ReleaseBackward()
	{
		Purge();
		foreach (Component item in listItem)
		{
			if (IsOccupied(item) == false)
				item.gameObject.SetActive(false);
		}
	}

	public void Release(Component inItem)
	{
		if (inItem == null)
			return;
		SetOccupied(inItem, false);
		inItem.gameObject.SetActive(false);
	}

	void Purge()
	{
		listItem.RemoveAll(item => item == null);
		List<Component> keys = new List<Component>(dicTemplate.Keys);
		foreach (Component key in keys)
		{
			if (key == null)
				dicTemplate.Remove(key);
		}
	}

	static bool IsOccupied(Component inItem)
	{
		ListItemUIData data = inItem.GetComponent<ListItemUIData>();
		return data != null ? data.occupied : inItem.gameObject.activeSelf;
	}

	static void SetOccupied(Component inItem, bool inOccupied)
	{
		ListItemUIData data = inItem.GetComponent<ListItemUIData>();
		if (data)
			data.occupied = inOccupied;
	}
}
