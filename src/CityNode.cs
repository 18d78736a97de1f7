using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The city backdrop: one object per city level (levels[0] is level 1), only the current one shown,
/// and a part that scrolls sideways at the current speed.
/// </summary>
public class CityNode : MonoBehaviour
{
	public List<GameObject> levels = new List<GameObject>();
	public Transform scrollingPart;

	private float speed;

	public void SetCityLevel(int level)
	{
		for (int i = 0; i < levels.Count; i++)
			levels[i].SetActive(i == level - 1);
	}

	public void SetCitySpeed(float speed)
	{
		this.speed = speed;
	}

	void Update()
	{
		Vector3 position = scrollingPart.localPosition;
		position.x -= speed * Time.deltaTime;
		scrollingPart.localPosition = position;
	}
}
