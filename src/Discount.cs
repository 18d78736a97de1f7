using System;

/// <summary>
/// Saved discount record (GlobalStat.serializablDisc); it carries no data.
/// </summary>
[Serializable]
public class Discount
{
}
