using System;
using System.Globalization;
using System.Windows.Data;

namespace DownImg
{
    /// <summary>
    /// Height of the task list (tasks.listView2) from the room MainWindow gives the tasks control
    /// (Row2): the toolbar above the list (32) is taken off.
    /// </summary>
    public class HeightConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Math.Max(0, System.Convert.ToDouble(value) - 32);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
