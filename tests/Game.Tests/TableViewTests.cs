/*
 * Tests of NewTableView and AbstractLayout. Table builds a 400 × 200 scroll view whose
 * NewTableView is bound to the observable list data, with pooled rows that are 50 high and named
 * after their items. Shown reads the live rows top-down and checks that each one sits at −index ×
 * 50 and shows its item. The tests change data, drag the scroll view and step the engine, then
 * compare the rows shown and the block size, including partway through the insert and removal
 * animations.
 */
using System.Collections.Generic;
using System.Linq;
using Tacticsoft;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using ZergRush;
using Xunit;
using Range = UnityEngine.SocialPlatforms.Range;

namespace Game.Tests
{
    /// <summary>The table view in the engine stand-in: a 200-high NewTableView of 50-high rows named after their items.</summary>
    public class TableViewTests
    {
        readonly ObservableList<string> data = new ObservableList<string>();
        NewTableView table;
        ITableBlock block;

        ScrollRect Table(int items)
        {
            // Items go into data before Engine.Reset and the build, so the block starts with all
            // of them.
            for (int i = 0; i < items; i++) data.Add("d" + i);
            Engine.Reset();
            var view = new GameObject("table", typeof(RectTransform), typeof(ScrollRect), typeof(NewTableView));
            ((RectTransform)view.transform).sizeDelta = new Vector2(400, 200);
            var scroll = view.GetComponent<ScrollRect>();
            scroll.content = (RectTransform)new GameObject("container", typeof(RectTransform)).transform;
            table = view.GetComponent<NewTableView>();
            table.containerRect = scroll.content;
            var row = Engine.Prefab("row", typeof(RectTransform), typeof(NewTableTestCell));
            ((RectTransform)row.transform).sizeDelta = new Vector2(400, 50);
            // The pool name "row" is the one AddBlock uses to make cells, so the prefab must be
            // registered first.
            InstantiationPool.RegisterPrefab("row", row);
            block = table.AddBlock<string, NewTableTestCell>(data, "row", (cell, item) => cell.name = item);
            // One step lays out the first rows.
            Engine.Step();
            return scroll;
        }

        // The live cells top-down; each shows the item at its index, on its row.
        string Shown()
        {
            var cells = table.containerRect.GetComponentsInChildren<NewTableTestCell>().Where(c => !c.deleted)
                .OrderByDescending(c => c.rect.anchoredPosition.y).ToList();
            // Each cell's index must point at its own item and its row must sit at −index × 50.
            Assert.All(cells, c => Assert.Equal((data[c.index], -c.index * 50f), (c.name, c.rect.anchoredPosition.y)));
            return string.Join(" ", cells.Select(c => c.name));
        }

        static void Drag(ScrollRect scroll, float dy) => scroll.OnDrag(new PointerEventData { delta = new Vector2(0, dy) });

        [Fact]
        public void ScrolledTableKeepsItsRowsThroughInsertsAndRemovals()
        {
            var scroll = Table(20);
            // A 200-high view with 50-high rows shows four rows.
            Assert.Equal("d0 d1 d2 d3", Shown());
            // Scrolling 230 down puts the top edge inside row 4 (200–250), and the view reaches
            // into row 8 (400–450).
            Drag(scroll, 230);
            Engine.Step();
            Assert.Equal("d4 d5 d6 d7 d8", Shown());
            // After these three edits the list reads top d0 d2 d3 d4 d5 new d6 …; the removal at 2
            // takes out d1.
            data.Insert(6, "new");
            data.Insert(0, "top");
            data.RemoveAt(2);
            Engine.Run(0.5);
            Assert.Equal(280, table.containerRect.anchoredPosition.y);
            Assert.Equal("d5 new d6 d7 d8 d9", Shown());
            // Four rows back up at once: the rows above come back in order.
            Drag(scroll, -200);
            Engine.Step();
            // Dragging back by 200 brings the top row to index 1 (d0).
            Assert.Equal("d0 d2 d3 d4 d5 new", Shown());
            // Eight drags of 100 go past the end of the 21 items, so the view stops at the last
            // four rows, indices 17–20.
            for (int i = 0; i < 8; i++)
            {
                Drag(scroll, 100);
                Engine.Step();
            }
            Assert.Equal("d16 d17 d18 d19", Shown());
            // Pooling keeps the container between 4 and 12 children after all the scrolling.
            Assert.InRange(table.containerRect.childCount, 4, 12);
        }

        [Fact]
        public void InsertsAndRemovalsShiftIndicesAndSizeTheBlock()
        {
            Table(10);
            data.Insert(9, "below");
            data.Insert(2, "inside");
            // Right after the two inserts, the size is 550, one row more than the 500 of ten
            // items. The other row's 50 arrives over the next half second.
            Assert.Equal(550, block.GetSize());
            Engine.Run(0.5);
            Assert.Equal(600, block.GetSize());
            Assert.Equal("d0 d1 inside d2 d3", Shown());
            data.RemoveAt(1);
            Engine.Run(0.1);
            // The removal animates: after 0.1 s the size is between the two values, and by 0.3 s
            // it has settled at 550.
            Assert.InRange(block.GetSize(), 551, 599);
            Engine.Run(0.2);
            Assert.Equal(550, block.GetSize());
            Assert.Equal("d0 inside d2 d3", Shown());
            // An item that comes while every shown cell is leaving is shown once they have gone.
            while (data.Count > 0) data.RemoveAt(0);
            data.Add("next");
            Engine.Run(0.5);
            Assert.Equal("next", Shown());
            Assert.Equal(50, block.GetSize());
        }

        [Fact]
        public void AbstractLayoutStacksCellsAndMovesTheOthersOffTheExpandedOne()
        {
            Engine.Reset();
            var layout = new GameObject("layout", typeof(AbstractLayout)).GetComponent<AbstractLayout>();
            // Cells are keyed 3, 4 and 5. Each is 200 wide and 100 high.
            var cells = Enumerable.Range(3, 3).ToDictionary(i => i, i => new GameObject("cell", typeof(RectTransform), typeof(LayoutElement), typeof(TableViewCell)));
            foreach (var cell in cells.Values)
            {
                ((RectTransform)cell.transform).sizeDelta = new Vector2(200, 100);
                cell.GetComponent<LayoutElement>().preferredHeight = 100;
            }
            IEnumerable<Vector2> At() => cells.Values.Select(c => ((RectTransform)c.transform).anchoredPosition);

            layout.Repopulate(cells.ToDictionary(c => c.Key, c => c.Value.GetComponent<TableViewCell>()), new Range(3, 3), 5);
            // Cells centre at x = 100, half their width, and their centres step down 110 apart.
            Assert.Equal(new[] { new Vector2(100, -55), new Vector2(100, -165), new Vector2(100, -275) }, At());
            layout.ActivateCell(4);
            layout.Reposition();
            // Activating cell 4 moves cell 3 by −430 and cell 5 by +330, and leaves cell 4 where
            // it was.
            Assert.Equal(new[] { new Vector2(100, -55 - 430), new Vector2(100, -165), new Vector2(100, -275 + 330) }, At());
            layout.ActivateCell(4);
            layout.Reposition();
            // Activating the same cell again returns cell 3 to its first position.
            Assert.Equal(-55, At().First().y);
        }
    }
}
