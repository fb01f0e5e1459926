/*
 * A bulk edit window: button1 copies each non-blank text box in grid1 into its column in every
 * selected row, then saves only those columns for each row. Each box's Tag names the column it
 * writes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace DownImg
{
    /// <summary>
    /// batchXg.xaml 的交互逻辑
    /// </summary>
    public partial class batchXg : Window
    {
        /// <summary>
        /// The constructor replaces this with the caller's list, so edits change the caller's rows.
        /// </summary>
        List<DataRow> selectedDRL = new List<DataRow>();

        public batchXg(List<DataRow> _selectedDRL)
        {
            InitializeComponent();
            selectedDRL = _selectedDRL;
            this.Title = string.Format("批量修改（选中{0}行）", selectedDRL.Count);
        }

        //填写了的项写入所有选中行（列名在各输入框的Tag中），空白项不变
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            // Only TextBox children placed directly in grid1 are read.
            List<TextBox> filled = grid1.Children.OfType<TextBox>().Where(t => t.Text.Trim() != "").ToList();
            if (filled.Count < 1)
            {
                label1.Content = "没有填写任何内容";
                return;
            }
            // The same list of columns is saved for every row.
            string[] columns = filled.Select(t => t.Tag.ToString()).ToArray();
            int saved = 0;
            try
            {
                foreach (DataRow dr in selectedDRL)
                {
                    foreach (TextBox t in filled)
                    {
                        dr[t.Tag.ToString()] = t.Text.Trim();
                    }
                    // saved counts only the rows the database update reports as changed.
                    if (DBoprations.SavePartRowToDBprolist(dr, columns) > 0) saved++;
                }
            }
            catch (Exception ex)
            {
                // An exception stops the loop at that row; rows handled before it stay changed,
                // and the count shown next covers only those.
                MessageBox.Show(ex.Message);
            }
            MessageBox.Show(string.Format("已修改{0}行", saved));
            Close();
        }
    }
}
