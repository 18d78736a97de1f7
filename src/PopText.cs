using System.Collections;
using UnityEngine;

/// <summary>
/// A short text that pops up, rises for a second and destroys itself. Needs a TextMesh on the same
/// object.
/// </summary>
public class PopText : MonoBehaviour
{
	public void Init(string text, float scale = 1)
	{
		GetComponent<TextMesh>().text = text;
		gameObject.transform.localScale = new Vector3(scale, scale, scale);
		StartCoroutine(ShowCoroutine());
	}

	/// <summary>
	/// Rises by a fixed step each frame for 1 s, then destroys itself.
	/// </summary>
	private IEnumerator ShowCoroutine()
	{
		float startTime = Time.time;
		float processTime = 1.0f;
		float deltaTime = 0.0f;
		float speed = 0.03f;

		while (deltaTime < processTime)
		{
			transform.Translate(Vector3.up * speed);
			yield return null;
			deltaTime = Time.time - startTime;
		}
		Destroy(gameObject);
	}
}
