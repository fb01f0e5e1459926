/*
 * Lets the user choose a Lazada leaf category and its mandatory attributes for a set of selected
 * product rows, then writes both to each row and to the database. The constructor starts a
 * background thread that loads the category tree into LazadaData.list. Choosing a leaf from the
 * list or from the history combo starts another thread that fetches that leaf's attributes, and
 * the result goes back to the UI thread, which builds one selector per attribute. chosenLeaf is
 * shared by these steps: it drops stale attribute results and is the leaf that button1 saves.
 * Saving also moves the leaf to the front of the shared category history.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DownImg
{
    /// <summary>
    /// SetCategory.xaml 的交互逻辑
    /// </summary>
    public partial class SetCategory : Window
    {
        /// <summary>
        /// The constructor replaces this with the caller's list, so edits change the caller's
        /// DataRows.
        /// </summary>
        List<DataRow> selectedDRL = new List<DataRow>();
        /// <summary>
        /// The last leaf the user picked; it stays null until a selection, and button1 does nothing
        /// while it is null.
        /// </summary>
        LeafNode chosenLeaf = null;
        // PublishProduct fills these attributes itself; a second value would make it fail with "属性错误".
        static readonly string[] publisherAttributes = { "name", "name_ms", "short_description", "description", "description_ms", "warranty_type", "warranty", "product_warranty", "product_warranty_en" };

        public SetCategory(List<DataRow> _selectedDRL)
        {
            InitializeComponent();
            selectedDRL = _selectedDRL;
            label1.Content = string.Format("选中{0}行", selectedDRL.Count);
            // History is read from disk only when the list is empty, so a list an earlier window
            // already holds in memory is reused.
            if (LazadaData.historyList.Count < 1) LazadaData.readHistoryCategory();
            // ToList gives the combo its own copy, so reordering the history in button1_Click does
            // not change the combo's items.
            comboBox1.ItemsSource = LazadaData.historyList.ToList();
            // IsBackground lets the process exit even while the category read is still running.
            Thread th = new Thread(loadCategoryList);
            th.IsBackground = true;
            th.Start();
        }

        //读取类目树（12小时本地缓存，否则从网络读取并加中文名后缓存），展开成叶子类目列表
        private void loadCategoryList()
        {
            try
            {
                // The tree is loaded only once per process; a later window finds the list filled
                // and only refreshes the UI.
                if (LazadaData.list.Count < 1)
                {
                    JArray tree = LazadaData.GetCategoryFromLocal();
                    if (tree == null)
                    {
                        // With no local copy the tree is read from the network; only a tree that
                        // gets its Chinese names below is cached with saveCategoryTree.
                        tree = LazadaData.GetCategoryFromNetAndSave();
                        try
                        {
                            // SetCategoryfy takes and returns a wrapper object, so the array is
                            // wrapped under "data" and then unwrapped again.
                            JObject jct = LazadaData.SetCategoryfy(new JObject { ["data"] = tree });
                            tree = (JArray)jct["data"];
                            LazadaData.saveCategoryTree(jct);
                        }
                        catch
                        {
                            //中文名失败时用未翻译的类目树，不缓存
                        }
                    }
                    LazadaData.Lcategory = tree;
                    LazadaData.createCategoryQueryList();
                }
            }
            catch
            {
            }
            // This runs after both success and failure, so the status label always leaves its
            // loading text. BeginInvoke is needed because label2 and listBox1 belong to the UI
            // thread.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                label2.Content = LazadaData.list.Count > 0 ? "请选择类目" : "类目读取失败";
                filterList();
            }));
        }

        private void filterList()
        {
            // An empty key shows every leaf. The path match ignores case, and a missing Chinese
            // name counts as no match. Example: typing "Shoe" gives key "shoe", which matches a
            // path containing "Shoes".
            string key = textBox1.Text.Trim().ToLower();
            listBox1.ItemsSource = LazadaData.list.Where(a => key == "" || a.LeafPath.ToLower().Contains(key) || (a.LeafChineseName ?? "").Contains(key)).ToList();
        }

        private void textBox1_TextChanged(object sender, TextChangedEventArgs e)
        {
            filterList();
        }

        private void listBox1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            chooseLeaf(listBox1.SelectedItem as LeafNode);
        }

        private void comboBox1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            chooseLeaf(comboBox1.SelectedItem as LeafNode);
        }

        //读取类目属性（按类目缓存）
        private void chooseLeaf(LeafNode _leaf)
        {
            // Both selection handlers pass null when a selection is cleared, and that must not
            // reset the chosen leaf.
            if (_leaf == null) return;
            chosenLeaf = _leaf;
            // The save button stays off until this leaf's attributes are shown, so an old
            // attribute panel cannot be saved under a new leaf.
            button1.IsEnabled = false;
            attrPanel.Children.Clear();
            label2.Content = _leaf.LeafPath + "  读取属性中...";
            Thread th = new Thread(() =>
            {
                JObject jattrs = null;
                try
                {
                    // Threads that look up the cache wait for each other, so two quick picks of
                    // the same leaf send one request. The network call runs inside the lock, so
                    // other lookups wait for it.
                    lock (LazadaData.categoryAttributesDic)
                    {
                        if (!LazadaData.categoryAttributesDic.TryGetValue(_leaf.LeafId, out jattrs))
                        {
                            jattrs = LazadaAPI.GetCategoryAttributes(_leaf.LeafId);
                            // Only an answer with a "data" array is cached, so a failed answer is
                            // requested again at the next selection.
                            if (jattrs != null && jattrs["data"] is JArray) LazadaData.categoryAttributesDic[_leaf.LeafId] = jattrs;
                        }
                    }
                }
                catch
                {
                }
                // jattrs is still null here if the call threw, and showAttributes reports that as
                // a read failure.
                this.Dispatcher.BeginInvoke(new Action(() => showAttributes(_leaf, jattrs)));
            });
            th.IsBackground = true;
            th.Start();
        }

        //只显示必填的产品属性；SKU属性与发布时自动填写的属性不显示
        private void showAttributes(LeafNode _leaf, JObject _jattrs)
        {
            // A thread for an earlier leaf can finish after the user has moved on; its result is
            // dropped, so only the latest choice fills the panel.
            if (_leaf != chosenLeaf) return;
            if (_jattrs == null || !(_jattrs["data"] is JArray))
            {
                label2.Content = _leaf.LeafPath + "  属性读取失败";
                return;
            }
            foreach (JToken ja in (JArray)_jattrs["data"])
            {
                // Only attributes whose is_mandatory is "1" are shown; an attribute without the
                // flag counts as optional.
                if (ja["is_mandatory"] == null || ja["is_mandatory"].ToString() != "1") continue;
                if (ja["attribute_type"] != null && ja["attribute_type"].ToString() == "sku") continue;
                if (publisherAttributes.Contains(ja["name"].ToString())) continue;
                LadazaSysSkuSelector ls = new LadazaSysSkuSelector((JObject)ja);
                ls.jdata = (JObject)ja;
                // When the attribute has an options array, Tag holds its option names as a list of
                // strings.
                if (ja["options"] is JArray) ls.Tag = ((JArray)ja["options"]).Select(o => o["name"].ToString()).ToList();
                attrPanel.Children.Add(ls);
            }
            label2.Content = _leaf.LeafPath + "  " + _leaf.LeafChineseName;
            button1.IsEnabled = true;
        }

        //保存类目和属性到选中行，类目记入历史
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            if (chosenLeaf == null) return;
            JArray attrs = new JArray();
            // Every child of attrPanel is a selector that showAttributes added, and the foreach
            // cast depends on that.
            foreach (LadazaSysSkuSelector ls in attrPanel.Children)
            {
                // Empty selectors are left out. If none is filled, the text saved is "[]".
                if (string.IsNullOrEmpty(ls.LsValueContent)) continue;
                attrs.Add(new JObject { ["name"] = ls.LsTrueName, ["value"] = ls.LsValueContent.Trim() });
            }
            // The same JSON text goes to every selected row. Example: one filled selector named
            // "brand" with value "X" gives [{"name":"brand","value":"X"}].
            string attrText = JsonConvert.SerializeObject(attrs);
            int saved = 0;
            foreach (DataRow dr in selectedDRL)
            {
                dr["lazadacategoryid"] = chosenLeaf.LeafId;
                dr["lazadaattributs"] = attrText;
                // saved counts only the rows the database update reports as changed; the row in
                // memory is changed either way.
                if (DBoprations.SavePartRowToDBprolist(dr, new string[] { "lazadacategoryid", "lazadaattributs" }) > 0) saved++;
            }
            // Removing and then inserting keeps each leaf once, newest first. Example: history
            // A,B,C with B chosen becomes B,A,C. Entries past the 20th are dropped.
            LazadaData.historyList.RemoveAll(a => a.LeafId == chosenLeaf.LeafId);
            LazadaData.historyList.Insert(0, chosenLeaf);
            if (LazadaData.historyList.Count > 20) LazadaData.historyList.RemoveRange(20, LazadaData.historyList.Count - 20);
            LazadaData.saveHistoryCategory();
            MessageBox.Show(string.Format("已保存{0}行", saved));
            Close();
        }
    }
}
