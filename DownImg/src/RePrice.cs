/*
 * A window that takes a list of product rows and, on the button click, hands them to one
 * background thread. For each row whose prelalink is recognised as a 1688 link, that thread swaps
 * it into poriglink and moves the old original link into prelalink. It then rewrites pfromtype,
 * ppid, PZUPC and pstate, can recalculate the price, and saves the row. Progress goes back to the
 * UI through the Dispatcher, and tasks.isBulking is raised for the length of the loop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Data;
using System.Threading;
using TAlex.WPF.Controls;

namespace DownImg
{
    /// <summary>
    /// RePrice.xaml 的交互逻辑
    /// </summary>
    public partial class RePrice : Window
    {
        /// <summary>
        /// Rows to process. The parameterless constructor leaves this empty, so the button then
        /// does nothing.
        /// </summary>
        private List<System.Data.DataRow> rePriceDRL = new List<System.Data.DataRow>();
        //替换后重新计算价格
        private bool reCalc = false;
        public RePrice()
        {
            InitializeComponent();
        }
        public RePrice(List<System.Data.DataRow> _rePriceDR)
        {
            InitializeComponent();
            this.rePriceDRL = _rePriceDR;
            label2.Content = string.Format("0/{0}", _rePriceDR.Count);
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            if (rePriceDRL.Count < 1) return;
            button1.IsEnabled = false;
            // The weight is kept in the shared static on reLoadData, so the recalculation below
            // uses the same value as the reload window.
            reLoadData.defaultweight = numericUpDown6.Value;
            // radioButton2 chooses whether prices are recalculated after the link swap.
            reCalc = radioButton2.IsChecked == true;
            Thread th = new Thread(rePriceDo); th.IsBackground = true; th.Start(rePriceDRL);
        }

        private delegate void completedOneRow(int _cLindex, int _allLcount);
        public void completedOneRowDO(int _cLindex, int _allLcount)
        {
            label2.Content = string.Format("{0}/{1}", _cLindex, _allLcount);
            // Integer percentage, for example row 3 of 8 gives 300/8 = 37.
            progressBar1.Value = 100 * _cLindex / _allLcount;
        }

        public void rePriceDo(object _rePriceDRL)
        {
            tasks.isBulking = true;
            List<System.Data.DataRow> _ErrorDRL = (List<System.Data.DataRow>)_rePriceDRL;
            for (int i = 0; i < _ErrorDRL.Count; i++)
            {
                // Progress is posted before the row is handled, so skipped rows still advance the
                // counter.
                this.Dispatcher.BeginInvoke(new completedOneRow(completedOneRowDO), i + 1, _ErrorDRL.Count);
                // Rows with no related link, or already of type 1688, are left untouched.
                if (((_ErrorDRL[i]["prelalink"].ToString().Trim() == "") || _ErrorDRL[i]["pfromtype"].ToString() == "1688"))
                {
                    continue;
                }

                // Judging by its use, the returned array holds the type, the product id and a
                // link.
                string[] sss = StartNewTask.checkLinktype(_ErrorDRL[i]["prelalink"].ToString());
                if (sss != null)
                {
                    if (sss[0] == "1688")
                    {
                        // The current original link is kept in prelalink before poriglink is
                        // overwritten with the link returned by checkLinktype.
                        _ErrorDRL[i]["prelalink"] = _ErrorDRL[i]["poriglink"].ToString();
                        _ErrorDRL[i]["pfromtype"] = sss[0];
                        _ErrorDRL[i]["ppid"] = sss[1];
                        _ErrorDRL[i]["poriglink"] = sss[2];
                        // PZUPC is rebuilt from the new id and the user name plus type. The reload
                        // code checks this value before it handles a row.
                        _ErrorDRL[i]["PZUPC"] = XXTEA2.Encrypt(sss[1], MainWindow.lgUserName + sss[0]);
                        _ErrorDRL[i]["pstate"] = "已替换源链接";
                        if (reCalc) StartNewTask.reCalcRowPrice(_ErrorDRL[i], reLoadData.defaultweight);
                        DBoprations.saveRowToDBprolist(_ErrorDRL[i]);
                    }
                }
            }
            tasks.isBulking = false;
        }
    }
}
