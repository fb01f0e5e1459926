/*
 * Window that manages authorization and album choice for an image-upload service. It loads saved
 * credentials from sysdata\aeauth.act under the program folder, opens the authorization page in
 * the browser, and exchanges a pasted code for tokens. It then lists albums so one can be picked
 * as the upload target. The shared jAeKeys object carries the app key, secret, redirect URI, code,
 * tokens and album id between every handler, and UpIMG.saveAppKeys persists it. Album listing
 * retries once with a refreshed access token before reporting that authorization has lapsed. The
 * expected order is: button1 opens the link and enables button2, and button2 submits the code,
 * saves the keys and fills the album list.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.IO;

using Microsoft.Win32;
using System.Web;


namespace DownImg
{
    /// <summary>
    /// upImgSetting.xaml 的交互逻辑
    /// </summary>
    public partial class upImgSetting : Window
    {

        /// <summary>
        /// Starts empty and is replaced either by the saved file's JSON or by the fields button1
        /// sets, so every handler reads the same instance.
        /// </summary>
        private JObject jAeKeys = new JObject();
        /// <summary>
        /// Reused for the link, token and refresh calls, while displaySelectAlbum makes its own
        /// instance for its retry.
        /// </summary>
        private SomeAuthorize aeAuth = new SomeAuthorize();
        public upImgSetting()
        {
            InitializeComponent();
            displayData();
        }

        private void displayData() {
            try
            {
                // OpenOrCreate creates an empty file on first run, so an absent file reads as
                // empty text and the length test below skips loading.
                FileStream fs3 = new FileStream(System.AppDomain.CurrentDomain.BaseDirectory + "sysdata\\aeauth.act", FileMode.OpenOrCreate);
                StreamReader sr3 = new StreamReader(fs3, Encoding.Default);
                string lastazaspacekeys = sr3.ReadToEnd().Trim();
                sr3.Close();
                fs3.Close();
                if (lastazaspacekeys.Length > 5)
                {
                    jAeKeys = (JObject)JsonConvert.DeserializeObject(lastazaspacekeys);
                    // The code box is filled only when all five fields are non-empty. A missing
                    // key gives a null token, so ToString throws and the catch shows the
                    // re-authorize message.
                    if (jAeKeys["appkey"].ToString().Length > 0 && jAeKeys["appseceret"].ToString().Length > 0 && jAeKeys["redirecturi"].ToString().Length > 0
                        && jAeKeys["accesstoken"].ToString().Length > 0 && jAeKeys["refreshtoken"].ToString().Length > 0)
                    {
                        this.textBox1.Text = jAeKeys["authcode"].ToString(); 

                    }
                    // Runs even when the completeness check fails, so partial saved keys still go
                    // through the list-then-refresh path.
                    displaySelectAlbum();
                }
            }
            catch {
                textBlock7.Text = "授权失效,请重新授权";
            }
        }

        /// <summary>
        /// 点击授权
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            // Every field is reset, which discards earlier tokens and the chosen album before the
            // link is built from the key, secret and redirect URI.
            jAeKeys["spacetype"] = "";
            jAeKeys["appkey"] = "YOUR_APP_KEY";
            jAeKeys["appseceret"] = "YOUR_APP_SECRET";
            jAeKeys["redirecturi"] = "http://zalbefen.com/";
            jAeKeys["authcode"] = "";
            jAeKeys["accesstoken"] = "";
            jAeKeys["refreshtoken"] = "";
            jAeKeys["albumid"] = "";

            string authurl = aeAuth.AEgetAuthLink(jAeKeys);
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(authurl) { UseShellExecute = true });
            this.button2.IsEnabled = true;
        }

        /// <summary>
        /// 点击确认编码
        /// </summary>
        private void button2_Click(object sender, RoutedEventArgs e)
        {
            if (this.textBox1.Text.Trim().Length < 1) { 
                textBlock7.Text = "请输入授权码";return;
            }
            jAeKeys["authcode"] = this.textBox1.Text.Trim();
            try
            {
                // A code exchange is followed at once by a refresh. The refreshed access token
                // overwrites the first one, while the refresh token from the exchange is kept.
                // Either call failing returns without saving.
                JObject reauthjo = aeAuth.AEgetToken(jAeKeys);
                jAeKeys["accesstoken"] = reauthjo["access_token"];
                jAeKeys["refreshtoken"] = reauthjo["refresh_token"];
                JObject reauthjo2 = aeAuth.AEgetReToken(jAeKeys);
                jAeKeys["accesstoken"] = reauthjo2["access_token"];
            }
            catch {
                textBlock7.Text = "无效的授权码,请更改或重新获取授权码"; return;
            }
            // Saving before listing albums keeps the new tokens on disk even if the album lookup
            // then fails.
            UpIMG.saveAppKeys(jAeKeys);
            displaySelectAlbum();
            
        }

        public void displaySelectAlbum() {
            // 显示可选相册
            Dictionary<string,string> albumdic = new Dictionary<string,string>();
            try
            {
                albumdic = UpIMG.AEgetAlbumList(jAeKeys); this.textBlock8.Text = "授权有效";
            }
            catch
            {
                try
                {
                    SomeAuthorize reaeAuth = new SomeAuthorize();
                    JObject reauthjo = reaeAuth.AEgetReToken(jAeKeys);
                    jAeKeys["accesstoken"] = reauthjo["access_token"];
                    // The refreshed token is saved before the second attempt, so it persists even
                    // if that listing also throws.
                    UpIMG.saveAppKeys(jAeKeys);
                    albumdic = UpIMG.AEgetAlbumList(jAeKeys);
                    this.textBlock8.Text = "授权有效";
                }
                catch
                {
                    textBlock7.Text = "授权失效,请重新授权"; return;
                }
            }
            if (albumdic != null)
            {
                this.comboBox1.ItemsSource = albumdic;
                this.comboBox1.SelectedValuePath = "Key";
                this.comboBox1.DisplayMemberPath = "Value";
                foreach (KeyValuePair<string, string> wk in this.comboBox1.Items)
                {
                    // The saved album is restored by matching its key, and the loop stops at the
                    // first match.
                    if (wk.Key == jAeKeys["albumid"].ToString())
                    {
                        this.comboBox1.SelectedItem = wk; break;
                    }
                }
                // When the saved id is absent or empty, the first album is selected and written
                // back, so a later save stores a real id. An empty list leaves albumid unchanged.
                if (this.comboBox1.SelectedItem == null)
                {
                    if (this.comboBox1.Items.Count > 0)
                    {
                        this.comboBox1.SelectedIndex = 0;
                        jAeKeys["albumid"] = this.comboBox1.SelectedValue.ToString();
                    }
                }
            }
            else
            {
                textBlock7.Text = "没有可选相册，可在网页上新建一个，然后刷新下";
            }
        }

        private void button4_Click(object sender, RoutedEventArgs e)
        {
            // Writes the whole jAeKeys object, including any albumid set through the combo box.
            if (jAeKeys != null) UpIMG.saveAppKeys(jAeKeys);
        }

        private void comboBox1x_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // SelectedValue is null when the selection is cleared, for example at index -1.
                // ToString then throws, and albumid keeps its previous value.
                jAeKeys["albumid"] = this.comboBox1.SelectedValue.ToString();
            }
            catch { }
        }
        /// <summary>
        /// 点击相册刷新
        /// </summary>
        private void button3_Click(object sender, RoutedEventArgs e)
        {
            // Clearing the selection first means the match loop starts from nothing selected, so
            // the first-album fallback applies only when the saved id is not found.
            this.comboBox1.SelectedIndex = -1;
            if (jAeKeys != null)
            {
                try
                {
                    displaySelectAlbum();
                }
                catch { }
            }
        }
    }
}
