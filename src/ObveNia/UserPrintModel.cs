/*
 * An order as it passes between the database layer, the main window's order grid and the print
 * manager; PrintFiles holds its documents, each downloaded and printed on its own.
 */
using System;
using System.Collections.Generic;

namespace ObveNia
{
    /// <summary>
    ///  打印订单
    /// </summary>
    public class UserPrintModel
    {
        public String Code { get; set; }

        public String Name { get; set; }

        public String Phone { get; set; }

        public String Address { get; set; }

        public String Cur_status { get; set; }

        public String Pay_status { get; set; }

        public String Note { get; set; }

        public DateTime Time { get; set; }

        public float Fee { get; set; }

        public float PostFee { get; set; }

        public List<DocModel> PrintFiles { get; set; }
    }
}
