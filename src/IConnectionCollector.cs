using System;

/// <summary>
/// Takes connections to be disposed together later.
/// </summary>
public interface IConnectionCollector
{
    IDisposable add { set; }
}
