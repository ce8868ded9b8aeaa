using System;
using System.Windows.Input;

namespace GarvoVio.Helpers;

/// <summary>
/// Shows the wait cursor until disposed, then puts back the cursor it replaced.
/// </summary>
public sealed class WaitCursor : IDisposable
{
    private readonly Cursor? previous = Mouse.OverrideCursor;

    public WaitCursor()
    {
        Mouse.OverrideCursor = Cursors.Wait;
    }

    public void Dispose()
    {
        Mouse.OverrideCursor = previous;
    }
}
