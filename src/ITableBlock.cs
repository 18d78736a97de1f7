using System;

/// <summary>
/// One block of rows in a NewTableView.
/// </summary>
public interface ITableBlock : IDisposable
{
    float GetSize();
    void TryShowCells(ref float containerLength, ref float offset, float startPosition, ref int forgetOffset);
}
