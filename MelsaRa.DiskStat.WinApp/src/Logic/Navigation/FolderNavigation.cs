/*
 * Keeps a back/forward history of visited folder and tab pairs. Add records a location; Navigate
 * moves the history index and hands the chosen entry to UpdatePathEventCallback. Back and Forward
 * set a one-shot flag so the next Add call is ignored and the revisited entry is not recorded
 * again. Both methods end by invoking UpdateNavigationButtonsCallback.
 */
using System.Collections.Generic;

namespace MelsaRa.DiskStat.WinApp.Logic.Navigation
{
    public class FolderNavigation
    {
        public enum NavigationType { Up, Back, Forward }
        public enum TabItemType { None, Volume, Files, FilteredFiles, MarkedFiles, LargestFiles, LargestFolders, FileTypes, FileCategories, UsedSpace, Duplicates, DiskStatistics, TreeMap }

        public class NavigationHistory
        {
            public FileObject FileObject { get; set; }
            public TabItemType TabItem { get; set; }
        }

        public System.Action<NavigationHistory> UpdatePathEventCallback { get; set; }
        public System.Action UpdateNavigationButtonsCallback { get; set; }
        public System.Func<string, bool> PathUpdatedCallback { get; set; }

        public FileObject CurrentFileObject { get; set; }
        public int FolderHistoryCount { get => this.Navigation.Count; }
        /// <summary>
        /// Points at the current entry; -1 means nothing has been recorded yet.
        /// </summary>
        public int FolderHistoryIndex = -1;

        /// <summary>
        /// Set only by Back and Forward and cleared by the first Add call that reaches the flag
        /// check.
        /// </summary>
        private bool DoNotAddNextFolder = false;

        private List<NavigationHistory> Navigation = new List<NavigationHistory>();

        public void Add(NavigationHistory navigationHistory)
        {
            try
            {
                if (navigationHistory == null || navigationHistory.FileObject == null)
                    return;

                if (DoNotAddNextFolder)
                {
                    DoNotAddNextFolder = false;
                    return;
                }

                // Recording after going back drops the forward entries, e.g. five entries at index
                // 2 removes indices 3 and 4.
                if (FolderHistoryIndex >= 0 && FolderHistoryIndex < Navigation.Count - 1)
                    Navigation.RemoveRange(FolderHistoryIndex + 1, Navigation.Count - FolderHistoryIndex - 1);

                // After truncation the last entry is the current one, so re-adding the same object
                // and tab changes nothing.
                if (Navigation.Count > 0 && navigationHistory.FileObject == Navigation[Navigation.Count - 1].FileObject &&
                    navigationHistory.TabItem == Navigation[Navigation.Count - 1].TabItem)
                    return;

                Navigation.Add(navigationHistory);
                FolderHistoryIndex = Navigation.Count - 1;
            }
            finally
            {
                // Runs on every exit path, including the early returns.
                UpdateNavigationButtonsCallback?.Invoke();
            }
        }

        public void Navigate(NavigationType navigationType)
        {
            switch (navigationType)
            {
                case NavigationType.Back:
                    if (FolderHistoryIndex > 0)
                    {
                        FolderHistoryIndex--;
                        DoNotAddNextFolder = true;
                        UpdatePathEventCallback?.Invoke(Navigation[FolderHistoryIndex]);
                    }
                    break;
                case NavigationType.Forward:
                    if (FolderHistoryIndex >= 0 && FolderHistoryIndex < Navigation.Count - 1)
                    {
                        FolderHistoryIndex++;
                        DoNotAddNextFolder = true;
                        UpdatePathEventCallback?.Invoke(Navigation[FolderHistoryIndex]);
                    }
                    break;
                case NavigationType.Up:
                    // Up is refused when the parent is the root, and it sets no skip flag, so the
                    // parent can be recorded as a new entry.
                    if (CurrentFileObject != null && CurrentFileObject.Parent != null && !CurrentFileObject.Parent.IsRoot)
                        UpdatePathEventCallback?.Invoke(new NavigationHistory() { FileObject = CurrentFileObject.Parent });
                    break;
            }

            UpdateNavigationButtonsCallback?.Invoke();
        }
    }
}
