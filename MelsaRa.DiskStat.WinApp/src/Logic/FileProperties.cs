using System.Collections.Generic;
using MelsaRa.DiskStat.WinApp.Helpers;

namespace MelsaRa.DiskStat.WinApp.Logic
{
    public static class FileProperties
    {
        /// <summary>
        /// Opens the shell's properties sheet for each path, one sheet per path.
        /// </summary>
        public static void Show(IEnumerable<string> paths)
        {
            foreach (string path in paths)
            {
                ShellExecuteEx.ShowFileProperties(path);
            }
        }
    }
}
