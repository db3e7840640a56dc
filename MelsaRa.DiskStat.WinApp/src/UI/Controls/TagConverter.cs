/*
 * Converts a date-modified or size filter enum to its integer value and gives null for any other
 * input. Converting back ignores the incoming number and returns the Tag of the Control passed in,
 * or null when the value is not a Control.
 */
using MelsaRa.DiskStat.LibEngine.DataStructures;
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;

namespace MelsaRa.DiskStat.WinApp.UI.Controls
{
    public class TagConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is FilterDateModifiedEnum)
            {
                return (int)(value as FilterDateModifiedEnum?);
            }

            if (value is FilterSizeEnum)
            {
                return (int)(value as FilterSizeEnum?);
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value as Control)?.Tag;
        }
    }
}
