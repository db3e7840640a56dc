using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace MelsaRa.DiskStat.WinApp.Helpers
{
    using MelsaRa.Shared.Lib.UI.Converter;
    using System.Diagnostics;

    [ValueConversion(typeof(object), typeof(string))]
	public class BytesConverterWithZero : IValueConverter, IMultiValueConverter
    {
		// Produces identical results as the internal BytesConverter class, 
		// the difference being here that a missing value becomes an empty string ""
		//
		// Converting values of type object to string
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Single bindings go through the multi-value path so both give the same output.
            return Convert(new[] { value }, targetType, parameter, culture);
        }

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			Trace.TraceError("BytesConverterWithZero: does not support TwoWay or OneWayToSource bindings.");
			return null;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			Trace.TraceError("BytesConverterWithZero: does not support TwoWay or OneWayToSource bindings.");
			// UnsetValue makes the binding skip writing anything back to the source.
			return DependencyProperty.UnsetValue;
		}

		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			try
			{
				// An empty array throws on values[0] and ends up in the catch below.
				if (values == null || values[0] == null)
				{
					// we are only processing data that exists
					return "";
				}

				// Only the first value is used. Values that cannot become a long throw here and
				// are handled by the catch.
				return Converter.ConvertBytes(System.Convert.ToInt64(values[0]), 2, false);

			}
			catch (Exception ex)
			{
                Trace.TraceError("BytesConverterWithZero({0}): {1}", parameter, ex.Message);

                // we are unable to convert the value
                // but the binding engine expects valid data & will raise an exception
                return DependencyProperty.UnsetValue;
			}
		}
	}
}
