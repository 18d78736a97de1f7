using UniRx;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A bottom-bar button; each click of its Button is published on ClickSubject.
/// </summary>
[RequireComponent(typeof(Button))]
public class BottomButton : MonoBehaviour
{
	public Subject<Unit> ClickSubject = new Subject<Unit>();

	void Awake()
	{
		GetComponent<Button>().onClick.AddListener(() => ClickSubject.OnNext(Unit.Default));
	}
}
