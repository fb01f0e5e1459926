// TEMPORARY compile scaffold (Lazada); replaced by the real classes.
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using Newtonsoft.Json.Linq;
namespace DownImg
{
    public class ResendLinkRecord { public ResendLinkRecord(string n) { } public bool StartSend() { throw new NotImplementedException(); } }
    public static class TongbuClient
    {
        public static string GetCanTongbuCount() { throw new NotImplementedException(); }
        public static JObject GetTongbuLinks() { throw new NotImplementedException(); }
        public static JObject ConfirmTongbuPos(string e) { throw new NotImplementedException(); }
    }
    public static class ImageInfoHelper { public static string GetImageInfo(string u) { throw new NotImplementedException(); } }
    public class SetCategory : Window { public SetCategory(List<DataRow> r) { } }
    public class batchXg : Window { public batchXg(List<DataRow> r) { } }
    public static partial class XVVbF0 { public static JObject So0PD6gkLC(string x) { throw new NotImplementedException(); } }
}
