/*
 * Every 0.3 s, checks GameController's multiplier and combo and flips the static hidden flag when
 * play intensifies or calms down.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenject;
using UniRx;

public class UIHidder : MonoBehaviour
{
    public List<UIElemHideInfo> elemsToHide;
    [NonSerialized]
    public static BoolReactiveProperty hidden = new BoolReactiveProperty();
    [Inject]
    GameController gc;
    /// <summary>
    /// Threshold for the first hide rule, which also needs a combo of at least 10.
    /// </summary>
    public int multiplier;
    Coroutine currentCoroutine;
    Coroutine moveCoroutine;

    float currVal;
    float animSecs = 0.5f;

    /// <summary>
    /// Stops any running watcher first, so only one watcher loop runs per instance.
    /// </summary>
    public void StartMultiplierWatcher()
    {
        if (currentCoroutine != null)
        {
            StopCoroutine(currentCoroutine);
        }
        currentCoroutine = StartCoroutine(WatchMultiplier());
    }

    IEnumerator WatchMultiplier()
    {
        while(true)
        {
            

            // With multiplier 5, a gc.multiplier of 6 and a combo of 12 hide. A gc.multiplier of
            // 20 hides whatever the combo. A drop to 1 or below shows again, and values in between
            // change nothing.
            if (gc.multiplier >= multiplier && gc.currentCombo >= 10 && !hidden.Value)
            {
        
                // The previous Move is stopped so that two moves never run at once.
                if (moveCoroutine != null)
                {
                    StopCoroutine(moveCoroutine);
                }
                moveCoroutine = StartCoroutine(Move(1));

                hidden.Value = true;
            }
            if (gc.multiplier >= 20 && !hidden.Value)
            {
                if (moveCoroutine != null)
                {
                    StopCoroutine(moveCoroutine);
                }
                moveCoroutine = StartCoroutine(Move(1));

                hidden.Value = true;
            }
            if (gc.multiplier <= 1 && hidden.Value) 
            {
                if (moveCoroutine != null)
                {
                    StopCoroutine(moveCoroutine);
                }
                moveCoroutine = StartCoroutine(Move(0));

                hidden.Value = false;
            }
            yield return new WaitForSeconds(0.3f);
        }
    }

    public void StartMenuWatcher()
    {
        if (currentCoroutine != null)
        {
            StopCoroutine(currentCoroutine);
        }
    }

    

    IEnumerator Move(float targetVal)
    {
        yield return null;
    }

    public void Hide()
    {
        StartCoroutine(Move(1));
    }

    public void Show()
    {
        StartCoroutine(Move(0));
    }
}
