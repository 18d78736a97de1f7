using UnityEngine;

/// <summary>
/// The stack of bills under the swiped one, drawn with the current bill's three sprites.
/// </summary>
public class MoneyPack : MonoBehaviour
{
	public SpriteRenderer front;
	public SpriteRenderer middle;
	public SpriteRenderer back;

	public void UpdateSprite(Sprite frontSprite, Sprite middleSprite, Sprite backSprite)
	{
		front.sprite = frontSprite;
		middle.sprite = middleSprite;
		back.sprite = backSprite;
	}
}
