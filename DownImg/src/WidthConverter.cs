using System;
using System.Globalization;
using System.Windows.Data;

namespace DownImg
{
    /// <summary>
    /// Width of the task list (tasks.leftStackPanel) from the main window's width: the right-hand
    /// button panel (90) and the window frame are taken off.
    /// </summary>
    public class WidthConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Math.Max(0, System.Convert.ToDouble(value) - 110);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
