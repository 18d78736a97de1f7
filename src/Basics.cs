/*
 * Moves two transforms back and forth forever, one through the DOMove shortcut and one through a
 * generic DOTween.To getter and setter tween.
 */
using UnityEngine;
using DG.Tweening;

public class Basics : MonoBehaviour 
{
 	public Transform cubeA, cubeB;
 
 	void Start() 
	{
 		DOTween.Init(false, true, LogBehaviour.ErrorsOnly);
 
     	cubeA.DOMove(new Vector3(-2,2,0), 1).SetRelative().SetLoops(-1, LoopType.Yoyo);
     	DOTween.To(() => cubeB.position, x => cubeB.position = x, new Vector3(-2,2,0), 1).SetRelative().SetLoops(-1, LoopType.Yoyo);
	}
}
