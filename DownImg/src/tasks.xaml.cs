/*
 * Loads the logged-in user's task rows from the SQLite table prolist into listView2 and handles
 * the toolbar, context-menu and row actions on them. filldata starts showdata on a background
 * thread. showdata picks a query from a status code, reads it, and hands the DataSet to
 * showAllDataDO on the UI dispatcher. showAllDataDO stores the DataSet in the static ds, which
 * almost every handler reads, and TunJiHangShu keeps a checked/total label in step with it. Most
 * bulk handlers collect rows whose pchecked column is true and pass them to a modal dialog, or
 * open the Pop_tagmod popup at the button instead while isBulking is true. Single-row actions use
 * mySelectedElement, which the list's selection change keeps current.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Diagnostics;
using System.Threading;
using System.Text.RegularExpressions;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Windows.Threading;
using Newtonsoft.Json;

using System.IO;
using System.Linq;

namespace DownImg
{
    /// <summary>
    /// tasks.xaml 的交互逻辑
    /// </summary>
    public partial class tasks : UserControl
    {
        /// <summary>
        /// Static, so shared by every instance. This code only reads it: while it is true, each
        /// bulk button opens Pop_tagmod next to itself instead of running its action.
        /// </summary>
        public static bool isBulking = false;
        /// <summary>
        /// When true, showAllDataDO marks every freshly loaded row as checked and ticks
        /// AllCheckBox. fillCurrentdata sets it back to false before each reload, so it lasts for
        /// one load started elsewhere.
        /// </summary>
        public static bool isCheckedAll = false;
        /// <summary>
        /// Row limit for status code 0. Above zero, showdata keeps only pstatetype '0' rows and
        /// takes the first partData of them by number, descending. Zero means no limit, and state
        /// '10' rows are included too. fillCurrentdata resets it to 0.
        /// </summary>
        public static int partData = 0;
        private delegate void CheckedRow();
        /// <summary>
        /// Signature used to marshal the loaded DataSet from the loader thread to showAllDataDO
        /// through Dispatcher.BeginInvoke.
        /// </summary>
        private delegate void ShowAllData(DataSet _ds);
        public string defaultJJmodel = "系统预置";
        public DataRow cDRW = null;
        /// <summary>
        /// Row view currently selected in listView2, set by listView2_SelectionChanged. It is null
        /// when nothing is selected, and every single-row action returns early in that case.
        /// </summary>
        public DataRowView mySelectedElement = null;
        /// <summary>
        /// Static and replaced by each load that completes. It stays null until the first load
        /// reaches the UI thread, which is why handlers check it before use.
        /// </summary>
        public static DataSet ds = null;
        public string preSendRcd = "";
        /// <summary>
        /// Parameterless form: the list height follows the whole main window's ActualHeight through
        /// HeightConverter.
        /// </summary>
        public tasks()
        {
            InitializeComponent();
            // Binds leftStackPanel's width to the main window's ActualWidth through
            // WidthConverter, so the panel resizes whenever the window does.
            Binding bind = new Binding("ActualWidth");
            bind.Source = Application.Current.MainWindow;
            bind.Converter = new WidthConverter();
            leftStackPanel.SetBinding(StackPanel.WidthProperty, bind);

            Binding binx = new Binding("ActualHeight");
            binx.Source = Application.Current.MainWindow;
            binx.Converter = new HeightConverter();
            listView2.SetBinding(ListView.HeightProperty, binx);

            // Starts the first load with status code 0. It returns at once, and the list stays
            // empty until the dispatcher callback runs.
            filldata(0);
        }
        /// <summary>
        /// Same setup as the parameterless form, except that the list height follows the element
        /// named Row2 inside the given window rather than the whole window.
        /// </summary>
        public tasks(MainWindow mw)
        {
            InitializeComponent();
            Binding bind = new Binding("ActualWidth");
            bind.Source = Application.Current.MainWindow;
            bind.Converter = new WidthConverter();
            leftStackPanel.SetBinding(StackPanel.WidthProperty, bind);

            Binding binx = new Binding("ActualHeight");
            // FindName looks Row2 up in the passed window's name scope, and its ActualHeight
            // becomes the binding source.
            binx.Source = mw.FindName("Row2");
            binx.Converter = new HeightConverter();
            listView2.SetBinding(ListView.HeightProperty, binx);

            filldata(0);
        }
        private void Button_Click_5(object sender, RoutedEventArgs e)
        {
            MessageBox.Show(String.Format("W:{0},H:{1},TAH{2},TAH{3}", listView2.ActualWidth, listView2.ActualHeight, Application.Current.MainWindow.ActualHeight, Application.Current.MainWindow.Height));
        }
        public void filldata(int _op)
        {
            // Each call starts a new background thread, so the process can exit while a query is
            // running. Overlapping calls are not serialized: whichever load reaches the dispatcher
            // last decides the final contents of ds.
            Thread child = new Thread(new ParameterizedThreadStart(showdata));
            child.IsBackground = true;
            child.Start(_op);
        }
        /// <summary>
        /// Runs on the loader thread. It builds the query for the status code, reads it filtered by
        /// the logged-in user, and queues the result to the UI thread, retrying once on failure.
        /// </summary>
        public void showdata(object _op)
        {
            string strQ = "SELECT * FROM prolist  ORDER BY number DESC";
            // The code is unboxed with a cast, so filldata must pass an int. For example, 6 lists
            // states 6 and 7, 12 lists 12 and 13, 9 lists every state except -3, and -3 lists only
            // -3. Any code without a case, such as 5, falls to default and lists all of the user's
            // rows. Every query sorts by number, descending.
            switch ((int)_op)
            {
                case 0:
                    if (partData > 0)
                    {
                        // partData is concatenated as an integer. For example, partData = 50
                        // produces "Limit 50 Offset 0", which is the 50 highest-numbered state-0
                        // rows.
                        strQ = "SELECT  * FROM prolist WHERE  pstatetype='0' And pusername=@pusername   ORDER BY number DESC  Limit " + partData + " Offset 0";
                    }
                    else
                    {
                        strQ = "SELECT  * FROM prolist WHERE ( pstatetype='0' OR  pstatetype='10') And pusername=@pusername  ORDER BY number DESC";
                    }
                    break;
                case 1:
                    strQ = "SELECT * FROM prolist WHERE  pstatetype='1' And pusername=@pusername  ORDER BY number DESC";
                    break;
                case 2:
                    strQ = "SELECT * FROM prolist WHERE  pstatetype='2' And pusername=@pusername  ORDER BY number DESC";
                    break;
                case 6:
                    strQ = "SELECT * FROM prolist WHERE  ( pstatetype='6' OR  pstatetype='7')  And pusername=@pusername  ORDER BY number DESC";
                    break;
                case 12:
                    strQ = "SELECT * FROM prolist WHERE  ( pstatetype='12' OR  pstatetype='13')  And pusername=@pusername  ORDER BY number DESC";
                    break;
                case 3:
                    strQ = "SELECT * FROM prolist WHERE  pstatetype='3' And pusername=@pusername  ORDER BY number DESC";
                    break;
                case 9:
                    strQ = "SELECT * FROM prolist WHERE  pstatetype<>'-3' And pusername=@pusername  ORDER BY number DESC";
                    break;
                case -3:
                    strQ = "SELECT * FROM prolist WHERE  pstatetype='-3' And pusername=@pusername  ORDER BY number DESC";
                    break;
                default:
                    strQ = "SELECT * FROM prolist WHERE pusername=@pusername   ORDER BY number DESC";
                    break;
            }
            try
            {
                // ilinked stays false while the read is in progress and becomes true only after a
                // read succeeds and its result has been queued.
                SQLiteHelper.Conn = null;
                MainWindow.bkinfo.ilinked = false;
                // A null lgUserName is replaced with an empty string, so the query still runs and
                // matches only rows whose pusername is empty.
                DataSet _ds = SQLiteHelper.ExecuteDataSet(SQLiteHelper.CreateCommand(strQ, new SQLiteParameter("@pusername", MainWindow.lgUserName ?? "")));
                // BeginInvoke queues showAllDataDO without waiting. The list is then bound on the
                // UI thread, which owns listView2.
                this.Dispatcher.BeginInvoke(new ShowAllData(showAllDataDO), _ds);
                MainWindow.bkinfo.ilinked = true;
            }
            catch
            {
                // A failed read is retried once after a one-second pause. If the retry also fails,
                // ilinked stays false, no message is shown, and the list keeps whatever ds it
                // already had.
                SQLiteHelper.Conn = null;
                MainWindow.bkinfo.ilinked = false;
                Thread.Sleep(1000);
                try
                {
                    DataSet _ds = SQLiteHelper.ExecuteDataSet(SQLiteHelper.CreateCommand(strQ, new SQLiteParameter("@pusername", MainWindow.lgUserName ?? "")));
                    this.Dispatcher.BeginInvoke(new ShowAllData(showAllDataDO), _ds);
                    MainWindow.bkinfo.ilinked = true;
                }
                catch
                {
                    SQLiteHelper.Conn = null;
                    MainWindow.bkinfo.ilinked = false;
                }
            }
            // Holds the finished loader thread for four more seconds. The UI does not wait for
            // this, because the result was already queued.
            Thread.Sleep(4000);
        }
        /// <summary>
        /// Removes image files listed in the delminiimg table, but only when the 100imgs folder
        /// exists under the application directory. A file named startDownload.png is never deleted.
        /// A table row is deleted only after its file is deleted, so rows whose delete throws stay
        /// for a later pass. Rows whose file no longer exists are left untouched.
        /// </summary>
        private void deleteUnuseMiniImg()
        {
            string root = System.AppDomain.CurrentDomain.BaseDirectory + "100imgs" + "\\";
            if (Directory.Exists(root))
            {
                string strQ = "SELECT * FROM delminiimg ";
                DataSet _ds = SQLiteHelper.ExecuteDataSet(SQLiteHelper.CreateCommand(strQ));
                foreach (DataRow dr in _ds.Tables[0].Rows)
                {
                    if (File.Exists(dr["iminiurl"].ToString()) && System.IO.Path.GetFileName(dr["iminiurl"].ToString()) != "startDownload.png")
                    {
                        try
                        {
                            File.Delete(dr["iminiurl"].ToString());
                            string qq = "DELETE FROM delminiimg WHERE  number=@number";
                            SQLiteHelper.ExecuteNonQuery(SQLiteHelper.CreateCommand(qq, new SQLiteParameter("@number", dr["number"].ToString())));
                        }
                        catch { }
                    }
                }
                _ds = null;
            }
        }
        /// <summary>
        /// 初始化数据  
        /// </summary>
        /// <param name="_ds"></param>
        private void showAllDataDO(DataSet _ds)
        {
            if (isCheckedAll)
            {
                // Rows are checked before binding, so the list shows them ticked from the first
                // render. The lock only excludes other code that locks the same table object.
                lock (_ds.Tables[0])
                {
                    foreach (DataRow dr in _ds.Tables[0].Rows)
                    {
                        dr["pchecked"] = true;
                    }

                }
            }
            ds = _ds;
            // These handlers are attached to each newly loaded table, so row additions and
            // removals keep the counter label current. TableNewRow fires when NewRow creates a
            // row, before that row is added to the table.
            ds.Tables[0].RowDeleted += Tasks_RowDeleted;
            ds.Tables[0].TableNewRow += Tasks_TableNewRow;

            lock (ds.Tables[0])
            {
                // The list binds to the table's DefaultView, so removing rows from ds.Tables[0]
                // elsewhere also removes them from the list.
                listView2.DataContext = ds.Tables[0].DefaultView;
                if (isCheckedAll)
                {
                    AllCheckBox.IsChecked = true;
                }
            }
            // The count refresh is queued as a separate dispatcher item, so it runs after the
            // binding work above.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                TunJiHangShu();
            }));
        }

        private void Tasks_TableNewRow(object sender, DataTableNewRowEventArgs e)
        {
            TunJiHangShu();
        }

        private void Tasks_RowDeleted(object sender, DataRowChangeEventArgs e)
        {
            TunJiHangShu();
        }

        private void checkedDataRow()
        {
            // Matches the CheckedRow delegate's shape, and only ticks AllCheckBox when
            // isCheckedAll is set.
            if (isCheckedAll)
            {
                AllCheckBox.IsChecked = true;
            }
        }
        public void msg(string _str)
        {
            MessageBox.Show(_str);
        }


        private void OpenOrigLink(object sender, RoutedEventArgs e)
        {
        }

        private void listView2_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The cast gives null when the selection is cleared. That null is the state the
            // single-row handlers guard against.
            mySelectedElement = (DataRowView)listView2.SelectedItem;
            GC.Collect();
        }

        /// <summary>
        /// 重新采集数据
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DownButton_Click(object sender, RoutedEventArgs e)
        {
            // Collects the selected row's product again. The old data is first saved as a copy in
            // state -3, then the live row is reset and passed to the collector thread.
            if (mySelectedElement == null)
                return;
            // checkLinktype returns null for a link it does not accept. Otherwise, as used in this
            // file, [0] is the link type, [1] the product id and [2] the link.
            string[] criptedStr = StartNewTask.checkLinktype(mySelectedElement["poriglink"].ToString().Trim());
            if (criptedStr == null)
            {
                return;
            }
            // Recomputes the row's pZUPC value by encrypting the product id with the key
            // lgUserName plus the link type. The action continues only if both pZUPC and ppid
            // equal the stored values. A row saved under another user name, or whose link was
            // changed without re-encrypting, is therefore skipped without any message.
            string nZPUC = XXTEA2.Encrypt(criptedStr[1], MainWindow.lgUserName + criptedStr[0]);
            if (mySelectedElement["pZUPC"].ToString() != nZPUC || mySelectedElement["ppid"].ToString() != criptedStr[1])  //检测重新采集数据
            {
                return;
            }
            SomeAuthorize.ReadlongTokenFromNet();
            if (MessageBox.Show("重新采集数据会覆盖现有数据！！\r\n现有数据将移至回收站。", "重新采集数据？", MessageBoxButton.YesNo, MessageBoxImage.Asterisk) == MessageBoxResult.Yes)
            {
                // Clears MainWindow's cached data for the current item, so other views stop
                // showing the row that is about to be overwritten.
                MainWindow.CchooseImg = null;
                MainWindow.Cpinfo = null;
                MainWindow.CpinfoX = null;
                MainWindow.CattachSku = null;
                // NewRow gives a detached row with the same columns, and it also raises
                // TableNewRow, which refreshes the counter. The copy takes every value of the
                // selected row and is then marked -3, the state that the delete button gives a row
                // and that status code -3 lists.
                DataRow preDr = ds.Tables[0].NewRow();
                preDr.ItemArray = mySelectedElement.Row.ItemArray;
                preDr["pstatetype"] = "-3";
                //添加记录
                string qq = "INSERT INTO prolist (poriglink,pjisangongshi,padddate,pstatetype,ppid) values (@poriglink,@pjisangongshi,@padddate,@pstatetype,@ppid)";
                // Only five columns go into the INSERT. The appended last_insert_rowid() query
                // returns the new row id, which becomes the copy's number before
                // saveRowToDBprolist receives the whole row. The copy is never added to
                // ds.Tables[0], so the list does not show it.
                string tid = SQLiteHelper.InsertAndReturnID(qq + ";select last_insert_rowid();", new SQLiteParameter("@poriglink", preDr["poriglink"].ToString()), new SQLiteParameter("@pjisangongshi", preDr["pjisangongshi"].ToString()), new SQLiteParameter("@padddate", preDr["padddate"].ToString()), new SQLiteParameter("@pstatetype", preDr["pstatetype"].ToString()), new SQLiteParameter("@ppid", preDr["ppid"].ToString()));
                preDr["number"] = tid;
                DBoprations.saveRowToDBprolist(preDr);
                //添加记录 结束
                MainWindow.downAllImg = true;
                MainWindow.markcolortext = false;
                reLoadData.keepOldTDT = true;
                // The live bound row is reset to state 0 and handed to the collector thread, so
                // that thread works on the same DataRow that the list displays.
                mySelectedElement["pstatetype"] = "0";
                Thread child = new Thread(new ParameterizedThreadStart(StartNewTask.startOneLink));
                child.IsBackground = true;
                child.Start(mySelectedElement.Row);
            }
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
        }

        private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
        }

        /// <summary>
        /// While isBulking is set, it shows Pop_tagmod. Otherwise it opens the new-task dialog
        /// modally, placed relative to the button.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (isBulking == true)
            {
                Pop_tagmod.PlacementTarget = (Button)sender;
                Pop_tagmod.Placement = PlacementMode.Left;
                Pop_tagmod.IsOpen = true;
            }
            else
            {
                NewTaskWD ss = new NewTaskWD();
                ss.Title = "添加新的任务";
                ss.WindowStartupLocation = WindowStartupLocation.Manual;
                // PointFromScreen(0,0) gives the screen origin in the button's coordinates, which
                // is the button's screen position negated, so negating it again gives that
                // position. For example, a button at (800,100) and a dialog 400 wide give Left =
                // 800 - 200 - 70 = 530 and Top = 130.
                ss.Left = -((Button)sender).PointFromScreen(new Point(0, 0)).X - ss.Width / 2 - 70;
                ss.Top = -((Button)sender).PointFromScreen(new Point(0, 0)).Y + 30;
                ss.Owner = App.Current.MainWindow;
                ss.ShowInTaskbar = false;
                ss.ShowDialog();
            }
        }

        /// <summary>
        /// Opens the recollect dialog for all checked rows. Nothing opens if no row is checked.
        /// </summary>
        private void button109x_Click(object sender, RoutedEventArgs e)
        {
            if (ds == null)
                return;
            if (isBulking == true)
            {
                Pop_tagmod.PlacementTarget = (Button)sender;
                Pop_tagmod.Placement = PlacementMode.Left;
                Pop_tagmod.IsOpen = true;
            }
            else
            {
                List<DataRow> selectedDR = new List<DataRow>();
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    try
                    {
                        // The try skips any row whose pchecked cannot be converted to bool, such
                        // as DBNull, instead of aborting the whole scan.
                        if (Convert.ToBoolean(dr["pchecked"]))
                        {
                            selectedDR.Add(dr);
                        }
                    }
                    catch { continue; }
                }
                if (selectedDR.Count > 0)
                {
                    reLoadData rd = new reLoadData(selectedDR);
                    rd.Title = "重新采集数据";
                    rd.WindowStartupLocation = WindowStartupLocation.Manual;
                    rd.Left = -((Button)sender).PointFromScreen(new Point(0, 0)).X - rd.Width / 2;
                    rd.Top = -((Button)sender).PointFromScreen(new Point(0, 0)).Y + 30;
                    rd.Owner = App.Current.MainWindow;
                    rd.ShowInTaskbar = false;
                    rd.ShowDialog();
                }
            }
        }

        private void Button_Click_2x(object sender, RoutedEventArgs e)
        {
            JiJiaMD sa = new JiJiaMD();
            sa.WindowStartupLocation = WindowStartupLocation.Manual;
            sa.Left = -((Button)sender).PointFromScreen(new Point(0, 0)).X - sa.Width + 120;
            sa.Top = -((Button)sender).PointFromScreen(new Point(0, 0)).Y + 30;
            sa.Title = "编辑价格计算模板";
            sa.Owner = App.Current.MainWindow;
            sa.ShowInTaskbar = false;
            sa.ShowDialog();
        }

        /// <summary>
        /// Treats the clicked text as a folder path and opens it in Explorer only if that directory
        /// exists.
        /// </summary>
        private void TextBlock_MouseDown(object sender, MouseButtonEventArgs e)
        {
            string pcnm = ((TextBlock)sender).Text;
            if (Directory.Exists(pcnm))
            {
                Process.Start("explorer.exe", pcnm);
            }
        }

        private void TextBlock_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        private void TextBlock_TextInput(object sender, TextCompositionEventArgs e)
        {
        }

        private void TextBlock_DataContextChanged_1(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Opens up to two web links. The trimmed text opens if it is an http(s) URL, and the Tag
        /// also opens if it is longer than 10 characters and an http(s) URL, so a click can open
        /// both. Errors from the shell are swallowed.
        /// </summary>
        private void TextBlock_MouseDown_1(object sender, MouseButtonEventArgs e)
        {
            string pcnm = ((TextBlock)sender).Text.Trim();
            if (pcnm != "" && IsWebLink(pcnm))
            {
                try
                {
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(pcnm) { UseShellExecute = true });
                }
                catch { }
            }
            if (((TextBlock)sender).Tag != null)
            {
                string tmpUrl = ((TextBlock)sender).Tag.ToString().Trim();
                if (tmpUrl.Length > 10 && IsWebLink(tmpUrl))
                {
                    try
                    {
                        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(tmpUrl) { UseShellExecute = true });
                    }
                    catch { }
                }
            }
        }

        private static bool IsWebLink(string link)
        {
            Uri uri;
            return Uri.TryCreate(link, UriKind.Absolute, out uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }

        /// <summary>
        /// Deletes in two stages. A row not yet in state -3 is moved to -3, and a row already in -3
        /// is deleted from prolist. The row leaves the in-memory table, which fires RowDeleted and
        /// refreshes the counter, only when the statement changed at least one row.
        /// </summary>
        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            if (mySelectedElement == null)
                return;
            if (MessageBox.Show("只删除框选的第一个。\r\n若要删除多行，勾选相应行后点击列表上边工具栏中的删除按钮 可批量删除。\r\n是否删除当前框选的务任？", "确认删除", MessageBoxButton.YesNoCancel, MessageBoxImage.Asterisk) == MessageBoxResult.Yes)
            {
                string strQ = "UPDATE  prolist SET pstatetype='-3' WHERE number = '" + mySelectedElement["number"] + "' ";
                if (mySelectedElement["pstatetype"].ToString() == "-3")
                {
                    strQ = "DELETE  FROM prolist  WHERE number = '" + mySelectedElement["number"] + "' ";
                }
                int sln = SQLiteHelper.ExecuteNonQuery(strQ);
                if (sln > 0)
                {
                    ds.Tables[0].Rows.Remove(mySelectedElement.Row);
                    mySelectedElement = null;
                }
            }
        }

        private void Button_Click_3(object sender, RoutedEventArgs e)
        {
            if (mySelectedElement == null) return;
            // Raises MainWindow.NameChangedEvent from the button with the boxed int 2 as its
            // source, so a handler higher in the element tree receives the request. Nothing
            // happens without a selected row.
            RoutedEventArgs rs = new RoutedEventArgs(MainWindow.NameChangedEvent, 2);
            ((Button)sender).RaiseEvent(rs);
        }

        /// <summary>
        /// Checks every row of the loaded table. It does not change isCheckedAll, so the next
        /// reload starts with the rows unchecked again.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            if (ds == null)
                return;
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                dr["pchecked"] = true;
            }
            TunJiHangShu();
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            if (ds == null)
                return;
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                dr["pchecked"] = false;
            }
            TunJiHangShu();
        }

        private void button101_Click(object sender, RoutedEventArgs e)
        {

        }
        /// <summary>
        /// Works on rows highlighted in the list, not on ticked rows: each selected item is set to
        /// checked, then the counter is refreshed.
        /// </summary>
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            foreach (DataRowView _dr in listView2.SelectedItems)
            {
                _dr.Row["pchecked"] = true;
            }
            TunJiHangShu();
        }

        private void MenuItem_Click_1(object sender, RoutedEventArgs e)
        {
            foreach (DataRowView _dr in listView2.SelectedItems)
            {
                _dr.Row["pchecked"] = false;
            }
            TunJiHangShu();

        }

        /// <summary>
        /// Opens the delete dialog for all checked rows. Nothing opens if none is checked.
        /// </summary>
        private void button107_Click(object sender, RoutedEventArgs e)
        {
            if (ds == null)
                return;
            if (isBulking == true)
            {
                Pop_tagmod.PlacementTarget = (Button)sender;
                Pop_tagmod.Placement = PlacementMode.Left;
                Pop_tagmod.IsOpen = true;
            }
            else
            {
                List<DataRow> ss = new List<DataRow>();
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    if (Convert.ToBoolean(dr["pchecked"]))
                    {
                        ss.Add(dr);
                    }
                }
                if (ss.Count > 0)
                {
                    deleteTask dt = new deleteTask(ss);
                    dt.WindowStartupLocation = WindowStartupLocation.Manual;
                    dt.Left = -((Button)sender).PointFromScreen(new Point(0, 0)).X - dt.Width / 2;
                    dt.Top = -((Button)sender).PointFromScreen(new Point(0, 0)).Y + 30;
                    dt.Owner = App.Current.MainWindow;
                    dt.ShowInTaskbar = false;
                    dt.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Starts image upload for the selected row on a background thread. Before that thread
        /// starts, it sets the static UpLoadImg.imgSpaceTyple, which that upload thread shares with
        /// any other caller. It returns when no user name is set (empty string).
        /// </summary>
        private void Button_Click_4(object sender, RoutedEventArgs e)
        {
            if (ds == null)
                return;
            if (mySelectedElement == null || mySelectedElement.Row["pnewimgsurl"] == null)
                return;
            if (MainWindow.lgUserName == "")
                return;
            UpLoadImg.imgSpaceTyple = "LAZADA_SG";
            DataRow dr = mySelectedElement.Row;
            MainWindow.CchooseImg = null;
            Thread child = new Thread(new ParameterizedThreadStart(UpLoadImg.startOneDRupimgX2));
            child.IsBackground = true;
            child.Start(dr);
        }
        /// <summary>
        /// Opens the upload dialog for the checked rows. It requires a non-empty user name, and
        /// opens only if at least one row is checked.
        /// </summary>
        private void button103_Click(object sender, RoutedEventArgs e)
        {
            if (ds == null)
                return;
            if (MainWindow.lgUserName == "")
                return;
            if (isBulking == true)
            {
                Pop_tagmod.PlacementTarget = (Button)sender;
                Pop_tagmod.Placement = PlacementMode.Bottom;
                Pop_tagmod.IsOpen = true;
            }
            else
            {
                List<DataRow> selectedDR = new List<DataRow>();
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    try
                    {
                        if (Convert.ToBoolean(dr["pchecked"]))
                        {
                            selectedDR.Add(dr);
                        }
                    }
                    catch { continue; }
                }
                if (selectedDR.Count > 0)
                {
                    UpImageOrProduct tt = new UpImageOrProduct(selectedDR);
                    tt.WindowStartupLocation = WindowStartupLocation.Manual;
                    tt.Left = -((Button)sender).PointFromScreen(new Point(0, 0)).X - 30;
                    tt.Top = -((Button)sender).PointFromScreen(new Point(0, 0)).Y + 30;
                    tt.Owner = App.Current.MainWindow;
                    tt.ShowInTaskbar = false;
                    tt.ShowDialog();

                }
            }
        }

        private void comboBox1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            fillCurrentdata();
        }
        /// <summary>
        /// Reloads the list for the status chosen in comboBox1. It first clears cached item data,
        /// isCheckedAll and partData, so code 0 here always includes state 10 rows. In order of the
        /// tests, the eight item texts map to codes 0, 6, 12, 1, 2, 3, 9 and -3. Text that matches
        /// none starts no load.
        /// </summary>
        private void fillCurrentdata()
        {
            if (comboBox1.SelectedItem == null)
                return;
            MainWindow.Cpinfo = null;
            MainWindow.CchooseImg = null;
            isCheckedAll = false;
            partData = 0;
            if (((ComboBoxItem)comboBox1.SelectedItem).Content.ToString() == "待编辑的")
            {
                filldata(0);
            }
            if (((ComboBoxItem)comboBox1.SelectedItem).Content.ToString() == "同步过来的")
            {
                filldata(6);
            }
            if (((ComboBoxItem)comboBox1.SelectedItem).Content.ToString() == "表格导入的")
            {
                filldata(12);
            }
            if (((ComboBoxItem)comboBox1.SelectedItem).Content.ToString() == "发布成功的")
            {
                filldata(1);
            }
            if (((ComboBoxItem)comboBox1.SelectedItem).Content.ToString() == "发布失败的")
            {
                filldata(2);
            }

            if (((ComboBoxItem)comboBox1.SelectedItem).Content.ToString() == "部分发布失败的")
            {
                filldata(3);
            }
            if (((ComboBoxItem)comboBox1.SelectedItem).Content.ToString() == "所有的(非回收内)")
            {
                filldata(9);
            }
            if (((ComboBoxItem)comboBox1.SelectedItem).Content.ToString() == "回收站内的")
            {
                filldata(-3);
            }
            
        }

        /// <summary>
        /// Any exception while collecting rows or opening the batch-edit dialog is caught and
        /// reported with one fixed message.
        /// </summary>
        private void button102_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (ds == null)
                    return;
                if (isBulking == true)
                {
                    Pop_tagmod.PlacementTarget = (Button)sender;
                    Pop_tagmod.Placement = PlacementMode.Bottom;
                    Pop_tagmod.IsOpen = true;
                }
                else
                {
                    List<DataRow> selectedDR = new List<DataRow>();
                    foreach (DataRow dr in ds.Tables[0].Rows)
                    {
                        if (Convert.ToBoolean(dr["pchecked"]))
                        {
                            selectedDR.Add(dr);
                        }
                    }
                    if (selectedDR.Count > 0)
                    {
                        batchXg ss = new batchXg(selectedDR);
                        ss.WindowStartupLocation = WindowStartupLocation.Manual;
                        ss.Left = -((Button)sender).PointFromScreen(new Point(0, 0)).X;
                        ss.Top = -((Button)sender).PointFromScreen(new Point(0, 0)).Y + 30;
                        ss.Owner = App.Current.MainWindow;
                        ss.ShowInTaskbar = false;
                        ss.ShowDialog();
                    }
                }
            }
            catch (Exception)
            {
                MessageBox.Show("批量修改出错！");
            }
        }

        private void buttonChosCatg_Click(object sender, RoutedEventArgs e)
        {
            if (ds == null)
                return;
            if (isBulking == true)
            {
                Pop_tagmod.PlacementTarget = (Button)sender;
                Pop_tagmod.Placement = PlacementMode.Bottom;
                Pop_tagmod.IsOpen = true;
            }
            else
            {
                if (MainWindow.lgUserName == "")
                    return;
                List<DataRow> ss = new List<DataRow>();
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    if (Convert.ToBoolean(dr["pchecked"]))
                    {
                        ss.Add(dr);
                    }
                }
                if (ss.Count > 0)
                {
                    SetCategory sc = new SetCategory(ss);
                    sc.WindowStartupLocation = WindowStartupLocation.Manual;
                    sc.Left = -((Button)sender).PointFromScreen(new Point(0, 0)).X - sc.Width / 5;
                    sc.Top = -((Button)sender).PointFromScreen(new Point(0, 0)).Y + 30;
                    sc.Owner = App.Current.MainWindow;
                    sc.ShowInTaskbar = false;
                    sc.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Unlike the other bulk buttons, it opens the export/import dialog even when no row is
        /// checked, passing an empty list.
        /// </summary>
        private void button104_Click(object sender, RoutedEventArgs e)
        {
            if (ds == null)
                return;
            if (isBulking == true)
            {
                Pop_tagmod.PlacementTarget = (Button)sender;
                Pop_tagmod.Placement = PlacementMode.Bottom;
                Pop_tagmod.IsOpen = true;
            }
            else
            {
                if (MainWindow.lgUserName == "")
                    return;
                List<DataRow> selectedDR = new List<DataRow>();
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    if (Convert.ToBoolean(dr["pchecked"]))
                    {
                        selectedDR.Add(dr);
                    }
                }
                OutXLS ss = new OutXLS(selectedDR);
                ss.Title = "导出/导入表格";
                ss.WindowStartupLocation = WindowStartupLocation.Manual;
                ss.Left = -((Button)sender).PointFromScreen(new Point(0, 0)).X - ss.Width / 5;
                ss.Top = -((Button)sender).PointFromScreen(new Point(0, 0)).Y + 30;
                ss.Owner = App.Current.MainWindow;
                ss.ShowInTaskbar = false;
                ss.ShowDialog();
            }
        }
        private void button105_Click(object sender, RoutedEventArgs e)
        {
            tagsTable sc = new tagsTable();
            sc.WindowStartupLocation = WindowStartupLocation.Manual;
            sc.Left = -((Button)sender).PointFromScreen(new Point(0, 0)).X - sc.Width;
            sc.Top = -((Button)sender).PointFromScreen(new Point(0, 0)).Y + 30;
            sc.Owner = App.Current.MainWindow;
            sc.ShowInTaskbar = false;
            sc.ShowDialog();
        }
        /// <summary>
        /// Places the RePrice dialog to the left of the button by its full width and 130 units
        /// above it.
        /// </summary>
        private void button108_Click(object sender, RoutedEventArgs e)
        {
            if (ds == null)
                return;
            if (isBulking == true)
            {
                Pop_tagmod.PlacementTarget = (Button)sender;
                Pop_tagmod.Placement = PlacementMode.Bottom;
                Pop_tagmod.IsOpen = true;
            }
            else
            {
                List<DataRow> ss = new List<DataRow>();
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    if (Convert.ToBoolean(dr["pchecked"]))
                    {
                        ss.Add(dr);
                    }
                }
                if (ss.Count > 0)
                {
                    RePrice za = new RePrice(ss);
                    za.Title = "修改链接";
                    za.WindowStartupLocation = WindowStartupLocation.Manual;
                    za.Left = -((Button)sender).PointFromScreen(new Point(0, 0)).X - za.Width;
                    za.Top = -((Button)sender).PointFromScreen(new Point(0, 0)).Y - 130;
                    za.Owner = App.Current.MainWindow;
                    za.ShowInTaskbar = false;
                    za.ShowDialog();
                }
            }
        }

        private void Button_Click_6(object sender, RoutedEventArgs e)
        {
            if (ds == null)
                return;
            if (mySelectedElement == null) return;
            // Publishing runs on a background thread and receives the selected DataRow itself, not
            // a copy made here.
            Thread child = new Thread(new ParameterizedThreadStart(createOneProductX));
            child.IsBackground = true;
            child.Start(mySelectedElement.Row);
        }

        private void createOneProductX(object _dr)
        {
            LazadaProductPublisher.PublishProduct((DataRow)_dr);
        }

        private void Pop_tagmod_Opened(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Enter, Up and Down are consumed here and drive a search of the list in display order. A
        /// keyword that starts with a digit and has no spaces is matched exactly against number.
        /// Any other keyword is matched as a whole word in pnewtitle, ignoring case. If nothing is
        /// found, a tip popup is shown.
        /// </summary>
        private void textBox1_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Down || e.Key == Key.Up)
            {
                e.Handled = true;
                int maxC = listView2.Items.Count - 1;
                if (maxC < 0)
                    return;
                if (MainWindow.Ctasks == null)
                    return;
                if (ds == null)
                    return;
                string kword = textBox1.Text.Trim().ToLower();
                if (kword == "")
                    return;
                // For example, "123" and "12ab" both take the number path. If no row's number
                // equals the keyword, the code falls through to the tip popup.
                if (Regex.IsMatch(kword, @"^\d[^\s]*$"))
                {
                    foreach (DataRowView drv in listView2.Items)
                    {
                        if (drv.Row["number"].ToString() == kword)
                        {
                            listView2.SelectedItem = drv;
                            listView2.ScrollIntoView(drv);
                            return;
                        }
                    }
                }
                else
                {
                    // Regex.Escape makes punctuation literal, and the \b anchors require whole
                    // words, so "bag" matches "red bag" but not "bags".
                    string kword2 = @"\b" + Regex.Escape(kword) + @"\b";
                    // With no selection, or on Enter, the search starts from the top. Otherwise Up
                    // searches backward from the selection and Down searches forward, without
                    // wrapping. Up on the first row or Down on the last row goes straight to the
                    // tip popup.
                    if (listView2.SelectedIndex < 0 || e.Key == Key.Return)
                    {
                        foreach (DataRowView drv in listView2.Items)
                        {
                            if (Regex.IsMatch(drv.Row["pnewtitle"].ToString(), kword2, RegexOptions.IgnoreCase))
                            {
                                listView2.SelectedItem = drv;
                                listView2.ScrollIntoView(drv);
                                return;
                            }
                        }

                    }
                    else
                    {
                        int currentindex = listView2.SelectedIndex;
                        if (e.Key == Key.Up && currentindex > 0)
                        {
                            for (int i = currentindex - 1; i >= 0; i--)
                            {
                                if (Regex.IsMatch(((DataRowView)listView2.Items[i]).Row["pnewtitle"].ToString(), kword2, RegexOptions.IgnoreCase))
                                {
                                    listView2.SelectedItem = listView2.Items[i];
                                    listView2.ScrollIntoView(listView2.Items[i]);
                                    return;
                                }
                            }
                        }
                        if (e.Key==Key.Down && currentindex<maxC)
                        {
                            for (int i = currentindex + 1; i <= maxC; i++)
                            {
                                if (Regex.IsMatch(((DataRowView)listView2.Items[i]).Row["pnewtitle"].ToString(), kword2, RegexOptions.IgnoreCase))
                                {
                                    listView2.SelectedItem = listView2.Items[i];
                                    listView2.ScrollIntoView(listView2.Items[i]);
                                    return;
                                }
                            }
                        }

                    }
                }
                Extensions.ShowTipPopup((FrameworkElement)sender, "~~真的找不到了~~");
            }
        }

        /// <summary>
        /// Narrows the checked set: a checked row stays checked only if its title contains the
        /// keyword as a space-separated word, in either singular or plural form. Rows that are not
        /// checked are never checked here, and the counter label is not refreshed in this method.
        /// </summary>
        private void Button_Click_7(object sender, RoutedEventArgs e)
        {
            if (MainWindow.Ctasks == null)
                return;
            if (ds == null)
                return;
            if (isBulking == true)
            {
                Pop_tagmod.PlacementTarget = (Button)sender;
                Pop_tagmod.Placement = PlacementMode.Bottom;
                Pop_tagmod.IsOpen = true;
            }
            else
            {
                if (textBox1.Text.Trim() == "")
                    return;
                string checkstr = "";
                string checkstr2 = "";
                string kword = textBox1.Text.Trim().ToLower();
                // For example, "bags" and "bag" both lead to a search for " bag " and " bags ".
                // Titles are padded with spaces, so a first or last word also matches, but "bag,"
                // does not.
                if (kword.EndsWith("s"))
                {
                    checkstr = " " + kword.Substring(0,kword.Length - 1) + " ";
                    checkstr2 = " " + kword + " ";
                }
                else
                {
                    checkstr2 = " " + kword + "s ";
                    checkstr = " " + kword + " ";
                }
                foreach (DataRow edr in ds.Tables[0].Rows)
                {
                    if (Convert.ToBoolean(edr["pchecked"]))
                    {
                        if ((" "+edr["pnewtitle"].ToString().ToLower()+" ").Contains(checkstr) || (" " + edr["pnewtitle"].ToString().ToLower() + " ").Contains(checkstr2))
                        {

                        }
                        else
                        {
                            edr["pchecked"] = false;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Reloads with the current combo choice through fillCurrentdata, which also clears
        /// isCheckedAll and partData.
        /// </summary>
        private void Button_Click_7X(object sender, RoutedEventArgs e)
        {
            if (MainWindow.Ctasks == null)
                return;
            if (ds == null)
                return;
            if (isBulking == true)
            {
                Pop_tagmod.PlacementTarget = (Button)sender;
                Pop_tagmod.Placement = PlacementMode.Bottom;
                Pop_tagmod.IsOpen = true;
            }
            else
            {
                fillCurrentdata();
            }
        }
        private void Button_Click_7XX(object sender, RoutedEventArgs e)
        {
            if (MainWindow.Ctasks == null)
                return;
            if (ds == null)
                return;
            if (mySelectedElement == null)
                return;
            // The list is not reloaded after the copy. The message appears only when
            // copyRowToDBprolist returns a positive value.
            if (DBoprations.copyRowToDBprolist(mySelectedElement.Row) > 0)
                MessageBox.Show("复制成功");
        }
        /// <summary>
        /// 选中可见
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click_7S(object sender, RoutedEventArgs e)
        {
            if (MainWindow.Ctasks == null)
                return;
            if (ds == null)
                return;
            if (isBulking == true)
            {
                Pop_tagmod.PlacementTarget = (Button)sender;
                Pop_tagmod.Placement = PlacementMode.Bottom;
                Pop_tagmod.IsOpen = true;
            }
            else
            {
                if (comboBox1.SelectedItem == null)
                    return;
                MainWindow.Cpinfo = null;
                MainWindow.CpinfoX = null;
                MainWindow.CchooseImg = null;
                MainWindow.CattachSku = null;
                List<DataRow> ss = new List<DataRow>();
                // Matching rows are collected first and removed afterwards, because removing rows
                // while enumerating the Rows collection throws.
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    if (dr["pUPC"].ToString() == "1")
                    {
                        ss.Add(dr);
                    }
                }
                if (ss.Count > 0)
                {
                    for (int i = 0; i < ss.Count; i++)
                    {
                        ds.Tables[0].Rows.Remove(ss[i]);
                        ss[i] = null;
                    }
                }


            }

        }
        #region  右键菜单

        private void Canvas_ContextMenuClosing(object sender, ContextMenuEventArgs e)
        {
        }

        /// <summary>
        /// Opens the filter dialog with the checked rows. It requires a non-empty user name and at
        /// least one checked row.
        /// </summary>
        private void button108X_Click(object sender, RoutedEventArgs e)
        {
            if (ds == null)
                return;
            if (isBulking == true)
            {
                Pop_tagmod.PlacementTarget = (Button)sender;
                Pop_tagmod.Placement = PlacementMode.Bottom;
                Pop_tagmod.IsOpen = true;
            }
            else
            {
                if (MainWindow.lgUserName == "")
                    return;
                List<DataRow> ss = new List<DataRow>();
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    if (Convert.ToBoolean(dr["pchecked"]))
                    {
                        ss.Add(dr);
                    }
                }
                if (ss.Count > 0)
                {
                    filter ss_ = new filter(ss);
                    ss_.WindowStartupLocation = WindowStartupLocation.Manual;
                    ss_.Left = -((Button)sender).PointFromScreen(new Point(0, 0)).X - ss_.Width / 2;
                    ss_.Top = -((Button)sender).PointFromScreen(new Point(0, 0)).Y + 30;
                    ss_.Owner = App.Current.MainWindow;
                    ss_.ShowInTaskbar = false;
                    ss_.ShowDialog();
                }
            }
        }

        private void button108L_Click(object sender, RoutedEventArgs e)
        {
            stratGetlinksApp();
        }

        private void stratGetlinksApp()
        {
           
        }
        #endregion

        /// <summary>
        /// Replaces the selected row's link with clipboard text that checkLinktype accepts, then
        /// recollects the row at once. Unlike DownButton_Click, it shows no prompt, keeps no backup
        /// copy and does not change pstatetype.
        /// </summary>
        private void MenuItem_Click_2(object sender, RoutedEventArgs e)
        {
            if (mySelectedElement == null)
                return;
            IDataObject iData = Clipboard.GetDataObject();
            if (!iData.GetDataPresent(DataFormats.Text))
            {
                return;
            }
            string curenttext = (string)iData.GetData(DataFormats.Text);
            string[] criptedStr = StartNewTask.checkLinktype(curenttext);
            if (criptedStr == null)
            {
                return;
            }
            // The stored pZUPC is rebuilt from the new link in the same way that DownButton_Click
            // checks it, so a later recollect of this row passes that check for the same user.
            mySelectedElement["pZUPC"] = XXTEA2.Encrypt(criptedStr[1], MainWindow.lgUserName + criptedStr[0]);
            mySelectedElement["poriglink"] = criptedStr[2];
            mySelectedElement["ppid"] = criptedStr[1];
            mySelectedElement["pfromtype"] = criptedStr[0];
            MainWindow.CchooseImg = null;
            MainWindow.downAllImg = true;
            MainWindow.markcolortext = true;
            reLoadData.keepOldTDT = true;
            Thread child = new Thread(new ParameterizedThreadStart(StartNewTask.startOneLink));
            child.IsBackground = true;
            child.Start(mySelectedElement.Row);
        }

        /// <summary>
        /// //显示或隐藏副SKU
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ShowFujaskuCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.CheckBox cB = (System.Windows.Controls.CheckBox)sender;
            DataRowView dr = (DataRowView)cB.DataContext;
            DataTable dt = dr.Row.Table;
            DataRow[] ss = dt.Select("lazadaisparent='0' and lazadaparentid='" + dr.Row["number"].ToString() + "'");
            foreach (DataRow d in ss)
            {
                dt.Rows.Remove(d);
            }
        }
        //显示或隐藏副SKU
        private void ShowFujaskuCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.CheckBox cB = (System.Windows.Controls.CheckBox)sender;
            DataRowView dr = (DataRowView)cB.DataContext;
            int idx = dr.Row.Table.Rows.IndexOf(dr.Row);
            if (dr.Row["lazadaisparent"].ToString() != "1")
                return;
            System.Data.DataSet _ds = DBoprations.queryFujiaSkuDS(dr.Row["number"].ToString(), "0");
            if (_ds != null)
            {
                foreach (DataRow d in _ds.Tables[0].Rows)
                {
                    DataRow dr2 = dr.Row.Table.NewRow();
                    dr2.ItemArray = d.ItemArray;
                    // The pre-increment places each copy just after the previous one. For example,
                    // a parent at index 4 with three sub-rows gives copies at indexes 5, 6 and 7,
                    // in query order.
                    dr.Row.Table.Rows.InsertAt(dr2, ++idx);
                }
            }
        }

        /// <summary>
        /// The handlers are attached on mouse enter and removed on mouse leave, so TunJiHangShu
        /// runs only for check changes made while the pointer is over that checkbox. Checks changed
        /// by code do not go through this path.
        /// </summary>
        private void CheckBox_MouseEnter(object sender, MouseEventArgs e)
        {
            ((System.Windows.Controls.CheckBox)sender).Checked += Tasks_Checked;
            ((System.Windows.Controls.CheckBox)sender).Unchecked += Tasks_Unchecked;
        }

        private void CheckBox_MouseLeave(object sender, MouseEventArgs e)
        {
            ((System.Windows.Controls.CheckBox)sender).Checked -= Tasks_Checked;
            ((System.Windows.Controls.CheckBox)sender).Unchecked -= Tasks_Unchecked;
        }

        private void Tasks_Unchecked(object sender, RoutedEventArgs e)
        {
            TunJiHangShu();
        }

        private void Tasks_Checked(object sender, RoutedEventArgs e)
        {
            TunJiHangShu();
        }
        /// <summary>
        /// Shows checked rows over all rows. For example, 3 checked out of 20 gives "3/20". It does
        /// nothing until MainWindow.Ctasks is set and ds is loaded. When called from TableNewRow,
        /// the row just created is not in the table yet, so it is not counted.
        /// </summary>
        public void TunJiHangShu()
        {
            if (MainWindow.Ctasks == null)
                return;
            if (ds == null)
                return;
            int allrows = ds.Tables[0].Rows.Count;
            int selectrows = ds.Tables[0].Select("pchecked=true").Length;
            LabelTuji.Content = String.Format("{0}/{1}", selectrows, allrows);
        }

        /// <summary>
        /// Hovering the label forces a recount, which brings it up to date after changes that did
        /// not refresh it, such as Button_Click_7.
        /// </summary>
        private void LabelTuji_MouseEnter(object sender, MouseEventArgs e)
        {
            TunJiHangShu();
        }
        /// <summary>
        /// Copies the menu item's trimmed Tag to the clipboard. A null or blank Tag does nothing.
        /// </summary>
        private void TextBlockMenuItem_Click(object sender, RoutedEventArgs e)
        {
            MenuItem ss=(MenuItem)sender;
            if (ss.Tag == null)
                return;
            if (ss.Tag.ToString().Trim() == "")
                return;
            Clipboard.SetDataObject( ss.Tag.ToString().Trim());
        }
        private void getlinkButton_Click(object sender, RoutedEventArgs e)
        {
            //获取
            string exeRoot = System.AppDomain.CurrentDomain.BaseDirectory;
            // Starts GetTagsAndLinks.exe from the application directory. A missing file or a
            // failed start is reported with a message box instead of an exception.
            if (File.Exists(exeRoot+"\\GetTagsAndLinks.exe"))
            {
                try
                {
                    System.Diagnostics.Process.Start(exeRoot + "\\GetTagsAndLinks.exe");
                }
                catch (Exception)
                {
                    MessageBox.Show("打开软件出错！");
                }
            }
            else
            {
                MessageBox.Show("软件不存在！");
            }
        }

    }
}
