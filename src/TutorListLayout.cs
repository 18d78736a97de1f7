/*
 * Lays out the visible cells of a Tacticsoft table view in one vertical column and can shift them
 * apart around an activated cell. Repopulate captures the visible range, the cells' layout
 * elements and their combined height, then Reposition places each cell below the previous one.
 * ActivateCell toggles per-cell offsets that Reposition adds to each position, so the change shows
 * on the next Reposition call. AbstractLayoutCell is a plain position-and-height record.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;
using System.Collections.Generic;
using Tacticsoft;

public class AbstractLayoutCell
{
    public Vector2 pos;
    public float height;

    public AbstractLayoutCell(Vector2 inPos, float inHeight)
    {
        pos = inPos;
        height = inHeight;
    }
}

public class AbstractLayout : MonoBehaviour
{
    public float preferredHeight = 100f;
    public float scrollOffset = 0f;
    public float spacing = 10f;
    private float topPadding;
    /// <summary>
    /// One extra y offset per visible element, kept parallel to elements by index.
    /// </summary>
    private List<float> expandedOffsets = new List<float>();
    private float combinedHeight = 0f;
    private List<LayoutElement> elements = new List<LayoutElement>();
    public bool cellExpanded = false;
    /// <summary>
    /// Visible index range; ActivateCell receives absolute cell indices and turns them into list
    /// positions by subtracting range.from.
    /// </summary>
    private Range range = new Range();

    public void Repopulate(Dictionary<int, TableViewCell> cells, Range cellRange, float inTopPadding)
    {
        topPadding = inTopPadding;
        range = cellRange;
        expandedOffsets.Clear();
        elements.Clear();
        combinedHeight = 0f;
        // Assumes the dictionary holds consecutive keys starting at cellRange.from, one per
        // visible cell; combinedHeight sums height plus spacing, so three cells 100 high with
        // spacing 10 give 330.
        for (int i = 0, index = cellRange.from; i < cells.Count; i++, index++)
        {
            expandedOffsets.Add(0f);
            elements.Add(cells[index].GetComponent<LayoutElement>());
            combinedHeight += cells[index].GetComponent<LayoutElement>().gameObject.GetComponent<RectTransform>().sizeDelta.y + spacing;
        }

        Reposition();
    }

    public void Reposition()
    {
        float offset = topPadding;
        int i = 0;
        foreach (LayoutElement element in elements)
        {
            RectTransform tr = element.gameObject.GetComponent<RectTransform>();
            // manipulate pivot so rectTransform.position works for
            // y-axis of element
            Vector2 additionPivotOffset = new Vector2(tr.sizeDelta.x * 0.5f,
                                                      -tr.sizeDelta.y * 0.5f);
            // Each cell sits below the previous one, plus its expanded offset; with topPadding 0,
            // width 200, heights 100 and spacing 10, the first two get anchoredPosition (100, -50)
            // and (100, -160).
            tr.anchoredPosition = new Vector2(0f, -offset + expandedOffsets[i])
                + additionPivotOffset;
            tr.localScale = new Vector2(1f, 1f);
            offset += tr.sizeDelta.y + spacing;
            ++i;
        }
    }

    public void ActivateCell(int index)
    {
        Debug.Log("Activated cell " + index);
        Debug.Log("visible element count " + elements.Count);
        Debug.Log("expandedOffsets element count " + expandedOffsets.Count);
        if (!cellExpanded)
        {
			// Expanding shifts each cell before the activated one by minus its preferredHeight
			// minus combinedHeight and each cell after it by plus combinedHeight, while the
			// activated cell keeps offset 0; Reposition must run for the change to show.
			for (int i = 0; i < index - range.from; i++)
			{
                RectTransform tr = elements[i].gameObject.GetComponent<RectTransform>();
                expandedOffsets[i] = -elements[i].preferredHeight - combinedHeight;
            }
            if(elements.Count >= index - range.from)
                for (int i = (index + 1) - range.from; i < elements.Count; i++)
                {
                    expandedOffsets[i] = combinedHeight;
                }
        }
        else
        {
            // A second call collapses the list: every offset returns to zero.
            for (int i = 0; i < elements.Count; i++)
            {
                expandedOffsets[i] = 0;
            }
        }
        cellExpanded = !cellExpanded;
    }
}
