/*
 * Dialog that marks chosen prolist rows as deleted and then purges deleted rows in the background.
 * The click handler moves each row through pstatetype codes: a row already at -3 becomes -1, or -2
 * when the checkbox is ticked. Any row not yet at -1, -2 or -3 becomes -3. Rows that changed are
 * removed from tasks.ds. A background thread then runs deletedata, which removes -1 and -2 rows
 * from prolist, records their pimgurl in delminiimg, and deletes the local image folder of -2
 * rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Data;
using System.Data.SQLite;
using System.Threading;
using System.IO;

namespace DownImg
{
    /// <summary>
    /// deleteTask.xaml 的交互逻辑
    /// </summary>
    public partial class deleteTask : Window
    {
        /// <summary>
        /// Rows handed in by the caller. An entry removed from tasks.ds is replaced by null.
        /// </summary>
        List<DataRow> deletDRL = new List<DataRow>();
        /// <summary>
        /// Tracks checkBox1. When set, rows go to -2 instead of -1, so deletedata also removes
        /// their image folder.
        /// </summary>
        bool needDelImg = false;
        public deleteTask()
        {
            
            InitializeComponent();
        }
        public deleteTask(List<DataRow> _deletDRL)
        {
            
            InitializeComponent();
            deletDRL = _deletDRL;
            // Shows how many rows were selected.
            textBlock2.Text = string.Format("选中{0}行",deletDRL.Count);
        }
        private void checkBox1_Checked(object sender, RoutedEventArgs e)
        {
            needDelImg = true;
        }

        private void checkBox1_Unchecked(object sender, RoutedEventArgs e)
        {
            needDelImg = false;
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            // A null list closes the dialog with no changes. An empty list also just closes, and
            // no purge thread is started.
            if (deletDRL == null) { Close(); return; }
            if (deletDRL.Count > 0)
            {
                for (int i = 0; i < deletDRL.Count; i++)
                {
                    // First step: a row already at -3 moves to -1, or to -2 when needDelImg is
                    // set.
                    string strColup = "UPDATE prolist SET pstatetype='-1' WHERE pstatetype='-3' AND number = '" + deletDRL[i]["number"] + "' ";
                    if (needDelImg) strColup = "UPDATE prolist SET pstatetype='-2' WHERE pstatetype='-3' AND number = '" + deletDRL[i]["number"] + "' ";
                    int tl1 = SQLiteHelper.ExecuteNonQuery(strColup);

                    // Runs after the first step, so a row just moved to -1 or -2 is not caught
                    // again. For example, a row at 6 becomes -3 on the first delete and -1 on a
                    // second one.
                    string strColup1 = "UPDATE prolist SET pstatetype='-3' WHERE pstatetype NOT IN('-1','-2','-3')  AND number = '" + deletDRL[i]["number"] + "' ";
                    int tl2 = SQLiteHelper.ExecuteNonQuery(strColup1);

                    // Only a row whose state changed leaves tasks.ds. Errors from the removal are
                    // ignored.
                    if (tl1 > 0 || tl2 > 0)
                    {
                        try
                        {
                            tasks.ds.Tables[0].Rows.Remove(deletDRL[i]);
                            deletDRL[i] = null;
                        }
                        catch { }
                    }
                }


                // The purge runs off the UI thread so the dialog can close at once. As a
                // background thread, it does not keep the process alive at exit.
                Thread updatedata = new Thread(deletedata);
                updatedata.IsBackground = true;
                updatedata.Start();
            }
            Close();

        }

        public void deletedata()
        {

            // Takes every -1 or -2 row, for any user, not only the rows just marked.
            string str = "SELECT * FROM prolist WHERE  pstatetype='-1' OR pstatetype='-2'";
            SQLiteCommand mycmd = SQLiteHelper.CreateCommand(str);
            DataSet deleteds = SQLiteHelper.ExecuteDataSet(mycmd);
            if (deleteds.Tables[0].Rows.Count > 0)
            {
                foreach (DataRow mmDR in deleteds.Tables[0].Rows)
                {
                    try
                    {
                        // Each row is deleted by number, then its pimgurl is logged. A failure
                        // skips the remaining steps for that row only.
                        string strSQL = "DELETE FROM prolist WHERE  number='" + mmDR["number"].ToString() + "'";
                        SQLiteHelper.ExecuteNonQuery(SQLiteHelper.CreateCommand(strSQL));

                        string strSQL1 = "INSERT INTO delminiimg (iminiurl) values ('" + mmDR["pimgurl"].ToString().Replace("'", "''") + "')";
                        SQLiteHelper.ExecuteNonQuery(SQLiteHelper.CreateCommand(strSQL1));

                        if (mmDR["pstatetype"].ToString() == "-2")
                        {
                            deleteRowImgs(mmDR);
                        }
                    }
                    catch { }


                }
            }
            deleteds = null;

           
        }

        //删除本地图片文件夹
        public void deleteRowImgs(DataRow _dDR)
        {
            if (_dDR == null) return;

            // Nothing happens if the folder named by plocalimgpath no longer exists.
            string localimgurl = _dDR["plocalimgpath"].ToString();
            if (Directory.Exists(localimgurl))
            {
                DeleteFolder1(localimgurl);
            }
        }
        /// <summary>
        /// Deletes the contents of dir but not dir itself, clearing read-only flags first. It
        /// recurses into a subfolder only when GetFiles finds files directly in it.
        /// </summary>
        public static void DeleteFolder(string dir)
        {
            foreach (string d in Directory.GetFileSystemEntries(dir))
            {
                if (File.Exists(d))
                {
                    try
                    {
                        FileInfo fi = new FileInfo(d);
                        if (fi.Attributes.ToString().IndexOf("ReadOnly") != -1)
                            fi.Attributes = FileAttributes.Normal;
                        File.Delete(d);//直接删除其中的文件  
                    }
                    catch { }
                }
                else
                {
                    DirectoryInfo d1 = new DirectoryInfo(d);
                    if (d1.GetFiles().Length != 0)
                    {
                        DeleteFolder(d1.FullName);////递归删除子文件夹
                    }
                    try
                    {
                        Directory.Delete(d);
                    }
                    catch { }
                }
            }
        }


        /// <summary>
        /// Removes dir and everything under it, clearing read-only flags first. Every entry is also
        /// passed to Directory.Delete, which only succeeds for subfolders that were emptied. All
        /// errors are ignored.
        /// </summary>
        public static void DeleteFolder1(string dir)
        {
            foreach (string d in Directory.GetFileSystemEntries(dir))
            {
                if (File.Exists(d))
                {
                    try
                    {
                        FileInfo fi = new FileInfo(d);
                        if (fi.Attributes.ToString().IndexOf("ReadOnly") != -1)
                            fi.Attributes = FileAttributes.Normal;
                        File.Delete(d);//直接删除其中的文件  
                    }
                    catch { }
                }
                else
                {
                    try
                    {
                        DeleteFolder1(d);////递归删除子文件夹
                    }
                    catch { }
                }
                try
                {
                    Directory.Delete(d);
                }
                catch { }
            }
            // dir itself is removed last, after its entries are gone.
            try
            {
                Directory.Delete(dir);
            }
            catch { }
        }
        /// <summary>
        /// Closes without touching the database.
        /// </summary>
        private void button2_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
