/*
 * Tracks a maximum and a current value, turns them into a percentage on the dispatcher of a
 * ScanProgressControl, and sends that percentage to the control only when it changes. Init must be
 * called first. It binds the control, starts it and resets the values. Each SetMaxValue or
 * SetCurrentValue call then queues one recalculation.
 */
using MelsaRa.DiskStat.LibEngine.DataStructures;
using MelsaRa.DiskStat.WinApp.UI.Controls;
using MelsaRa.Shared.Lib.Base.Logging;
using System;
using System.Windows;
using static MelsaRa.Shared.Lib.Base.Logging.Internals;

namespace MelsaRa.DiskStat.WinApp.Logic
{
    internal class ProgressState
    {
        long                      ProgressMaxValue;
        long                      ProgressCurrentValue;
        double                    ProgressValueInPercent;
        /// <summary>
        /// Starts at -1 in Init, so the first computed percentage, even 0, differs from it and is
        /// shown.
        /// </summary>
        double                    LastProgressValueInPercent;
        ScanProgressControl       ScanProgressControl;

        /// <summary>
        /// False until a control has been bound.
        /// </summary>
        public bool IsCancelled => ScanProgressControl?.IsCancelled ?? false;
        public bool Invert { get; set; }
        public bool Logarithmic { get; set; }

        public void Init(ScanProgressControl scanProgressControl)
        {
            if (scanProgressControl == null)
                throw new ArgumentNullException(nameof(scanProgressControl));

            this.ScanProgressControl = scanProgressControl;
            LastProgressValueInPercent = -1;
            ProgressValueInPercent = 0;
            ProgressCurrentValue = 0;
            ScanProgressControl?.Start();

        }

        public void SetMaxValue(long maxValue)
        {
            ProgressMaxValue = maxValue;
            Update();
        }

        public void SetCurrentValue(long currentValue)
        {
            ProgressCurrentValue = currentValue;
            Update();
        }

        private void Update()
        {
            // BeginInvoke queues the work without waiting. The lambda reads the fields when it
            // runs, so quick successive sets may all compute from the latest values.
            ScanProgressControl?.Dispatcher.BeginInvoke((Action)(() =>
            {
                // A max of 0 with any positive current value is shown as complete, 100%.
                if (ProgressMaxValue == 0 && ProgressCurrentValue > 0)
                {
                    ProgressValueInPercent = 100;
                }
                else
                {
                    // In logarithmic mode a value of 1 gives Log 1 = 0, so the division yields
                    // infinity or NaN. For example, a max of 1000 and a value of 10 gives
                    // 100*ln10/ln1000 ≈ 33.3%. A current value of 0 counts as 1, so it gives 0%.
                    var maxValue = Logarithmic ? Math.Log(ProgressMaxValue) : (double)ProgressMaxValue;
                    var value = Logarithmic ? Math.Log(Math.Max(ProgressCurrentValue, 1)) : (double)ProgressCurrentValue;
                    if (Invert)
                    {
                        // Inverted progress counts down. A linear max of 1000 and a current value
                        // of 250 gives 100*(1000-250)/1000 = 75%.
                        ProgressValueInPercent = 100 * (maxValue - value) / maxValue;
                    }
                    else
                    {
                        ProgressValueInPercent = 100 * value / maxValue;
                    }
                }

                // Exact double comparison. Only a changed percentage reaches the control and the
                // debug log.
                if (ProgressValueInPercent != LastProgressValueInPercent)
                {
                    LastProgressValueInPercent = ProgressValueInPercent;
                    ScanProgressControl?.UpdateProgress(ProgressValueInPercent);
                    Log?.Debug($"ProgressValueInPercent={ProgressValueInPercent}%");
                }
            }));
        }
    }
}
