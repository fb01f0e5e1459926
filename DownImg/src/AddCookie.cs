/*
 * Loads one app setting once into a static field, using "" when the key is missing.
 */
using System.Configuration;

namespace DownImg
{
    //访问1688页面时带的cookie，来自设置 My1688Cookie
    public static class AddCookie
    {
        public static string my1688cookie = ConfigurationManager.AppSettings["My1688Cookie"] ?? "";
    }
}
