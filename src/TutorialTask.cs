/*
 * One tutorial step: its TaskType, the text shown first, and the menu button, actions and cell
 * sprite name a Button step uses.
 */
using System;

public class TutorialTask
{
    public enum Type
    {
        Bill,
        Button,
        Text,
        MMM,
        End,
        CreateHand
    };

    public Type TaskType;
    public string Text;
    public BottomButton MenuButton;
    public Action MenuOpen;
    public Action BuyItem;

    public string ButtonSpriteName;

    /// <summary>
    /// For Bill tasks this is the money target, not a press count.
    /// </summary>
    public int PressCount = 1;
}
