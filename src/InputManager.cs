using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Turns the pointer (mouse button 0) into start / changed / end events for every handler in
/// inputEvent. Nothing is sent while disable is set.
/// </summary>
public class InputManager : MonoBehaviour
{
	public static InputManager instance;

	public static bool disable;

	public List<Action<InputEventDescriptor>> inputEvent = new List<Action<InputEventDescriptor>>();

	private Vector2 lastPosition;

	void Awake()
	{
		instance = this;
	}

	void Update()
	{
		if (disable)
			return;

		Vector2 position = Input.mousePosition;
		if (Input.GetMouseButtonDown(0))
		{
			lastPosition = position;
			Send(InputEventDescriptor.Type.InputStart, position);
		}
		else if (Input.GetMouseButton(0) && position != lastPosition)
		{
			lastPosition = position;
			Send(InputEventDescriptor.Type.InputChanged, position);
		}

		if (Input.GetMouseButtonUp(0))
			Send(InputEventDescriptor.Type.InputEnd, position);
	}

	private void Send(InputEventDescriptor.Type type, Vector2 position)
	{
		foreach (var handler in inputEvent.ToArray())
		{
			handler(new InputEventDescriptor
			{
				type = type,
				FingerId = 0,
				inputPosition = position
			});
		}
	}
}
