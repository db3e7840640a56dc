// Stand-in for the registration wizard's window helper: hands on to the shared library's CenteredWindow.
using System.Windows;

namespace MelsaRa.License.RegWizardLib.UIElements
{
    public static class CenteredWindow
    {
        public static void Set(Window window) => MelsaRa.Shared.Lib.UI.Support.CenteredWindow.Set(window);
    }
}
