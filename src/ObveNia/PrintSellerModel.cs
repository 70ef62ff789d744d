using System;

namespace ObveNia
{
    /// <summary>
    ///  打印店铺登录
    /// </summary>
    public class PrintSellerModel
    {
        public String Email { get; set; }

        public String Pwd { get; set; }

        /// <summary>
        ///  要完成/拒绝的订单编号
        /// </summary>
        public String Code { get; set; }

        /// <summary>
        ///  历史订单 开始时间
        /// </summary>
        public DateTime Stime { get; set; }

        /// <summary>
        ///  历史订单 结束时间
        /// </summary>
        public DateTime Etime { get; set; }
    }
}
