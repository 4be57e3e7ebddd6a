/*
 * Returns the appSettings value stored under a key, or null when the key is absent.
 */
using System.Configuration;

namespace tgus2docx
{
    /// <summary>
    /// 設定ファイル（appSettings）の読込
    /// </summary>
    static class Config
    {
        public static string Get(string key)
        {
            return ConfigurationManager.AppSettings[key];
        }
    }
}
