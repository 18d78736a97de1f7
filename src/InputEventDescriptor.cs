using UnityEngine;

/// <summary>
/// One pointer event handed to the InputManager's handlers.
/// </summary>
public class InputEventDescriptor
{
	public enum Type
	{
		InputStart,
		InputChanged,
		InputEnd
	}

	public Type type;
	public int FingerId;
	public Vector2 inputPosition;
}
