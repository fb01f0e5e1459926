/*
 * Keeps the tag list in a static DataTable that is read once from the tagstable SQLite table and
 * also feeds the add-task dropdown. The window binds its list to that table. Each change is made
 * in the database first and in the table only if that succeeds, so a failed statement leaves both
 * as they were.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.Windows;

namespace DownImg
{
    /// <summary>
    /// 标签（tagstable 表）的列表、添加和删除
    /// </summary>
    public partial class tagsTable : Window
    {
        //全部标签，列 kname；添加任务时的下拉选项
        public static DataTable tagsTables = readTags();

        public tagsTable()
        {
            InitializeComponent();
            listBox1.ItemsSource = tagsTables.DefaultView;
        }

        /// <summary>
        /// Runs when the class is first used. A failed query gives an empty table with a kname
        /// column, so binding and Select still work.
        /// </summary>
        private static DataTable readTags()
        {
            try
            {
                return SQLiteHelper.ExecuteDataSet(SQLiteHelper.CreateCommand("SELECT kname FROM tagstable ORDER BY number")).Tables[0];
            }
            catch
            {
                DataTable dt = new DataTable();
                dt.Columns.Add("kname", typeof(string));
                return dt;
            }
        }

        //添加
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            string kname = textBox1.Text.Trim();
            if (kname == "") return;
            // The duplicate check uses the table in memory, and quotes are doubled for DataTable
            // filter syntax. Example: "it's" gives kname='it''s'.
            if (tagsTables.Select("kname='" + kname.Replace("'", "''") + "'").Length > 0)
            {
                textBlock1.Text = "已有这个标签";
                return;
            }
            try
            {
                // The name is passed as a parameter, and the row is added to the table only after
                // the insert succeeds.
                SQLiteHelper.ExecuteNonQuery(SQLiteHelper.CreateCommand("INSERT INTO tagstable (kname) VALUES (@kname)", new SQLiteParameter("@kname", kname)));
                tagsTables.Rows.Add(kname);
                textBox1.Text = "";
                textBlock1.Text = "";
            }
            catch
            {
                textBlock1.Text = "添加失败";
            }
        }

        //删除选中的标签
        private void button2_Click(object sender, RoutedEventArgs e)
        {
            DataRowView drv = listBox1.SelectedItem as DataRowView;
            if (drv == null) return;
            try
            {
                // The database row is deleted first; the table row is removed only if the delete
                // did not throw.
                SQLiteHelper.ExecuteNonQuery(SQLiteHelper.CreateCommand("DELETE FROM tagstable WHERE kname=@kname", new SQLiteParameter("@kname", drv["kname"].ToString())));
                tagsTables.Rows.Remove(drv.Row);
                textBlock1.Text = "";
            }
            catch
            {
                textBlock1.Text = "删除失败";
            }
        }
    }
}
