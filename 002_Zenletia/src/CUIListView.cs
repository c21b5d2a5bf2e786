using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A list of items made from a template: one copy of the template per item count, each filled by
/// OnUpdateItem(index, item). The template is a child of the list and stays hidden; its copies are
/// placed beside it, kept between refreshes and hidden when the count shrinks.
/// </summary>
public class CUIListView : MonoBehaviour
{
	// The scroll view that holds the items.
	public GameObject m_ItemList;
	public GameObject m_ItemTemplate;

	public Func<int> OnGetItemCount;
	public Action<int, GameObject> OnUpdateItem;

	private readonly List<GameObject> items = new List<GameObject>();

	public void Init()
	{
		m_ItemTemplate.SetActive(false);
		Refresh();
	}

	public void Refresh()
	{
		int count = OnGetItemCount();
		while (items.Count < count)
		{
			GameObject item = Instantiate(m_ItemTemplate);
			item.transform.SetParent(m_ItemTemplate.transform.parent, false);
			items.Add(item);
		}
		for (int i = 0; i < items.Count; i++)
		{
			items[i].SetActive(i < count);
			if (i < count)
				OnUpdateItem(i, items[i]);
		}
	}
}
