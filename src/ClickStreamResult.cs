using System;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The clicks of one button.
/// </summary>
public class ClickStreamResult
{
    Button button;

    internal ClickStreamResult(Button button_)
    {
        button = button_;
    }

    /// <summary>
    /// Calls action on each click until the result is disposed.
    /// </summary>
    public IDisposable Listen(Action action)
    {
        UnityAction call = () => action();
        button.onClick.AddListener(call);
        return new DisposeAction(() => button.onClick.RemoveListener(call));
    }
}

public static class ButtonExtensions
{
    public static ClickStreamResult ClickStream(this Button button)
    {
        return new ClickStreamResult(button);
    }
}
