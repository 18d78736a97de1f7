using UnityEngine;

/// <summary>
/// One character of the money counter. Needs a TextMesh on the same object.
/// </summary>
public class Counter : MonoBehaviour
{
	public void SetText(string text)
	{
		GetComponent<TextMesh>().text = text;
	}
}
