/*
 * Moves, rotates and then squashes target in one DOTween sequence, with a relative x move inserted
 * across its full two seconds, yoyo-looped four times.
 */
using UnityEngine;
using DG.Tweening;

public class Sequences : MonoBehaviour 
{
	public Transform target;
 
 	void Start() 
	{
		var s = DOTween.Sequence();
     	s.Append(target.DOMoveY(2, 1));
     	s.Join(target.DORotate(new Vector3(0, 135, 0), 1));
     	s.Append(target.DOScaleY(0.2f, 1));
     	s.Insert(0, target.DOMoveX(4, s.Duration()).SetRelative());
     	s.SetLoops(4, LoopType.Yoyo);
	}
}
