using System;

namespace MelsaRa.DiskStat.LibUI;

/// <summary>
/// Raised by AutoCompleteBoxEx when its text changes; the handler sets ItemsSource and calls
/// PopulateComplete.
/// </summary>
public class PopulatingEventArgs : EventArgs
{
}
