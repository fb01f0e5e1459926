// TEMPORARY compile scaffold (start path); replaced by the real classes.
using System;
using System.Data;
using System.Data.SQLite;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Newtonsoft.Json.Linq;
namespace DownImg
{
    public partial class App : Application { [STAThread] public static void Main() { } }
    public class BulkInfo
    {
        public int ipbvalue { get; set; }
        public string ibulkstate { get; set; }
        public int ibulkErrowCount { get; set; }
        public string ibulkType { get; set; }
        public bool idisplay { get; set; }
        public bool ilinked { get; set; }
        public bool iIsTongbuIng { get; set; }
        public int iDownedTongbuConut { get; set; }
        public int iAllTongbuConut { get; set; }
    }
    public partial class MainWindow : Window
    {
        public static string lgUserName = "", startupdirx, my1688id, my1688key, hardDiskID, user1688AccessToken, serverEndTime, serverNowTime, serverUrl;
        public static string myOSSdir, myOSSkey, myOSSpwd, myOSSendpoint, myOSSbucketName, myip, myaddress, domeUrl, domeUrl91, domeUrl91rj, endpoint, bucketName, lgUserNameMD5, lgUserPWDMD5, UserType;
        public static BulkInfo bkinfo = new BulkInfo();
        public static tasks Ctasks;
        public static int leftjifen, downImgWaitTime, ServerType;
        public static bool downAllImg, markcolortext, myOSSselected, Author;
        public static object CchooseImg, Cpinfo, CpinfoX, CattachSku;
        public static JObject someKeys;
        public static readonly RoutedEvent NameChangedEvent = EventManager.RegisterRoutedEvent("NameChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(MainWindow));
    }
    public class WidthConverter : IValueConverter
    {
        public object Convert(object v, Type t, object p, CultureInfo c) { return v; }
        public object ConvertBack(object v, Type t, object p, CultureInfo c) { return v; }
    }
    public class HeightConverter : IValueConverter
    {
        public object Convert(object v, Type t, object p, CultureInfo c) { return v; }
        public object ConvertBack(object v, Type t, object p, CultureInfo c) { return v; }
    }
    public static class SQLiteHelper
    {
        public static string ConnectionString;
        public static SQLiteConnection Conn;
        public static void changeConnectionStringStrTo(string f) { }
        public static void resetConnectionStringStr() { }
        public static SQLiteCommand CreateCommand(string sql, params SQLiteParameter[] ps) { throw new NotImplementedException(); }
        public static DataSet ExecuteDataSet(SQLiteCommand c) { throw new NotImplementedException(); }
        public static DataSet ExecuteDataSet(string sql) { throw new NotImplementedException(); }
        public static int ExecuteNonQuery(SQLiteCommand c) { throw new NotImplementedException(); }
        public static int ExecuteNonQuery(string sql) { throw new NotImplementedException(); }
        public static object ExecuteScalar(string sql) { throw new NotImplementedException(); }
        public static string InsertAndReturnID(string sql) { throw new NotImplementedException(); }
    }
    public static class XXTEA2
    {
        public static string Encrypt(string d, string k) { throw new NotImplementedException(); }
        public static string Decrypt(string d, string k) { throw new NotImplementedException(); }
    }
    public static class AppConfigConst
    {
        public static string GetAPIUrl, GetAppCountry, GetAuthor, GetAppCurrCH, GetAppLanguage, GetAppVersionNo, GetUserManage;
    }
    public static class PublicFunctions
    {
        public static string cimgipport;
        public static string CreateRandomCode() { throw new NotImplementedException(); }
        public static string upFirstcharWithoutBlank(string s) { throw new NotImplementedException(); }
        public static JObject WebBackJsonData(JObject d, string m) { throw new NotImplementedException(); }
        public static string GetHardDiskID() { throw new NotImplementedException(); }
        public static string getOtherImgProxyStr(string p) { throw new NotImplementedException(); }
    }
}
