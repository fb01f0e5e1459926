using System;
using System.IO;
using System.Text;
using System.Windows;

namespace DownImg
{
    /// <summary>
    /// Start: folders, the database chosen by daoyu, the login dialog, then the main window.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            // gb2312 (SomeAuthorize's AE token calls) needs the code-pages provider on .NET 10
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            Directory.CreateDirectory(dir + "sysdata");
            Directory.CreateDirectory(dir + "data");
            // daoyu writes the imported database's path here; userlogin already reads the database.
            string daoyuFile = dir + "sysdata\\daoyupath.act";
            if (File.Exists(daoyuFile))
            {
                string dbPath = File.ReadAllText(daoyuFile).Trim();
                if (File.Exists(dbPath)) SQLiteHelper.changeConnectionStringStrTo(dbPath);
            }
            // userlogin sets DialogResult, so the login must be modal; OnExplicitShutdown keeps the
            // program alive when it closes.
            if (new LoginWindow().ShowDialog() == true)
            {
                // The MainWindow constructor makes itself Application.Current.MainWindow.
                MainWindow mw = new MainWindow();
                ShutdownMode = ShutdownMode.OnMainWindowClose;
                mw.Show();
            }
            else
            {
                Shutdown();
            }
        }
    }
}
