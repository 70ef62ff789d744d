using System;
using System.Collections.Generic;
using System.Windows.Interop;

namespace ObveNia
{
    /// <summary>
    /// PrintManager compares getPrintingCount to choose a printer. addFile returns whether the item
    /// was queued.
    /// </summary>
    interface IPrinter
    {
        int getPrintingCount();
        int getPrintedCount();
        bool addFile(Object model);
    }

    /// <summary>
    /// file is the DocModel. status is a boxed bool, true meaning printed; implementers unbox it
    /// with a cast, so any other type throws.
    /// </summary>
    interface IPrinterNotify
    {
        int PrintNotify(Object file, Object status);
    }

    /// <summary>
    /// The login window treats Login as successful only when it returns the same email that was
    /// sent.
    /// </summary>
    public interface IprintDB
    {
        bool addPrintOrder(UserPrintModel model);
        bool delPrintOrder(UserPrintModel model);
        bool sellerProcOrder(UserPrintModel model);
        bool updatePayStatus();
        List<UserPrintModel> getPrintOrderList(UserPrintModel model);
        float getPrintPrice(String pageout);
        float getPostFee(float p);

        /// <summary>
        ///  1 ---- 根据key  返回值
        ///  2 ---- 直接返回数据库上 web_config表 根据key 返回的值
        /// <param name="key">key</param>
        /// </summary>
        String getWebConfig(String key);


        /// <summary>
        ///  1 ---- 保存到数据库WEB_CONFIG表上
        ///  2 ---- 增加或者修改WEB_CONFIG 表上的key value
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// </summary>
        bool setWebConfig(String key, String value);

        /// <summary>
        ///  1 ---- 返回DataSet 数据集
        ///  2 ---- 可以在DataSet 数据集上面进行 查找
        ///  3 ---- 直接 用datagrid
       /// </summary>
        System.Data.DataSet getPrintOrderDataSet(UserPrintModel model);

        /// <summary>
        ///  1 ---- 获取已经分配的打印任务
        /// <param name="model">PrintSellerModel model</param>
        /// </summary>
        List<UserPrintModel> getAllocatePrintOrder(PrintSellerModel model);

        /// <summary>
        ///  1 ---- 获取历史的打印任务
        /// <param name="model">PrintSellerModel model</param>
        /// </summary>
        List<UserPrintModel> getAllocateHistoryPrintOrder(PrintSellerModel model);

        //------ login
        String Login(PrintSellerModel model);


        //------ manual finish print
        bool completeAllocatePrintOrder(PrintSellerModel model);

        bool deleteAllocatePrintOrder(PrintSellerModel mPrintSeller);
    }
}
