/*
 * Tracks the scene's windows and a shared darkening image. Showing a window activates it and
 * raises it to the front. Sort then places the darken image just beneath the topmost shown window,
 * and CloseTopmost closes the shown window with the highest sibling index. A per-frame check fades
 * the darken image in while any window is shown and out when none is.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;
using DG.Tweening;
using Zenject;
using System;
using System.Linq;
using UniRx;

public class WindowManager : MonoBehaviour
{
	public static WindowManager instance;

	public List<WindowBase> windows;

	[Inject("Darken")]
	private Image _darkImg;
	private bool recentlyPoppedUp;

	int highestSiblingIndex;

	private ReactiveProperty<bool> showDark = new BoolReactiveProperty();

	[PostInject]
	public void PostInject()
	{
		// AnyWindowShowed reads this static reference, so it needs PostInject to have run.
		instance = this;
		_darkImg.gameObject.SetActive(true);
		_darkImg.enabled = false;

		// The property is checked every frame, but the subscribers below react only when its value
		// changes, so fades start only on transitions.
		Observable.EveryUpdate().Subscribe((l) =>
			{
				showDark.Value = AnyWindowShowed();
			});
		showDark.Subscribe(b =>
			{
				if (b)
				{
					_darkImg.enabled = true;
					// With SetSpeedBased the 3 is a rate per second, so fading from 0 to 0.5 takes
					// about 0.17 s.
					_darkImg.DOFade(0.5f, 3f).SetSpeedBased();
				}
				else
				{
					_darkImg.DOFade(0, 3f).SetSpeedBased().OnComplete(() => _darkImg.enabled = false);
				}
			});
	}

	public static bool AnyWindowShowed()
	{
		return instance.windows.Any(window => window.isShown);
	}

	public void ShowWindow<T>(System.Action onClose) where T : WindowBase
	{
		var window = GetWindow<T>();
		ShowWindow(window, onClose);
	}

	public void ShowWindow<T>(T window, Action onClose = null) where T : WindowBase
	{
		_darkImg.CrossFadeAlpha(0.5f, 0.5f, false);

		foreach (var w in windows)
		{
			// The window is matched by exact type, so it is the list's window of that type that is
			// shown.
			if (w.GetType() == window.GetType())
			{
				if (w.gameObject)
					w.gameObject.SetActive(true);
				w.Show();
				w.SetCallback(onClose);
				w.SetManager(this);
			
				// This blocks CloseTopmost for 0.5 s after a show.
				StartCoroutine(recentCooldown(0.5f));
				break;
			}
		}
		Sort();
	}

	private void Sort()
	{
		// The darken image is moved to the bottom first, then to one below the topmost shown
		// window. Example: if the top shown window is at index 4, darken moves to index 3 and the
		// windows above it shift down, leaving it directly beneath that window.
		_darkImg.transform.SetSiblingIndex(0);
		highestSiblingIndex = 0;
		int sIndex = 0;
		foreach (var w in windows)
		{
			if (w.isShown)
			{
				sIndex = w.transform.GetSiblingIndex();
				if (sIndex > highestSiblingIndex)
				{
					highestSiblingIndex = sIndex;
				}
			}
		}

		if (highestSiblingIndex > 0)
		{
			_darkImg.transform.SetSiblingIndex(highestSiblingIndex - 1);
		}
		else
		{
			// No window is shown, so darkness fades out and input is unlocked after the fade.
			_darkImg.CrossFadeAlpha(0f, 0.5f, false);
			StartCoroutine(unlockInput(0.5f));
		}
	}

	public T GetWindow<T>() where T : WindowBase
	{
		foreach (var w in windows)
		{
			var window = w as T;
			// This uses Unity's object truth test, so a failed cast or a destroyed window is
			// skipped.
			if (window)
			{
				return window;
			}
		}
		Debug.Log("Wrong window type!");

		return null;
	}

	private IEnumerator unlockInput(float inSeconds)
	{
		yield return new WaitForSeconds(inSeconds);
		// The check is repeated because a window may have been shown during the wait.
		if (highestSiblingIndex == 0)
			InputManager.disable = false;
	}

	private IEnumerator recentCooldown(float inSeconds)
	{
		recentlyPoppedUp = true;
		yield return new WaitForSeconds(inSeconds);
		recentlyPoppedUp = false;
	}

	public void CloseTopmost()
	{
		// Ignored during the cooldown that follows a show.
		if (recentlyPoppedUp)
			return;
		var highest = 0;
		var si = 0;
		WindowBase toClose = null;
		foreach (var window in windows.Where(window => window.isShown))
		{
			si = window.transform.GetSiblingIndex();
			if (si > highest)
			{
				highest = si;
				toClose = window;
			}
		}

		if (toClose)
		{
			toClose.Close();
			Sort();
		}
	}
}
