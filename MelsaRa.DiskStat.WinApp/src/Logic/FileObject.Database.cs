using MelsaRa.DiskStat.FileSystem;
using MelsaRa.DiskStat.FileSystem.Database;
using MelsaRa.DiskStat.LibEngine.Configuration;
using MelsaRa.DiskStat.WinApp.Dialogs;
using MelsaRa.DiskStat.WinApp.Properties;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using static MelsaRa.Shared.Lib.Base.Logging.Internals;

namespace MelsaRa.DiskStat.WinApp.Logic
{
    public partial class FileObject
    {
        #region Saved analyses

        /// <summary>
        /// Machine, path and time, for example "PC1 C Users 2024-05-06 07-08-09.oods".
        /// </summary>
        public string DefaultFileNameForAnalysis
        {
            get
            {
                var parts = new[] { AbstractRootVolume.MachineName }.Concat(FullPath.Split(new[] { ':', '\\' }, StringSplitOptions.RemoveEmptyEntries));
                return $"{string.Join(" ", parts)} {DateTime.Now:yyyy-MM-dd HH-mm-ss}.{FileSystem.Config.DatabaseFilenameExtension}";
            }
        }

        /// <summary>
        /// Writes the analysed volume or folder to the file while ProgressDialog shows the progress
        /// and offers to cancel; a finished or cancelled file is added to the analysis files, and
        /// the dialog then refreshes the loaded drives.
        /// </summary>
        public void SaveAnalysisDataToDatabase(string path)
        {
            var cancellation = new CancellationTokenSource();
            var dialog = new ProgressDialog(Resources.Database_DumpToFile_Title, cancellation);
            dialog.SetText(string.Format(Resources.Database_DumpToFile_Template, path));
            var progress = new Progress<ProgressDialog.ProgressState>(dialog.UpdateProgress);
            // Started once the dialog has set up its buttons, so that the end state comes after.
            dialog.Loaded += async (sender, e) =>
            {
                var state = new ProgressDialog.ProgressState { State = ProgressDialog.ProgressState.StateType.Failed };
                try
                {
                    bool completed = await Task.Run(() => WriteAnalysis(path, cancellation.Token, progress));
                    AppConfig.AddNewAnalysisPath(path);
                    state.State = completed ? ProgressDialog.ProgressState.StateType.Finished : ProgressDialog.ProgressState.StateType.Cancelled;
                }
                catch (Exception ex)
                {
                    Log?.Error("SaveAnalysisDataToDatabase " + path, ex);
                }

                dialog.UpdateProgress(state);
            };
            dialog.ShowDialog();
        }

        /// <summary>
        /// Called on the scan thread when a scan of this node ended: with automatic saving, every
        /// volume or folder on disk that a finished scan analysed is written to its own file in
        /// Config.DatabasePath.
        /// </summary>
        private void OnScanFinished(bool finished)
        {
            var settings = AppConfig.UserSettings;
            if (!finished || !settings.LoadedDrivesEnabled || !settings.LoadedDrivesAutomaticSaveEnabled)
            {
                return;
            }

            foreach (var fileObject in (IsGroup ? AllDrives.Where(p => p.IsWithin(this)) : new[] { this }).Where(p => p.IsOnDisk && p.IsFolderAnalyzed))
            {
                var path = Path.Combine(FileSystem.Config.DatabasePath, fileObject.DefaultFileNameForAnalysis);
                try
                {
                    fileObject.WriteAnalysis(path, CancellationToken.None, null);
                    OnUI(() => AppConfig.AddNewAnalysisPath(path));
                }
                catch (Exception ex)
                {
                    Log?.Error("Automatic save " + path, ex);
                }
            }
        }

        /// <summary>
        /// Replaces the file with the volume, the folders from the volume down to this one, and
        /// then everything the scan went through, parent folders before their items, in one
        /// transaction. False when cancelled; what was written until then is kept.
        /// </summary>
        private bool WriteAnalysis(string path, CancellationToken token, IProgress<ProgressDialog.ProgressState> progress)
        {
            var volume = AbstractRootVolume;
            // A loaded analysis keeps the time it was made.
            if (!volume.IsVirtual || volume.DateCreated == null)
            {
                volume.DateCreated = DateTime.Now;
            }

            if (File.Exists(path))
            {
                File.Delete(path);
            }

            long total = FileCount, written = 0;
            using var database = new FileDatabase(path);
            database.BeginTransaction();
            database.InsertVolume(volume);
            var chain = new List<AbstractObject>();
            for (var o = AbstractObject; o != null; o = o.Parent)
            {
                chain.Insert(0, o);
            }

            foreach (var folder in chain)
            {
                database.InsertFolder(folder);
            }

            var stack = new Stack<FileObject>();
            stack.Push(this);
            while (stack.Count > 0 && !token.IsCancellationRequested)
            {
                var folder = stack.Pop();
                foreach (var child in folder.ChildList)
                {
                    if (child.IsFile)
                    {
                        database.InsertFile((AbstractFile)child.AbstractObject, folder.AbstractObject);
                        if (++written % 1000 == 0)
                        {
                            progress?.Report(new ProgressDialog.ProgressState { MaxValue = total, CurrentValue = written });
                        }
                    }
                    else
                    {
                        database.InsertFolder(child.AbstractObject);
                        if (!child.IsSkippedReparsePoint)
                        {
                            stack.Push(child);
                        }
                    }
                }
            }

            database.Commit();
            return !token.IsCancellationRequested;
        }

        #endregion
    }
}
