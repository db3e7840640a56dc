using System;
using System.Windows.Input;

namespace MelsaRa.Shared.Lib.UI.Support;

/// <summary>
/// Shows the wait cursor over the whole application until disposed; the cursor in effect before
/// comes back, so nested uses work.
/// </summary>
public sealed class WaitCursor : IDisposable
{
    private readonly Cursor Previous;

    public WaitCursor()
    {
        Previous = Mouse.OverrideCursor;
        Mouse.OverrideCursor = Cursors.Wait;
    }

    public void Dispose()
    {
        Mouse.OverrideCursor = Previous;
    }
}
