/*
 * Runs a virtualized vertical list on a ScrollRect, built from blocks that are each tied to an
 * observable collection. Update calls Rebuild every frame, which first sizes the content container
 * to all blocks plus the top and bottom offsets. It then walks the blocks in order, passing one
 * running offset, so each block places its rows just below the previous block and creates rows
 * only near the viewport. Cell pools are kept per prefab path and shared by every block that uses
 * that path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using ZergRush;
using Random = System.Random;

[RequireComponent(typeof(ScrollRect))]
public class NewTableView:MonoBehaviour
{
    public ScrollRect scrollRect;
    public RectTransform containerRect;
    private Cell<float> scrollPosition = new Cell<float>();
    private List<ITableBlock> blocks = new List<ITableBlock>();
    private Dictionary<string, object> pools = new Dictionary<string, object>();
    private bool needRebuild;
    private RectTransform scrollRectTransform;
    public float topOffset;
    public float bottomOffset;

    void Awake() {
        scrollRect = GetComponent<ScrollRect>();
        scrollRectTransform = GetComponent<RectTransform>();
    }

    void OnEnable() {
        scrollRect.onValueChanged.AddListener(ScrollChanged);
    }

    void OnDisable() {
        scrollRect.onValueChanged.RemoveListener(ScrollChanged);
    }

    void ScrollChanged(Vector2 position) {
        // ScrollRect's vertical normalized position is 1 at the top, so this stores 0 at the top
        // and 1 at the bottom; for example, y 0.25 gives 0.75.
        scrollPosition.value = 1-position.y;
        NeedRebuild();
    }


    public TableBlock<TData, TPrefab> AddBlock<TData, TPrefab>(IObservableCollection<TData> data, string prefabPath, Action<TPrefab, TData> fillMethod)
    where TPrefab : NewTableCell
    {
        InstantiationPool<TPrefab> pool;
        object poolObj;
        // A second block with the same prefab path reuses the stored pool, so recycled cells can
        // move between those blocks.
        if (pools.TryGetValue(prefabPath, out poolObj)) {
            pool = poolObj as InstantiationPool<TPrefab>;
        }
        else {
            pool = new InstantiationPool<TPrefab>();
            pools[prefabPath] = pool;

            // Runs for each cell the pool creates: it stops any DOTween tweens on that cell and
            // resets its position.
            pool.onCreated = (prefab) => {
                prefab.DOKill();
                prefab.rect.localPosition = Vector3.zero;
                prefab.rect.anchoredPosition = new Vector2(32452344f, 3245345f);
            };
        }
        // The block constructor creates and recycles one cell to measure the default row height,
        // so the pool must exist before this call.
        var block = new TableBlock<TData, TPrefab>(this, pool, prefabPath);
        block.Fill(data, fillMethod);
        blocks.Add(block);

        NeedRebuild();
        return block;
    }

    public void Clear() {
        // Iterates backwards because each Dispose calls RemoveBlock, which shrinks the list while
        // it is being walked.
        for (int i = blocks.Count - 1; i >= 0; i--) {
            blocks[i].Dispose();
        }
    }

    public void RemoveBlock(ITableBlock tableBlock) {
        blocks.Remove(tableBlock);
    }

    void Update()
    {
        Rebuild();
    }

    public void Rebuild() {
        needRebuild = false;
        // Sizes the content to all blocks plus the offsets; for example, blocks of 300 and 200
        // with offsets 10 and 20 give 530.
        var newSize = blocks.Sum(block => block.GetSize()) + topOffset + bottomOffset;
        var sizeDelta = containerRect.sizeDelta;
        sizeDelta.y = newSize;

        containerRect.sizeDelta = sizeDelta;

        var offset = topOffset;

        // The viewport height, which each block uses to decide which rows fall inside the visible
        // area.
        var height = scrollRectTransform.rect.size.y;

        int forgetOffset = 0;

        foreach (var block in blocks) {
            // Each block advances offset by the space it takes, and the negated container position
            // tells it how far the content is scrolled.
            block.TryShowCells(ref height, ref offset, -containerRect.anchoredPosition.y, ref forgetOffset);
        }
    }

    public void NeedRebuild() {
        needRebuild = true;
    }
}
