using System;

/// <summary>
/// One UI element that UIHidder hides; set in the inspector.
/// </summary>
[Serializable]
public class UIElemHideInfo
{
}
