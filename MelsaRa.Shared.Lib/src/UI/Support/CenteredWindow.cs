using System.Linq;
using System.Windows;

namespace MelsaRa.Shared.Lib.UI.Support;

public static class CenteredWindow
{
    /// <summary>
    /// Call before showing: the window opens centred on, and owned by, the active window of the
    /// application (else its main window); with no such window shown it opens centred on the
    /// screen.
    /// </summary>
    public static void Set(Window window)
    {
        Window owner = ActiveWindow(window);
        if (owner != null)
        {
            window.Owner = owner;
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }
        else
        {
            window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }
    }

    /// <summary>
    /// The active, else the main, visible window of the application other than exclude.
    /// </summary>
    internal static Window ActiveWindow(Window exclude = null)
    {
        Application app = Application.Current;
        Window window = app?.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive && w != exclude) ?? app?.MainWindow;
        return window != null && window != exclude && window.IsVisible ? window : null;
    }
}
