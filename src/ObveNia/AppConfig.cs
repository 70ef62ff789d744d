using System;
using System.Configuration;
using System.IO;

namespace ObveNia
{
    public class AppConfig
    {
        /// <summary>
        ///  程序目录：login.txt 和 下载的文件 保存在这里
        /// </summary>
        public static String CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\');

        /// <summary>
        ///  文件服务器地址，配置文件 appSettings 的 FileServerUrl
        /// </summary>
        static String FileServerUrl = (ConfigurationManager.AppSettings["FileServerUrl"] ?? "").TrimEnd('/');

        /// <summary>
        ///  服务器上的文件路径 转换为 文件服务器上的URL
        /// </summary>
        public static String getServerFile2UrlPath(String path)
        {
            return FileServerUrl + "/" + path.Replace('\\', '/').TrimStart('/');
        }

        /// <summary>
        ///  文件服务器上的URL 转换为 本地路径，其他路径不变
        /// </summary>
        public static String getUrlPath2LocalPath(String url)
        {
            if (FileServerUrl == "" || !url.StartsWith(FileServerUrl + "/"))
            {
                return url;
            }
            return Path.Combine(CurrentDirectory, url.Substring(FileServerUrl.Length + 1));
        }
    }
}
