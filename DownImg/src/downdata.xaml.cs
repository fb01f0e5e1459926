/*
 * Window that keeps the DataTable given to its constructor in the public cDTB field; the
 * parameterless constructor leaves it null.
 */
using System.Data;
using System.Windows;
using System.Windows.Controls;

namespace DownImg
{
    /// <summary>
    /// downdata.xaml 的交互逻辑
    /// </summary>
    public partial class Downdata : Window
    {
        public DataTable cDTB = null;
        public Downdata()
        {
            InitializeComponent();
        }
        public Downdata(DataTable _cDTB)
        {
            InitializeComponent();
            cDTB = _cDTB;
        }
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            if (cDTB == null) { }
            
        }
    }
}
