/*
 * Holds Lazada category data in static fields. It fetches the category tree from the API with
 * retries, or reads a cached copy under sysdata that counts as stale after 12 hours. It flattens
 * the tree into leaf entries with readable paths for a category picker, and fills in Chinese names
 * through a database lookup. A list of recently used categories is saved to and reloaded from a
 * JSON file; the file stores only id, name and path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.IO;
using System.Windows;

namespace DownImg
{
    public class LazadaData
    {
        /// <summary>
        /// Root category array that createCategoryQueryList flattens; set elsewhere.
        /// </summary>
        public static JArray Lcategory = null;
        public static JArray recordLcategory = null;
        public static List<LeafNode> list = new List<LeafNode>();     //货品选择分类用
        public static List<LeafNode> historyList = new List<LeafNode>();  //历史记录用


        /// <summary>
        /// Cache keyed by string holding a JObject per key.
        /// </summary>
        public static Dictionary<string, JObject> categoryAttributesDic = new Dictionary<string, JObject>();

        #region 保存历史记录

        /// <summary>
        /// Serializes id, name and path of each history entry; LeafChineseName is not written. An
        /// empty or null list leaves the file untouched.
        /// </summary>
        public static void saveHistoryCategory()
        {
            if (historyList == null) return;
            
            if (historyList.Count < 1) return;
            JArray arr=new JArray();
            foreach(LeafNode _node in historyList)
            {
                JObject obj=new JObject();
                obj.Add("LeafId", _node.LeafId);
                obj.Add("LeafName", _node.LeafName);
                obj.Add("LeafPath", _node.LeafPath);
                arr.Add(obj);
            }

            try
            {
                FileStream fs1 = new FileStream(MainWindow.startupdirx + "\\sysdata\\historycategory.act", FileMode.OpenOrCreate);
                StreamWriter sw1 = new StreamWriter(fs1, System.Text.Encoding.Default);
                // OpenOrCreate does not truncate, so the length is reset to zero here to keep a
                // shorter JSON from leaving old bytes behind.
                fs1.Seek(0, SeekOrigin.Begin);
                fs1.SetLength(0);
                sw1.Write(JsonConvert.SerializeObject(arr));
                sw1.Flush();
                sw1.Close();
                fs1.Close();
            }
            catch
            {
 
            }
        }
        #endregion
        #region 读取历史记录

        /// <summary>
        /// Appends the entries from the file to historyList without clearing it first, so a second
        /// call duplicates them. A missing file or bad JSON leaves the list unchanged.
        /// </summary>
        public static void  readHistoryCategory()
        {
            if (!System.IO.File.Exists(MainWindow.startupdirx + "\\sysdata\\historycategory.act")) return;
            try
            {
                FileStream fs2 = new FileStream(MainWindow.startupdirx + "\\sysdata\\historycategory.act", FileMode.OpenOrCreate);
                StreamReader sr2 = new StreamReader(fs2, System.Text.Encoding.Default);
                string line2 = sr2.ReadToEnd().Trim();
                sr2.Close();
                fs2.Close();
                if (line2.Length > 0)
                {
                    if (historyList == null) historyList = new List<LeafNode>();
                    JArray arr = (JArray)JsonConvert.DeserializeObject(line2);
                    foreach (JToken _node in arr)
                    {
                        historyList.Add(new LeafNode() { LeafId = _node["LeafId"].ToString(), LeafName = _node["LeafName"].ToString(), LeafPath = _node["LeafPath"].ToString() });
                    }
                }
                else
                {
                    return;
                }
            }
            catch
            {

            }
        }
        #endregion



        #region 转换 LAZADA 的 所有category 树状结构  找出 所有LEAF  为了 用户快速挑选 category下拉框

        /// <summary>
        /// Rebuilds list from scratch by walking each root. An exception anywhere in one root's
        /// subtree stops that root's walk, and the loop continues with the next root.
        /// </summary>
        public static void createCategoryQueryList()
        {

            if (Lcategory == null) return;

            if (Lcategory.Count < 1) return;
            list.Clear();
            for (int i = 0; i < Lcategory.Count; i++)
            {
                JToken _one = Lcategory[i];
                try
                {
                    createCategoryQueryList(_one, "");
                }
                catch
                { 
                
                }
            }

        }


        //找出 LASAZ 所有CATEGORY NODE
        public static void createCategoryQueryList(JToken _oneNode, string _parentPath)
        {
            if (_oneNode == null) return;
            // A node with a name and a non-empty children array counts as a branch; anything else
            // is tested as a leaf. In that case a missing "leaf" key makes the bool cast throw.
            if (_oneNode["children"] != null && _oneNode["children"].HasValues && _oneNode["name"] != null)
            {
                JArray _children = (JArray)_oneNode["children"];
                string _curName = _oneNode["name"].ToString();
                // Paths join names with " >> ", for example "Electronics >> Audio". The first
                // level gets no separator.
                string _oldParentPath = string.IsNullOrEmpty(_parentPath) ? _curName : _parentPath + " >> " + _curName;
                for (int i = 0; i < _children.Count; i++)
                {
                    createCategoryQueryList(_children[i], _oldParentPath);
                }
            }
            else
            {
                if ((bool)_oneNode["leaf"])
                {
                    if (_oneNode["name"] != null && _oneNode["category_id"] != null)
                    {
                        string cnameOne = _oneNode["name"].ToString();
                        // LeafName is lowercased, presumably for matching, while LeafPath keeps
                        // the original case. A leaf at the root gets a path starting with " >> "
                        // because the parent path is empty.
                        list.Add(new LeafNode() { LeafId = _oneNode["category_id"].ToString(), LeafName = cnameOne.ToLower(), LeafPath = _parentPath + " >> " + cnameOne, LeafChineseName = _oneNode["chinesename"] == null ? "" : _oneNode["chinesename"].ToString() });
                    }
                }
            }

        }

        #endregion




        #region 判断分类树是否可用
        /// <summary>
        /// Makes up to three attempts, retrying only when the response or its "data" is null. An
        /// exception returns null at once without retrying. Nothing is written to disk here.
        /// </summary>
        public static JArray GetCategoryFromNetAndSave()
        {
            int _maxn = 0;
            while (_maxn < 3)
            {
                try
                {
                    JObject _re = LazadaAPI.GetCategory();
                    if (_re != null)
                    {
                        if (_re["data"] != null)
                        {
                            return (JArray)_re["data"];
                        }
                    }
                }
                catch
                {
                    return null;
                }
                _maxn++;
            }
            return null;

        }


        //设置类别中文
        public static JObject SetCategoryfy(JObject jresp)
        {
            // Goes through the typed classes so that the recursive walk can set chinesename, then
            // serializes back to a JObject; fields absent from LazadaCateRes are lost in the round
            // trip.
            LazadaCateRes _res = JsonConvert.DeserializeObject<LazadaCateRes>(jresp.ToString());


            foreach(LazadaCate _cate in _res.data)
            {
                _cate.chinesename = DBoprations.GetChinesCate(_cate.name);
                if (_cate.children != null)
                {
                    SetCategoryfyList(_cate);
                }
            }

            string _resStr = JsonConvert.SerializeObject(_res);
            return (JObject)JsonConvert.DeserializeObject(_resStr);
        }


        /// <summary>
        /// Recurses depth-first through children, looking up each node's Chinese name by its
        /// English name.
        /// </summary>
        public static void SetCategoryfyList(LazadaCate cates)
        {
            foreach (LazadaCate _cate in cates.children)
            {
                _cate.chinesename = DBoprations.GetChinesCate(_cate.name);
                if (_cate.children != null)
                {
                    SetCategoryfyList(_cate);
                }
            }
        }

        /// <summary>
        /// Returns null when there is no fresh cache file, the JSON has no "data", or the cast
        /// fails. Callers can then fall back to the network.
        /// </summary>
        public static JArray GetCategoryFromLocal()
        {
            try
            {
                JObject _oo = readCategoryTree();
                if (_oo == null) return null;
                if (_oo["data"] == null) return null;
                return (JArray)_oo["data"];
            }
            catch
            {
                return null;
            }
        }
        #endregion

        #region 读取分类树缓存
        public static JObject readCategoryTree()
        {
            if (!System.IO.File.Exists(MainWindow.startupdirx + "\\sysdata\\categorytree.act")) return null;
            try
            {
                System.IO.FileInfo _fi = new System.IO.FileInfo(MainWindow.startupdirx + "\\sysdata\\categorytree.act");
                DateTime _modifyTime = _fi.LastWriteTime;
                // The cache counts as stale when its last write is more than 12 hours before now;
                // a stale file is ignored, not deleted.
                DateTime _nowTime = DateTime.Now.AddHours(-12);
                if (_nowTime.CompareTo(_modifyTime) > 0)
                {
                    return null;
                }

                FileStream fs2 = new FileStream(MainWindow.startupdirx + "\\sysdata\\categorytree.act", FileMode.OpenOrCreate);
                StreamReader sr2 = new StreamReader(fs2, System.Text.Encoding.Default);
                string line2 = sr2.ReadToEnd().Trim();
                sr2.Close();
                fs2.Close();
                if (line2.Length > 0)
                {
                    return (JObject)JsonConvert.DeserializeObject(line2);
                }
                else
                {
                    return null;
                }
            }
            catch
            {
                return null;
            }
        }


        /// <summary>
        /// Skips writing when the object or its "data" is null, so a failed fetch never overwrites
        /// a good cache.
        /// </summary>
        public static void saveCategoryTree(JObject _jct)
        {
            if (_jct == null) return;
            if (_jct["data"] == null) return;
            try
            {
                FileStream fs1 = new FileStream(MainWindow.startupdirx + "\\sysdata\\categorytree.act", FileMode.OpenOrCreate);
                StreamWriter sw1 = new StreamWriter(fs1, System.Text.Encoding.Default);
                fs1.Seek(0, SeekOrigin.Begin);
                fs1.SetLength(0);
                sw1.Write(JsonConvert.SerializeObject(_jct));
                sw1.Flush();
                sw1.Close();
                fs1.Close();
            }
            catch
            {
            }
            
        }

        #endregion
    }

    public class LeafNode
    {
        public string LeafId { get; set; }
        public string LeafName { get; set; }

        //中文名
        public string LeafChineseName { get; set; }

        public string LeafPath { get; set; }

    }


    public class LazadaCateRes
    {
        public string code { get; set; }
        public string request_id { get; set; }
        public List<LazadaCate> data { get; set; }
    }

    public class LazadaCate
    {
        public bool var { get; set; }
        public string name { get; set; }
        public bool leaf { get; set; }
        public int category_id { get; set; }
        public string chinesename { get; set; }

        public List<LazadaCate> children { get; set; }
    }
}
