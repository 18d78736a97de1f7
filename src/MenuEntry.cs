/*
 * Fills a menu entry's text fields by finding child TextMesh components by path on each call.
 */
using UnityEngine;

public class MenuEntry : MonoBehaviour
{
	public void SetIcon (Sprite icon)
	{

	}
    
	public void SetEntryName(string entryName)
	{
		TextMesh text = transform.Find("entryName").GetComponent<TextMesh > ();
		text.text = entryName;
	}

	public void SetEntryStatus(string entryStatus)
	{
		TextMesh text = transform.Find("entryStatus").GetComponent<TextMesh > ();
		text.text = entryStatus;
	}

	public void SetButtonPrice(string buttonPrice)
	{
		// The price label is the entryStatus child nested under button, not the entry's own
		// entryStatus.
		TextMesh text = transform.Find("button/entryStatus").GetComponent<TextMesh > ();
		text.text = buttonPrice;
	}
}
