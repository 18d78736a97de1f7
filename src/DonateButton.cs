/*
 * Plain data for one donate entry: translation ids, an icon, and a callback that configures a
 * DonateCell.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class DonateButton
{
    public string Name;
    public string TitleTranslateId;
    public string SoloTextTranslateId;
    public Sprite SpriteIcon;
    public Action<DonateCell> InitializeCell;
    public String DescriptionTranslateId;
}
