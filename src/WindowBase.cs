/*
 * Base for an animated UI window. Show and Close toggle the Animator's "shown" flag, move the
 * window to the front or back among its siblings and keep isShown current, which WindowManager
 * reads.
 */
using System;
using System.Collections;
using UnityEngine;
using Zenject;
using DG.Tweening;

public class WindowBase : MonoBehaviour
{
	public WindowManager managerInstance;
	
	Animator animator;

	private Action closeCallback;
	public bool isShown;

	IEnumerator waitAndDisable(float inSeconds)
	{
		yield return new WaitForSeconds(inSeconds);
		gameObject.SetActive(false);
	}

	public virtual void Close()
	{
		animator.SetBool("shown", false);
		// The object is deactivated 0.5 s later, which leaves time for the hide animation.
		StartCoroutine(waitAndDisable(0.5f));

		isShown = false;

		// Moving the window to the first sibling puts it behind every other window; the callback
		// runs after isShown is already false.
		transform.SetAsFirstSibling();
		if (closeCallback != null)
			closeCallback();
	}

	[PostInject]
	protected virtual void PostInject()
	{
		// Windows start hidden. The animator is cached here, so Show and Close need PostInject to
		// have run first.
		gameObject.SetActive(false);
		animator = GetComponent<Animator>();
	}

	public void SetCallback(Action inCallback)
	{
		closeCallback = inCallback;
	}

	public void SetManager(WindowManager inManager)
	{
		managerInstance = inManager;
	}

	public void Show()
	{
		// A window shown again within 0.5 s of its close must not be disabled by that close.
		StopAllCoroutines();
		animator.SetBool("shown", true);
		isShown = true;

		transform.SetAsLastSibling();
	}
}
