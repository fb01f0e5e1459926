// TEMPORARY compile scaffold (collecting tasks); replaced by the real classes.
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows;
namespace DownImg
{
    public static class StartNewTask
    {
        public static string saveFolder;
        public static int waitDownImgCount;
        public static string[] checkLinktype(string l) { throw new NotImplementedException(); }
        public static void startOneLink(object dr) { throw new NotImplementedException(); }
    }
    public static class ConvertImage
    {
        public static void cutImg(string d, bool a, bool b) { throw new NotImplementedException(); }
        public static void AdjustToLarger(string d) { throw new NotImplementedException(); }
        public static Bitmap MergerImg(int w, int c, int r, Image[] i) { throw new NotImplementedException(); }
        public static string CreateRandomCode() { throw new NotImplementedException(); }
        public static string convertToZaitu(string p) { throw new NotImplementedException(); }
    }
    class MyWebClient : WebClientWithOutTime { }
    class DownAContentImg { public string webpath, filepath; public int index; public DownAContentImg(string w, string f, int i) { } }
    public static class ColorMatch
    {
        public static string syscolor = "";
        public static string getENcolor3(string c, List<string> a) { throw new NotImplementedException(); }
    }
    public static class AddCookie { public static string my1688cookie = ""; }
    public static partial class XWFSHY
    {
        public static string BaiduFY(string t, string f, string to, bool b) { throw new NotImplementedException(); }
        public static string xHqWMKLNQg(string t, string f, string to) { throw new NotImplementedException(); }
        public static string uLhWzFtvBA() { throw new NotImplementedException(); }
        public static string aci6DvmQTO(int c) { throw new NotImplementedException(); }
        public static string C9tWsVviXK(string[] k, int n) { throw new NotImplementedException(); }
        public static string ATjWj6oy0m(string s) { throw new NotImplementedException(); }
        public static string[] XG6WapF8Cf(string[] s) { throw new NotImplementedException(); }
    }
    public class tagsTable : Window { public static DataTable tagsTables; }
}
