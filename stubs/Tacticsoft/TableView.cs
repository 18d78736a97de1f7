// Stand-in for the Tacticsoft table view: a vertical list of Unity UI cells fed by a data source, with a pool
// of cells kept for reuse. Nothing is drawn here; ReloadData stacks every row's cell top-down under the
// ScrollRect's content and sizes the content to the rows.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Tacticsoft
{
    /// <summary>What a TableView asks its owner: how many rows, how high each is, and the cell of a row.</summary>
    public interface ITableViewDataSource
    {
        int GetNumberOfRowsForTableView(TableView tableView);

        float GetHeightForRowInTableView(TableView tableView, int row);

        TableViewCell GetCellForRowInTableView(TableView tableView, int row);
    }

    [RequireComponent(typeof(ScrollRect))]
    public class TableView : MonoBehaviour
    {
        [NonSerialized] readonly List<TableViewCell> shownCells = new List<TableViewCell>();
        [NonSerialized] readonly List<TableViewCell> reusableCells = new List<TableViewCell>();

        public ITableViewDataSource dataSource { get; set; }

        /// <summary>A pooled cell with this identifier (inactive until the table shows it again), or null.</summary>
        public TableViewCell GetReusableCell(string reuseIdentifier)
        {
            var cell = reusableCells.FirstOrDefault(c => c && c.reuseIdentifier == reuseIdentifier);
            if (cell != null)
                reusableCells.Remove(cell);
            return cell;
        }

        /// <summary>
        /// Puts the shown cells back in the pool, then asks the data source for every row again and lays the
        /// cells out from the top of the content down, each as wide as the content and as high as its row.
        /// </summary>
        public void ReloadData()
        {
            foreach (var cell in shownCells.Where(c => c))
            {
                cell.gameObject.SetActive(false);
                reusableCells.Add(cell);
            }
            shownCells.Clear();

            var content = GetComponent<ScrollRect>().content;
            var rows = dataSource.GetNumberOfRowsForTableView(this);
            var heights = Enumerable.Range(0, rows).Select(row => dataSource.GetHeightForRowInTableView(this, row)).ToList();
            var total = heights.Sum();
            content.sizeDelta = new Vector2(content.sizeDelta.x, total);

            var top = 0f;
            for (int row = 0; row < rows; row++)
            {
                var cell = dataSource.GetCellForRowInTableView(this, row);
                cell.transform.SetParent(content, false);
                cell.transform.SetAsLastSibling();
                if (cell.transform is RectTransform rect)
                {
                    rect.sizeDelta = new Vector2(content.sizeDelta.x, heights[row]);
                    rect.anchoredPosition = new Vector2(0, total / 2 - top - heights[row] / 2);
                }
                cell.gameObject.SetActive(true);
                shownCells.Add(cell);
                top += heights[row];
            }
        }
    }
}
