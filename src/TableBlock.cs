/*
 * Keeps the on-screen rows for one observable collection inside a NewTableView. Only rows near the
 * viewport exist as pooled cells, in visibleList, ordered by collection index. Every row without a
 * cell is counted at the default cell height, and this keeps GetSize and scrolling consistent.
 * Collection events keep the cell indices in step: an insert shifts indices up and may add a cell
 * that scales in, a remove shrinks the matching cell before recycling it, and a reset or replace
 * drops every cell. TryShowCells, called by Rebuild with a running offset, adds and recycles cells
 * around the viewport and stacks the remaining cells.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using ZergRush;

using Object = System.Object;

public class TableBlock<TData, TPrefab>:IDisposable, ITableBlock where TPrefab : NewTableCell
{
    private readonly NewTableView newTableView;
    private readonly InstantiationPool<TPrefab> pool;
    ConnectionCollector collector = new ConnectionCollector();

    /// <summary>
    /// The height of one unscaled cell, measured once in the constructor, and used as the size of
    /// every row that has no cell.
    /// </summary>
    private float defaultCellSize;

    private IObservableCollection<TData> _observableData;

    /// <summary>
    /// Cells in ascending index order, including cells marked deleted that are still shrinking
    /// before being recycled.
    /// </summary>
    List<TPrefab> visibleList = new List<TPrefab>(100);

    private GameObject _prefab;
    private string _prefabPath;
    private Action<TPrefab, TData> _fillMethod;

    public TableBlock(NewTableView newTableView, InstantiationPool<TPrefab> pool, string prefabPath) {
        this.newTableView = newTableView;
        this.pool = pool;
        _prefabPath = prefabPath;
        var prefab = CreatePrefab();
        defaultCellSize = prefab.rect.sizeDelta.y;
        prefab.Recycle();
    }

    private TPrefab CreatePrefab() {
        var prefab = pool.Create(_prefabPath, newTableView.containerRect);
        prefab.rect.SetParent(newTableView.containerRect);
        prefab.DOKill();
        prefab.transform.localScale = Vector3.one;
        prefab.rect.localPosition = Vector3.zero;
        prefab.rect.anchoredPosition = Vector2.one * 2334234f;
        // Pooled cells can come back with deleted still true from a remove animation, so the flag
        // is reset here.
        prefab.deleted = false;
        return prefab;
    }

    public void Fill(IObservableCollection<TData> observableData, Action<TPrefab,TData> fillMethod) {
        _fillMethod = fillMethod;
        _observableData = observableData;
        // Drops any cells from earlier data so the next TryShowCells rebuilds them from the new
        // collection.
        Clear();

        newTableView.NeedRebuild();

        
        // Shifts live indices at or after the insert point; for example, with live cells 5 to 9,
        // an insert at 7 turns 7, 8, 9 into 8, 9, 10.
        collector.add = observableData.ObserveAdd().Listen(ev => {
            foreach (var prefab in visibleList) {
                if (!prefab.deleted && prefab.index >= ev.Index) {
                    prefab.index++;
                }
            }

            if (visibleList.Any(prefab=>!prefab.deleted)) {
                var minIndex = visibleList.First(prefab=>!prefab.deleted);
                var maxIndex = visibleList.Last(prefab=>!prefab.deleted);

                // Adds a cell only when the new item is inside the visible range or next to it;
                // other inserts are counted through defaultCellSize in GetSize.
                if (ev.Index >= minIndex.index - 1 && ev.Index <= maxIndex.index + 1) {
                    var prefabView = CreatePrefab();
                    prefabView.index = ev.Index;
                    prefabView.deleted = false;
                    _fillMethod(prefabView, ev.Value);
                    prefabView.rect.anchoredPosition = Vector2.one * 234234f;
                    prefabView.transform.localScale = Vector3.zero;
                    prefabView.transform.DOScale(Vector3.one, 0.2f);

                    // Counts the cells whose index is not greater than the new index, so the
                    // insert keeps visibleList sorted.
                    var vi = 0;
                    foreach (var visiblePrefab in visibleList) {
                        if (visiblePrefab.index > ev.Index) break;
                        vi++;
                    }

                    visibleList.Insert(vi, prefabView);
                }


                // An insert above the visible cells raises the container by one row and moves
                // every cell down by one row, which cancels out, so the visible content does not
                // jump.
                if (ev.Index < minIndex.index - 1) {
                    newTableView.containerRect.anchoredPosition += (Vector2.up * defaultCellSize);
                    foreach (var prefab in visibleList) {
                        prefab.rect.anchoredPosition -= (Vector2.up * defaultCellSize);
                    }
                    newTableView.Rebuild();
                }

            }
        });
        collector.add=observableData.ObserveRemove().Listen(ev => {
            // The matching cell is marked deleted before the index loop below, so that loop skips
            // it; it stays in visibleList until its 0.2 second shrink ends.
            var foundPrefabView = visibleList.FirstOrDefault(p => !p.deleted&&p.index == ev.Index);
            if (foundPrefabView != null) {
                foundPrefabView.deleted = true;
                foundPrefabView.transform.DOScaleY(0, 0.2f).OnComplete(() => {
                    visibleList.Remove(foundPrefabView);
                    foundPrefabView.Recycle();
                });
            }

            foreach (var prefab in visibleList) {
                // The condition matches live indices at or after the removed one; for example,
                // after removing 6, live cells 5, 7, 8 become 5, 6, 7.
                if (prefab.index > ev.Index - 1&&!prefab.deleted) {
                    prefab.index--;
                }
            }
        });

        collector.add=observableData.ObserveReset().Listen((ev) => {
            Clear();
        });
        collector.add=observableData.ObserveReplace().Listen((ev) => {
            Clear();
        });
    }

    public float GetSize()
    {
        // Adds the real scaled heights of all cells to defaultCellSize times the number of items
        // with no live cell; for example, 10 items at 40 with three 40-high cells and one deleted
        // cell at half scale give 120 + 20 + 7 * 40 = 420.
        return visibleList.Sum(prefab=>prefab.GetSize()) + (_observableData.Count - visibleList.Count(prefab=>!prefab.deleted))*defaultCellSize;
    }

    /// <summary>
    /// startPosition plus offset is the top of this block measured from the viewport top, and it is
    /// negative when the top is above the viewport.
    /// </summary>
    public void TryShowCells(ref float containerLength, ref float offset, float startPosition, ref int forgetOffset) {
        
        //pre check
        if (startPosition + offset + GetSize() < 0) {
            offset += GetSize();
            Clear(false);
            return;
        }

        // The block starts below the viewport, so offset is not advanced and every later block
        // also starts below the viewport.
        if (startPosition + offset > containerLength) {
            Clear(false);
            return;
        }
        var viewablePrefabNumber = 0;

        var firstVisiblePrefabNumber = 0;

        if (visibleList.Count > 0) {
            var first = visibleList.FirstOrDefault(prefab=>!prefab.deleted);
            if (first != null) {
                firstVisiblePrefabNumber = first.index;
            }
        }
        // Skips whole rows above the viewport, but not past the first existing cell; for example,
        // a top at -130 with height 40 gives 3, and if the first cell is 5 the rows start at 3.
        if (startPosition + offset < -defaultCellSize) {
            var numberOfPrefabsBefore = -Mathf.CeilToInt((startPosition + offset) / defaultCellSize);
            viewablePrefabNumber = Mathf.Max(Mathf.Min(firstVisiblePrefabNumber, numberOfPrefabsBefore), 0);
        }
        offset += defaultCellSize * viewablePrefabNumber;
        var newOffset = offset;

        // Fills the gap from the first shown index up to the first existing cell, inserting at the
        // front in order; for example, start 3 and first cell 5 create cells 3 and 4.
        for (int i = viewablePrefabNumber; i < firstVisiblePrefabNumber; i++) {
            var prefabView = CreatePrefab();
            _fillMethod(prefabView, _observableData.ElementAt(i));
            prefabView.index = i;
            visibleList.Insert(i - viewablePrefabNumber, prefabView);
        }

        var removingPrefabs = new List<TPrefab>();
        // Counts the live cells, so the count becomes the next index to create. Cells more than
        // one row below the viewport, or wholly above it, are recycled, and each cell above adds
        // one default height to the layout start.
        foreach (var cell in visibleList) {
            if (!cell.deleted) {
                viewablePrefabNumber++;
            }

            if (startPosition + offset > containerLength + defaultCellSize) {
                cell.Recycle();
                removingPrefabs.Add(cell);
            }
            if (startPosition + offset + cell.GetSize() < 0) {
                cell.Recycle();
                removingPrefabs.Add(cell);
                newOffset += defaultCellSize;
            }

            offset += cell.GetSize();
        }

        foreach (var prefabView in removingPrefabs) {
            visibleList.Remove(prefabView);
        }


        if (startPosition+offset < containerLength) {
            
            // Adds enough default-height rows to cover the gap left at the bottom; for example, a
            // 90 gap with height 40 adds ceil(2.25) = 3 rows, capped by Count.
            int prefabNumbers = viewablePrefabNumber + Mathf.CeilToInt((containerLength - startPosition-offset )/ defaultCellSize);

            for (; viewablePrefabNumber < prefabNumbers && viewablePrefabNumber < _observableData.Count; viewablePrefabNumber++)
            {
                var prefabView = CreatePrefab();
                prefabView.index = viewablePrefabNumber;
                _fillMethod(prefabView,_observableData.ElementAt(viewablePrefabNumber));
                visibleList.Add(prefabView);
                prefabView.rect.localPosition = new Vector3(10000, 0, 0);
                offset += defaultCellSize;
            }
        }

        // Stacks the remaining cells downward using each cell's actual scaled height, so a growing
        // or shrinking cell pushes the cells below it, and then hands the bottom edge to the next
        // block.
        foreach (var prefab in visibleList) {
            prefab.rect.localPosition = Vector3.zero;
            prefab.rect.anchoredPosition = new Vector2(0, -newOffset);
            newOffset += prefab.GetSize();
        }
        offset =  newOffset;
    }


    public void Dispose() {
        // Disconnects first so collection events cannot create new cells after the clear below.
        collector.DisconnectAll();
        Clear();
        newTableView.RemoveBlock(this);
    }

    /// <summary>
    /// TryShowCells passes false because it runs during Rebuild, where another rebuild request
    /// would only set the flag again.
    /// </summary>
    public void Clear(bool needRebuildTable=true) {
        foreach (var prefab in visibleList) {
            prefab.Recycle();
        }

        visibleList.Clear();
        if (needRebuildTable) {
            newTableView.NeedRebuild();
        }
    }
}
