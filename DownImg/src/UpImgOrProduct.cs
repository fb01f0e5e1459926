/*
 * Collects the local image files that still need uploading for one product row. It first reads
 * comma-separated paths from the pnewimgsurl column, then reads each leftimages array in the JSON
 * held in lazadaskuimages. Entries that start with "http" are skipped as remote links. Only paths
 * that exist on disk are kept, each once, in the order first seen. Any exception ends the scan,
 * and the paths gathered up to that point are returned.
 */
using Lazop.Api;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace DownImg
{
    static class UpImgOrProduct
    {
        public static List<string> GetNeedUpImgListByRow(System.Data.DataRow cupDR) {
        
            List<string> needUpImglist = new List<string>();

            try
            {
                // A value of 8 characters or fewer is treated as holding no usable path, so an
                // empty or very short column skips the split entirely.
                if (cupDR["pnewimgsurl"].ToString().Length > 8)
                {
                    string[] vnewimagessList = cupDR["pnewimgsurl"].ToString().Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    if (vnewimagessList.Length > 0)
                    {
                        foreach (string wk in vnewimagessList)
                        {
                            if (wk.Trim().Length > 0)
                            {
                                //2017-1-22 修复怼链接问题
                                string localimgfullname_aaa = wk.Trim();
                                // The prefix test is case-sensitive, so an entry such as "HTTP..."
                                // falls through and is kept only if File.Exists reports it as a
                                // file.
                                if (localimgfullname_aaa.StartsWith("http"))
                                {
                                    //这里不要怼链接
                                }
                                else {
                                    //是文件时
                                    if (File.Exists(localimgfullname_aaa))
                                    {
                                        // The linear, case-sensitive Contains check keeps the list
                                        // free of duplicates, including paths repeated across both
                                        // columns.
                                        if (!needUpImglist.Contains(localimgfullname_aaa))
                                        {
                                            needUpImglist.Add(localimgfullname_aaa);
                                        }
                                    }
                                    else {
                                        //是http链接或某种长文本了
                                    }
                                }
                            }
                        }
                    }
                }
                // A DBNull column turns into an empty string through ToString, so a missing SKU
                // image value also returns only the paths from the first column.
                if (string.IsNullOrEmpty(cupDR["lazadaskuimages"].ToString())) { return needUpImglist; }
                // The cast expects a top-level JSON array. An object or malformed text throws into
                // the catch below, which returns the paths collected from pnewimgsurl.
                JArray pAeLocalSkuImages = (JArray)(JsonConvert.DeserializeObject(cupDR["lazadaskuimages"].ToString()));
                /*
                [{"showname":"款式","stylecode":"6XFDkTva","leftimages":["D:\\24888口袋汽车空气净化器车载香水座车内高档空气清新剂去除异味\\9.jpg"],"mainimage":"http://img.alibaba.com/img/pb/415/367/125/125367415_543.jpg"}]
                */
                foreach (JToken wb in pAeLocalSkuImages)
                {
                    // SKU entries with no leftimages key, or with an empty array, are skipped. The
                    // mainimage value is never read here.
                    if (wb["leftimages"] != null && wb["leftimages"].HasValues)
                    {
                        foreach (JToken wbc in (JArray)wb["leftimages"])
                        {
                            //2017-1-22 修复怼链接问题
                            string localimgfullname_aaa = ((string)wbc).Trim();
                            if (localimgfullname_aaa.StartsWith("http"))
                            {
                                //这里不要怼链接
                            }
                            else
                            {
                                //是文件时
                                if (File.Exists(localimgfullname_aaa))
                                {
                                    if (!needUpImglist.Contains(localimgfullname_aaa))
                                    {
                                        needUpImglist.Add(localimgfullname_aaa);
                                    }
                                }
                                else
                                {
                                    //是http链接或某种长文本了
                                }
                            }
                        }
                    }
                }

            }
            catch {
            }

            // The result is never null, and it is empty when nothing qualifies or the first step
            // throws.
            return needUpImglist;
        }

 
    }
}
