using System;

namespace ObveNia
{
    /// <summary>
    ///  订单中的一个文件
    /// </summary>
    public class DocModel
    {
        /// <summary>
        ///  文件路径（服务器路径，下载后为本地路径）
        /// </summary>
        public String savePath { get; set; }

        /// <summary>
        ///  下载进度 0 - 100
        /// </summary>
        public int DownProgress { get; set; }

        public String PrinterName { get; set; }

        public String PrintStatus { get; set; }

        /// <summary>
        ///  "1" 单面，其他 双面
        /// </summary>
        public String PageOut { get; set; }

        public int Copies { get; set; }
    }
}
