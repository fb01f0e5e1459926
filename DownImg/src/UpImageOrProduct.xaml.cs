/*
 * A window that takes selected data rows and either uploads their images or publishes them as
 * products, each run on a background thread. Both paths set tasks.isBulking and the progress
 * fields in MainWindow.bkinfo. Each counts down three seconds and closes the window, then walks
 * the rows and starts a worker thread per row, sleeping between rows to space them out. Image
 * upload can run up to three passes. Publishing skips rows whose pstatetype is "1" and counts
 * failed publishes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Threading;
using System.Data;
using System.Drawing.Imaging;
using System.Web;
using System.Data.SQLite;
using System.Windows.Interop;

namespace DownImg
{
    /// <summary>
    /// UpImageOrProduct.xaml 的交互逻辑
    /// </summary>
    public partial class UpImageOrProduct : Window
    {
        /// <summary>
        /// With the parameterless constructor the list stays empty and both loops do nothing.
        /// </summary>
        List<DataRow> upimgDRL = new List<DataRow>();
        public UpImageOrProduct()
        {
            InitializeComponent();
        }
        public UpImageOrProduct(List<DataRow> _upimgDRDRL)
        {
            InitializeComponent();
            this.upimgDRL = _upimgDRDRL;
            label2.Content = string.Format("选中{0}行", this.upimgDRL.Count);

        }
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            button1.IsEnabled = false;
            button2.IsEnabled = false;
            // IsChecked is a nullable bool, so only a definite check gives three passes. It is
            // read here on the UI thread, before the worker starts.
            int repeatTimes = checkBoxIMgRepeate.IsChecked == true ? 3 : 1;
            Thread th = new Thread(() =>
            {
                // Set before any row is handed to an upload worker.
                UpLoadImg.imgSpaceTyple = "LAZADA_SG";

                tasks.isBulking = true;
                MainWindow.bkinfo.idisplay = true;
                MainWindow.bkinfo.ibulkType = "图片上传中";
                MainWindow.bkinfo.ipbvalue = 0;
                MainWindow.bkinfo.ibulkstate = "0/" + upimgDRL.Count;
                MainWindow.bkinfo.ibulkErrowCount = 0;
                // Counts down 3, 2, 1, 0 a second apart and closes the window at 0. The work
                // continues afterwards.
                for (int i = 3; i >= 0; i--)
                {
                    this.Dispatcher.BeginInvoke(new Action<int>((int b) =>
                    {
                        upimgtips.Content = string.Format("图片开始上传，{0}秒后自动关闭此窗口", b);
                        if (b < 1)
                        {
                            Close();
                        }
                    }), i);
                    Thread.Sleep(1000);
                }

                while (repeatTimes > 0)
                {
                    for (int i = 0; i < upimgDRL.Count; i++)
                    {
                        // Integer percent, rounded down; for 3 rows this gives 33, 66, 100. An
                        // empty list never enters the loop, so there is no division by zero.
                        MainWindow.bkinfo.ipbvalue = 100 * (i + 1) / upimgDRL.Count;
                        MainWindow.bkinfo.ibulkstate = string.Format("{0}/{1}", i + 1, upimgDRL.Count);
                        // GetNeedUpImgListByRow is called again on every pass, and only rows with
                        // a non-empty result get a worker.
                        int neendUploadImgCount = UpImgOrProduct.GetNeedUpImgListByRow(upimgDRL[i]).Count;
                        if (neendUploadImgCount > 0)
                        {
                            Thread th3 = new Thread(UpLoadImg.startOneDRupimgX2);
                            th3.IsBackground = true;
                            th3.Start(upimgDRL[i]);
                            // Waits 500 ms per image, so 4 images mean a 2-second pause. Workers
                            // are not joined, so uploads for different rows can overlap.
                            Thread.Sleep(500 * neendUploadImgCount);
                        }
                    }
                    // Decrements first and waits 40 seconds only when another pass remains, so
                    // three passes give two waits.
                    if (--repeatTimes > 0) Thread.Sleep(40000);

                }
                // Cleared once the loops finish, even though the last started workers may still be
                // running.
                tasks.isBulking = false;

            });
            th.IsBackground = true;
            th.Start();
        }
        private void button_Click(object sender, RoutedEventArgs e)
        {
            string asds = DownImg.ImageInfoHelper.GetImageInfo("http://bucket.oss.example/sample/00-sample.jpg");
        }
        private void button2_Click(object sender, RoutedEventArgs e)
        {
            button1.IsEnabled = false;
            button2.IsEnabled = false;
            Thread th = new Thread(() =>
            {
                tasks.isBulking = true;
                MainWindow.bkinfo.idisplay = true;
                MainWindow.bkinfo.ibulkType = "发布产品中";
                MainWindow.bkinfo.ipbvalue = 0;
                MainWindow.bkinfo.ibulkstate = "0/" + upimgDRL.Count;
                MainWindow.bkinfo.ibulkErrowCount = 0;
                for (int i = 3; i >= 0; i--)
                {
                    this.Dispatcher.BeginInvoke(new Action<int>((int b) =>
                    {
                        upimgtips2.Content = string.Format("开始批量发布，{0}秒后自动关闭此窗口", b);
                        if (b < 1)
                        {
                            Close();
                        }
                    }), i);
                    Thread.Sleep(1000);
                }


                for (int i = 0; i < upimgDRL.Count; i++)
                {
                    MainWindow.bkinfo.ipbvalue = 100 * (i + 1) / upimgDRL.Count;
                    MainWindow.bkinfo.ibulkstate = string.Format("{0}/{1}", i + 1, upimgDRL.Count);
                    // Rows whose pstatetype is "1" are skipped; every other row gets a worker,
                    // with a fixed 6-second gap between them.
                    if (upimgDRL[i]["pstatetype"].ToString() != "1")
                    {
                        Thread th3 = new Thread(createOneProductX);
                        th3.IsBackground = true;
                        th3.Start(upimgDRL[i]);
                        Thread.Sleep(6000);
                    }
                }
                tasks.isBulking = false;
            });
            th.IsBackground = true;
            th.Start();
        }
        /// <summary>
        /// 发布一个产品，失败时累计错误数
        /// </summary>
        /// <param name="_dr"></param>
        void createOneProductX(object _dr)
        {
            // A return value of 1 counts as success; any other value is added to the error count.
            int imore = LazadaProductPublisher.PublishProduct((DataRow)_dr);

            if (imore != 1)
            {
                // Several publish threads can finish at the same time, and += is not atomic, so
                // the increment is locked.
                lock (MainWindow.bkinfo)
                {
                    MainWindow.bkinfo.ibulkErrowCount += 1;
                }
            }
        }
    }
}
