/*
 * Cycles through a set of objects, showing one at a time and moving to the next every fourth
 * FixedUpdate. All of them are hidden in Awake.
 */
using UnityEngine;

public class SwitchBackground : MonoBehaviour
{
	public GameObject[] objects;

	private int frameCount;

	private int index = -1;

	private void Awake()
	{
		if (objects != null)
		{
			foreach (GameObject gameObject in objects)
			{
				gameObject.SetActive(false);
			}
		}
	}

	private void FixedUpdate()
	{
		if (++frameCount >= 4)
		{
			frameCount = 0;
			if (objects != null && objects.Length > 0)
			{
				if (index >= 0)
				{
					objects[index].SetActive(false);
				}
				// Because the index starts at -1, the first step shows element 0; with three
				// objects the order is 0, 1, 2, 0.
				index = (index + 1) % objects.Length;
				objects[index].SetActive(true);
			}
		}
	}
}
