/*
 * WPF window that narrows a set of task rows by setting pchecked to false, in place, on rows that
 * fail a test. button1 keeps only rows whose price plus shipping lies within two numeric bounds
 * and whose title contains a term from each of two keyword pairs. button2 unchecks rows that list
 * more than two sizes or colors. Rows already unchecked are skipped, so each pass can only shrink
 * the selection. The second box of each keyword pair is filled from the first through getDanFu
 * until the user has left it holding their own text.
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
    /// filter.xaml 的交互逻辑
    /// </summary>
    public partial class filter : Window
    {

        /// <summary>
        /// Holds the caller's list and its rows by reference, so every pchecked change is visible
        /// to the caller.
        /// </summary>
        List<DataRow> filterDRL = new List<DataRow>();

        public filter()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The parameterless constructor leaves the list empty, so neither button changes anything
        /// in that case.
        /// </summary>
        public filter(List<DataRow> _reLoadDRL)
        {
            this.InitializeComponent();
            filterDRL = _reLoadDRL;
            textBlock1.Text = string.Format("从勾选的{0}条任务中找出合条件的，不合条件的任务将会取消选中", _reLoadDRL.Count);
        }


        
        /// <summary>
        /// Fills textBox2 automatically while its Tag is null or empty. Once textBox2 loses focus
        /// while holding text, Tag keeps that text and later typing here no longer overwrites it.
        /// Clearing textBox2 and leaving it sets Tag to empty, which turns auto-fill back on.
        /// </summary>
        private void textBox1_TextChanged(object sender, TextChangedEventArgs e)
        {

            if(textBox2.Tag == null)
            {

                if (textBox1.Text.Trim().Length > 2)
                {
                    textBox2.Text = getDanFu(textBox1.Text.Trim() );
                }

            }else
            {

                if(textBox2.Tag.ToString() == "")
                {
                    if (textBox1.Text.Trim().Length > 2)
                    {
                        textBox2.Text = getDanFu(textBox1.Text.Trim());
                    }
                }

            }


        }

        private void textBox2_LostFocus(object sender, RoutedEventArgs e)
        {
            textBox2.Tag = textBox2.Text.Trim();
        }

        /// <summary>
        /// Applies the same auto-fill rule to the second keyword pair, textBox3 and textBox4.
        /// </summary>
        private void textBox3_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (textBox4.Tag == null)
            {

                if (textBox3.Text.Trim().Length > 2)
                {
                    textBox4.Text = getDanFu(textBox3.Text.Trim());
                }

            }
            else
            {
                if (textBox4.Tag.ToString() == "")
                {
                    if (textBox3.Text.Trim().Length > 2)
                    {
                        textBox4.Text = getDanFu(textBox3.Text.Trim());
                    }
                }
            }

        }

        private void textBox4_LostFocus(object sender, RoutedEventArgs e)
        {
            textBox4.Tag = textBox4.Text.Trim();
        }

        /// <summary>
        /// Toggles a trailing s on the trimmed, lowercased term: cats gives cat and dog gives dogs.
        /// Terms shorter than three characters are returned trimmed, with their case unchanged.
        /// </summary>
        private string getDanFu(string _str)
        {

             if(_str.Trim().Length<3)
            {
                return _str.Trim();
            }


            string str = _str.Trim().ToLower();


            if (str.EndsWith("s"))
            {
                return str.Substring(0, str.Length - 1);
            }else
            {
                return str + "s";
            }
           

            
        }


        private void button1_Click(object sender, RoutedEventArgs e)
        {

            if (filterDRL.Count < 1)
            {
                return;
            }

            int allCount = 0;


            // Both bounds are inclusive: numericUpDown6 is the minimum and numericUpDown1 the
            // maximum for price plus shipping.
            double gj2 = Convert.ToDouble(numericUpDown6.Value);
            double gj21 = Convert.ToDouble(numericUpDown1.Value);
            //多条件直接在_baiKeyW前后加上空格
            string _baiKeyW = " " + textBox1.Text.Trim().ToLower().Replace(" ", "  ") + " ";
            // Terms get doubled spaces and one pad space on each side, while titles get doubled
            // spaces and two pad spaces, so a term matches only whole words. Example: red cat hat
            // becomes '  red  cat  hat  ', which contains ' cat ' and ' red  cat ' but not ' at '.
            // An empty box yields two spaces, which every title contains, so it matches all rows.
            string _baiKeyC = " " + textBox2.Text.Trim().ToLower().Replace(" ", "  ") + " ";

            //多条件直接在_yunKeyW前后加上空格
            string _yunKeyW = " " + textBox3.Text.Trim().ToLower().Replace(" ", "  ") + " ";
            string _yunKeyC = " " + textBox4.Text.Trim().ToLower().Replace(" ", "  ") + " ";





             //逐一对比

            double sum = 0.0;

            foreach (DataRow row in filterDRL)
            {
                // Unchecked rows are neither tested nor counted.
                if(!Convert.ToBoolean(row["pchecked"]))
                {
                    continue;
                }


                // Rows missing a price, shipping fee or title are unchecked without being
                // compared.
                if( string.IsNullOrEmpty(row["pnewprice"].ToString().Trim())|| string.IsNullOrEmpty(row["pshipfee"].ToString().Trim()) || string.IsNullOrEmpty(row["pnewtitle"].ToString().Trim()))
                {
                    row["pchecked"] = false;
                    continue;
                }
               
                // Values are parsed with the current culture; a non-numeric value throws and ends
                // the loop, leaving earlier rows already changed.
                sum = Convert.ToDouble(row["pnewprice"].ToString()) + Convert.ToDouble(row["pshipfee"].ToString());

                if(sum < gj2 || sum > gj21)
                {
                    row["pchecked"] = false;
                    continue;
                }

      

                    string _curTitle = "  " + row["pnewtitle"].ToString().ToLower().Replace(" ", "  ")+ "  ";


                    // A row is kept when its title matches either term of the first pair and
                    // either term of the second pair.
                    if((_curTitle.Contains(_baiKeyW) ||  _curTitle.Contains(_baiKeyC)) && (_curTitle.Contains(_yunKeyW) || _curTitle.Contains(_yunKeyC)))
                    {
                    
                        allCount++;
                    }else
                    {
                        row["pchecked"] = false;
                    }


                    





            }


            textBlock1.Text = string.Format("筛选出{0}条合条件的任务", allCount);

        }

        /// <summary>
        /// Applies only the size and color rule, with the same skipping of unchecked rows and the
        /// same unchecking of incomplete rows; the status text is not updated.
        /// </summary>
        private void button2_Click(object sender, RoutedEventArgs e)
        {
            foreach (DataRow row in filterDRL)
            {
                if (!Convert.ToBoolean(row["pchecked"]))
                {
                    continue;
                }


                if (string.IsNullOrEmpty(row["pnewprice"].ToString().Trim()) || string.IsNullOrEmpty(row["pshipfee"].ToString().Trim()) || string.IsNullOrEmpty(row["pnewtitle"].ToString().Trim()))
                {
                    row["pchecked"] = false;
                    continue;
                }


                // Example: S,M splits into two entries and the row is kept, while S,M,L gives
                // three and the row is unchecked; an empty field gives one entry.
                if (row["psizes"].ToString().Split(',').Length> 2 || row["pcolors"].ToString().Split(',').Length>2)
                {
                    row["pchecked"] = false;
                } else
                {
                    
                }
               
                
            }


        }

       
    }
}
