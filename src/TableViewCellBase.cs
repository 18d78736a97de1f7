/*
 * Base table cell that caches every Image beneath it, inactive ones included, so Disable can gray
 * them all out and block clicks in one call. Awake must run before Disable.
 */
using UniRx;
using System.Collections.Generic;
using System.Linq;
using Tacticsoft;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class TableViewCellBase : TableViewCell
{
    public Image Icon;

    [Inject]
    public OligarchParameters OligarchParameters;

    protected bool Clickable;

    public Subject<Unit> ClickSubject = new Subject<Unit>();

    private List<Image> _images = new List<Image>();

    public static Subject<TableViewCellBase> fillCell = new Subject<TableViewCellBase>();

    public virtual void Awake()
    {
        _images = GetComponentsInChildren<Image>(true).ToList();
    }

    public void Disable(bool b)
    {
        Clickable = !b;
        _images.ForEach(image =>
        {
            // Re-enabling sets each image back to its default material, not to any custom material
            // it had before.
            image.material = b ? OligarchParameters.UiGrayMaterial : image.defaultMaterial;
        });
    }
}
