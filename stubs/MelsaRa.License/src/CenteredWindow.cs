// Stand-in for the registration wizard's window helper: centres a dialog over the window that opens it.
using System.Linq;
using System.Windows;

namespace MelsaRa.License.RegWizardLib.UIElements
{
    public static class CenteredWindow
    {
        public static void Set(Window window)
        {
            var app = Application.Current;
            var owner = app?.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive && w != window) ?? app?.MainWindow;
            if (owner != null && owner != window && owner.IsVisible)
            {
                window.Owner = owner;
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            else
            {
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
        }
    }
}
