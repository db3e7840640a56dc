/*
 * Offers a fixed set of file size thresholds in a combo box and reports the chosen size in bytes
 * through UpdateSettingsCallback. The combo items are built from FileSizes in the same order, so a
 * combo index maps straight back to a byte count. UpdatingSettings suppresses the callback while
 * the code itself fills or selects items.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;


namespace MelsaRa.DiskStat.WinApp.UI.Controls
{
    public partial class FileSizeControl
    {
        #region Properties
        public Action<long> UpdateSettingsCallback;

        /// <summary>
        /// True while the code changes the combo itself, so SelectionChanged does not echo that
        /// change back to the callback.
        /// </summary>
        private bool UpdatingSettings;

        private const long KByte = 1024;

        /// <summary>
        /// Values are in bytes: 0 is shown as a "not defined" text, and 1 * KByte * KByte is
        /// 1,048,576 bytes.
        /// </summary>
        private readonly List<long> FileSizes =
        [
            0,
            100 * KByte,
            500 * KByte,
            1 * KByte * KByte,
            10 * KByte * KByte,
            32 * KByte * KByte,
            64 * KByte * KByte,
            100 * KByte * KByte,
            200 * KByte * KByte,
            512 * KByte * KByte
        ];

        #endregion

        #region Init

        public FileSizeControl()
        {
            InitializeComponent();

            InitFileSizeCombos();
        }

        /// <summary>
        /// Only an exact byte match is selected; a value that is not in FileSizes leaves the
        /// previous selection unchanged.
        /// </summary>
        public void SetFileSize(long bytes)
        {
            UpdatingSettings = true;
            var index = 0;
            foreach (var fileSizeItem in FileSizes)
            {
                if (bytes == fileSizeItem)
                {
                    FileSizeCombo.SelectedIndex = index;
                    break;
                }
                index++;
            }
            UpdatingSettings = false;
        }

        private void InitFileSizeCombos()
        {
            UpdatingSettings = true;
            FileSizeCombo.Items.Clear();

            foreach (var fileSizeItem in FileSizes)
            {
                // The cast to ulong is sound because every entry is zero or positive.
                FileSizeCombo.Items.Add(fileSizeItem == 0 ? Properties.Resources.FileSizeControl_NotDefined : MelsaRa.Shared.Lib.UI.Converter.Converter.ConvertBytes((ulong)fileSizeItem, 2, true));
            }

            UpdatingSettings = false;
        }

        #endregion

        private void FileSizeCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!UpdatingSettings)
            {
                // Maps the combo index back to bytes. This relies on the items being added in the
                // same order as FileSizes.
                UpdateSettingsCallback?.Invoke(FileSizes[FileSizeCombo.SelectedIndex]);
            }
        }
    }
}
