/*
 * Plain data holder describing one printer for display: its name, its pending and printed counts,
 * and an enabled flag.
 */
using System;

namespace ObveNia
{
    public class PrinterModel
    {
        public String Name
        {
            get ;
            set ;
        }
        /// <summary>
        ///  需要打印 的 数量
        /// </summary>
        /// 

        public int PrintingCount
        {
            get ;
            set ;
        }

        /// <summary>
        ///  已经打印 的 数量
        /// </summary>
        /// 
        public int PrintedCount
        {
            get;
            set;
        }


        public Boolean Enable
        {
            get;set;
        }

        /// <summary>
        /// New entries start disabled with both counts at zero; PrintManager creates them this way
        /// for each newly seen installed printer.
        /// </summary>
        public PrinterModel()
        {
            this.PrintingCount = 0;
            this.PrintedCount = 0;
            this.Enable = false;
        }
    }
}
