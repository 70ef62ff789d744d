/*
 * Stores and reads print orders, print-shop logins and key/value settings through MySQL stored
 * procedures, served from one lazily created instance. Each database method builds a
 * stored-procedure command, fills its named input parameters from a model, and runs it while
 * holding a lock on the class's Type object. Most methods catch every exception and report failure
 * as false or null rather than throwing. Each order read first calls updatePayStatus, then fills a
 * DataSet table named "content" and maps each row to a UserPrintModel with the getDataRow helpers,
 * decoding PrintFiles from JSON. getPrintPrice and getPostFee take their numbers from the config
 * table through getWebConfig and fall back to built-in values.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using MySql.Data.MySqlClient;

namespace ObveNia
{
    /// <summary>
    /// The only instance state is the DataSource connection string. Every method opens its own
    /// connection, so no connection stays open between calls.
    /// </summary>
    public class PPprintDB : IprintDB
    {

        /// <summary>
        /// Holds the instance that getInstance creates. It stays null until the first getInstance
        /// call.
        /// </summary>
        public static IprintDB printDB;

        /// <summary>
        /// Creates the instance on the first call and returns that same object on every later call.
        /// The constructor is private, so outside code can get an instance only through this
        /// method.
        /// </summary>
        public static IprintDB getInstance()
        {

            if (printDB == null)
            {
                printDB = new PPprintDB();
            }

            return printDB;
        }

        // 配置文件 connectionStrings 的 PPprintDB 优先
        private string DataSource = System.Configuration.ConfigurationManager.ConnectionStrings["PPprintDB"]?.ConnectionString ?? "server=203.0.113.10;uid=<db_user>;pwd='<db_password>';database=<db_name>;Charset=utf8;";

        /// <summary>
        /// Because the constructor is private, the DataSource initializer runs once, when
        /// getInstance builds the instance. Connection-string changes made after that are not
        /// picked up.
        /// </summary>
        private PPprintDB()
        {
        }

        /// <summary>
        /// Sends every field of the order, including note and the file list, to pp_addPrintOrder.
        /// Returns true whenever the call finishes without an exception, whatever the procedure
        /// did. Any connection, procedure or serialization error returns false.
        /// </summary>
        public bool addPrintOrder(UserPrintModel model)
        {
            try
            {
                // Every database method in this class locks the same Type object. Within one
                // process only one of these database calls runs at a time.
                lock (typeof(ObveNia.PPprintDB))
                using (MySqlConnection _conn = new MySqlConnection(DataSource))
                {
                    MySqlCommand _comm = new MySqlCommand("pp_addPrintOrder", _conn);
                    _comm.CommandType = CommandType.StoredProcedure;
                    // 订单编号
                    _comm.Parameters.Add("code", MySqlDbType.VarChar).Direction = ParameterDirection.Input;
                    _comm.Parameters["code"].Value = model.Code;
                    // 客户姓名
                    _comm.Parameters.Add("name", MySqlDbType.VarChar).Direction = ParameterDirection.Input;
                    _comm.Parameters["name"].Value = model.Name;
                    // 客户电话
                    _comm.Parameters.Add("phone", MySqlDbType.VarChar).Direction = ParameterDirection.Input;
                    _comm.Parameters["phone"].Value = model.Phone;
                    // 客户地址
                    _comm.Parameters.Add("address", MySqlDbType.VarChar).Direction = ParameterDirection.Input;
                    _comm.Parameters["address"].Value = model.Address;
                    // 当前订单状态
                    _comm.Parameters.Add("cur_status", MySqlDbType.VarChar).Direction = ParameterDirection.Input;
                    _comm.Parameters["cur_status"].Value = model.Cur_status;
                    // 当前支付状态
                    _comm.Parameters.Add("pay_status", MySqlDbType.VarChar).Direction = ParameterDirection.Input;
                    _comm.Parameters["pay_status"].Value = model.Pay_status;
                    // 备注
                    _comm.Parameters.Add("note", MySqlDbType.VarChar).Direction = ParameterDirection.Input;
                    _comm.Parameters["note"].Value = model.Note;
                    // 文件列表
                    _comm.Parameters.Add("printfiles", MySqlDbType.VarChar).Direction = ParameterDirection.Input;
                    // The file list is stored as a JSON string in a VarChar parameter. The list
                    // readers decode it with DeserializeJsonToList<DocModel>, so the two formats
                    // must stay matched.
                    _comm.Parameters["printfiles"].Value = JsonHelper.SerializeObject(model.PrintFiles);
                    // 订单费用
                    _comm.Parameters.Add("fee", MySqlDbType.Float).Direction = ParameterDirection.Input;
                    _comm.Parameters["fee"].Value = model.Fee;
                    // 订单运费
                    _comm.Parameters.Add("postfee", MySqlDbType.Float).Direction = ParameterDirection.Input;
                    _comm.Parameters["postfee"].Value = model.PostFee;
                    // The connection is opened only after all parameters are set. The using block
                    // disposes the connection even when ExecuteNonQuery throws.
                    _conn.Open();
                    _comm.ExecuteNonQuery();
                    _conn.Close();
                    return true;
                }
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        public bool delPrintOrder(UserPrintModel model)
        {
            try
            {
                // Finds the matching orders through getPrintOrderList, which also runs
                // updatePayStatus. If that read fails and returns null, the foreach throws, and
                // the catch turns this into false.
                List<UserPrintModel> models = getPrintOrderList(model);

                // Only files on disk are removed here; this method sends no delete command to the
                // database. If one File.Delete fails partway, files deleted earlier stay gone and
                // the method returns false.
                foreach(UserPrintModel model0 in models)
                {
                    foreach(DocModel doc in model0.PrintFiles)
                    {
                        // The match is a substring test, not an extension test. "a.docx" contains
                        // ".doc" and is deleted; "a.png" is kept.
                        if(doc.savePath.Contains(".doc") || doc.savePath.Contains(".pdf"))
                        {
                            // File.Delete does not throw when the file is already missing, so a
                            // second run over the same order still returns true.
                            File.Delete(doc.savePath);
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {

            }
            return false;
        }

        // 卖家接受/拒绝订单
        public bool sellerProcOrder(UserPrintModel model)
        {
            // Sends pp_updatePrintStatus the order code, contact fields, both statuses and both
            // fees, but not note or the file list. Returns true if the procedure ran, even when it
            // matched no order.
            try
            {
                lock (typeof(ObveNia.PPprintDB))
                using (MySqlConnection _conn = new MySqlConnection(DataSource))
                {
                    MySqlCommand _comm = new MySqlCommand("pp_updatePrintStatus", _conn);
                    _comm.CommandType = CommandType.StoredProcedure;
                    // 订单编号
                    _comm.Parameters.Add("code", MySqlDbType.VarChar).Direction = ParameterDirection.Input;
                    _comm.Parameters["code"].Value = model.Code;
                    // 客户姓名
                    _comm.Parameters.Add("name", MySqlDbType.VarChar).Direction = ParameterDirection.Input;
                    _comm.Parameters["name"].Value = model.Name;
                    // 客户电话
                    _comm.Parameters.Add("phone", MySqlDbType.VarChar).Direction = ParameterDirection.Input;
                    _comm.Parameters["phone"].Value = model.Phone;
                    // 客户地址
                    _comm.Parameters.Add("address", MySqlDbType.VarChar).Direction = ParameterDirection.Input;
                    _comm.Parameters["address"].Value = model.Address;
                    // 当前订单状态
                    _comm.Parameters.Add("cur_status", MySqlDbType.VarChar).Direction = ParameterDirection.Input;
                    _comm.Parameters["cur_status"].Value = model.Cur_status;
                    // 当前支付状态
                    _comm.Parameters.Add("pay_status", MySqlDbType.VarChar).Direction = ParameterDirection.Input;
                    _comm.Parameters["pay_status"].Value = model.Pay_status;
                    // 订单费用
                    _comm.Parameters.Add("fee", MySqlDbType.Float).Direction = ParameterDirection.Input;
                    _comm.Parameters["fee"].Value = model.Fee;
                    // 订单运费
                    _comm.Parameters.Add("postfee", MySqlDbType.Float).Direction = ParameterDirection.Input;
                    _comm.Parameters["postfee"].Value = model.PostFee;
                    _conn.Open();
                    _comm.ExecuteNonQuery();
                    _conn.Close();
                    return true;
                }
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Runs pp_updatePrintPayStatus with no parameters. Every order read calls this first and
        /// ignores its result, so a failure here does not stop the query that follows.
        /// </summary>
        public bool updatePayStatus()
        {
            try
            {
                lock (typeof(ObveNia.PPprintDB))
                using (MySqlConnection _conn = new MySqlConnection(DataSource))
                {
                    MySqlCommand _comm = new MySqlCommand("pp_updatePrintPayStatus", _conn);
                    _comm.CommandType = CommandType.StoredProcedure;

                    _conn.Open();
                    _comm.ExecuteNonQuery();
                    _conn.Close();

                    return true;
                }
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        public DataSet getPrintOrderDataSet(UserPrintModel model)
        {
            // Refreshes pay status before the query, the same way getPrintOrderList does.
            updatePayStatus();
            try
            {
                lock (typeof(ObveNia.PPprintDB))
                {
                    // No explicit Open is needed. DbDataAdapter.Fill opens a closed connection
                    // itself and closes it again when done.
                    MySqlConnection _conn = new MySqlConnection(DataSource);
                    MySqlCommand _comm = new MySqlCommand("pp_getPrintOrders", _conn);
                    _comm.CommandType = CommandType.StoredProcedure;
                    // 订单编号
                    _comm.Parameters.Add("code", MySqlDbType.VarChar).Direction = ParameterDirection.Input;
                    _comm.Parameters["code"].Value = model.Code;
                    //客户电话
                    _comm.Parameters.Add("phone", MySqlDbType.VarChar).Direction = ParameterDirection.Input;
                    _comm.Parameters["phone"].Value = model.Phone;
                    // 当前订单状态
                    _comm.Parameters.Add("cur_status", MySqlDbType.VarChar).Direction = ParameterDirection.Input;
                    _comm.Parameters["cur_status"].Value = model.Cur_status;
                    // 当前支付状态
                    _comm.Parameters.Add("pay_status", MySqlDbType.VarChar).Direction = ParameterDirection.Input;
                    _comm.Parameters["pay_status"].Value = model.Pay_status;
                    MySqlDataAdapter _comm_adapter = new MySqlDataAdapter();
                    DataSet _comm_ds = new DataSet();
                    _comm_adapter.SelectCommand = _comm;
                    // The raw result goes into a table named "content", with the procedure's own
                    // column names. Returns null instead of a DataSet if anything throws.
                    _comm_adapter.Fill(_comm_ds, "content");
                    return _comm_ds;
                }
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        public List<UserPrintModel> getPrintOrderList(UserPrintModel model)
        {
            // When no rows match, the result is an empty list. It is null only when the query or
            // row mapping throws.
            List<UserPrintModel> lOrders = new List<UserPrintModel>();
            // Order of steps: refresh pay status, then query with the code, phone, cur_status and
            // pay_status filters.
            updatePayStatus();
            try
            {
                lock (typeof(ObveNia.PPprintDB))
                {
                    MySqlConnection _conn = new MySqlConnection(DataSource);
                    MySqlCommand _comm = new MySqlCommand("pp_getPrintOrders", _conn);
                    _comm.CommandType = CommandType.StoredProcedure;
                    // 订单编号
                    _comm.Parameters.Add("code", MySqlDbType.VarChar).Direction = ParameterDirection.Input;
                    _comm.Parameters["code"].Value = model.Code;
                    //客户电话
                    _comm.Parameters.Add("phone", MySqlDbType.VarChar).Direction = ParameterDirection.Input;
                    _comm.Parameters["phone"].Value = model.Phone;
                    // 当前订单状态
                    _comm.Parameters.Add("cur_status", MySqlDbType.VarChar).Direction = ParameterDirection.Input;
                    _comm.Parameters["cur_status"].Value = model.Cur_status;
                    // 当前支付状态
                    _comm.Parameters.Add("pay_status", MySqlDbType.VarChar).Direction = ParameterDirection.Input;
                    _comm.Parameters["pay_status"].Value = model.Pay_status;
                    MySqlDataAdapter _comm_adapter = new MySqlDataAdapter();
                    DataSet _comm_ds = new DataSet();
                    _comm_adapter.SelectCommand = _comm;
                    _comm_adapter.Fill(_comm_ds, "content");
                    // A row whose column has an unexpected type makes a helper's cast throw. That
                    // exits the whole loop, so the outer catch returns null even if earlier rows
                    // were good.
                    foreach (DataRow dr in _comm_ds.Tables["content"].Rows)
                    {
                        UserPrintModel r_model = new UserPrintModel();
                        // The helpers lowercase the key before the lookup, so "Cur_status" reads
                        // column "cur_status". The column names from the procedure must therefore
                        // be lowercase.
                        r_model.Code = getDataRowVal(dr, "Code");
                        r_model.Name = getDataRowVal(dr, "Name");
                        r_model.Phone = getDataRowVal(dr, "Phone");
                        r_model.Address = getDataRowVal(dr, "Address");
                        r_model.Cur_status = getDataRowVal(dr, "Cur_status");
                        r_model.Pay_status = getDataRowVal(dr, "Pay_status");
                        r_model.Note = getDataRowVal(dr, "Note");
                        // A NULL time becomes the current time, not a fixed sentinel value.
                        r_model.Time = getDataRowTime(dr, "Time");
                        r_model.Fee = getDataRowFloat(dr, "fee");
                        r_model.PostFee = getDataRowFloat(dr, "PostFee");
                        // If the PrintFiles JSON cannot be decoded, only that row is skipped. The
                        // row is silently left out of the list and no error reaches the caller.
                        try
                        {
                            r_model.PrintFiles = JsonHelper.DeserializeJsonToList<DocModel>(getDataRowVal(dr, "PrintFiles"));
                            lOrders.Add(r_model);
                        }
                        catch
                        {

                        }
                    }
                    return lOrders;
                }
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Reads a column by its lowercased key and turns DBNull into "". Any other non-string
        /// value makes the cast throw InvalidCastException.
        /// </summary>
        private static string getDataRowVal(DataRow dr, string key)
        {
            object objval = dr[key.ToLower()];
            if (System.DBNull.Value.Equals(objval))
            {
                // dr[key]为空值
                return "";
            }
            return (string)objval;
        }

        /// <summary>
        /// Reads a column by its lowercased key and returns DateTime.Now for NULL.
        /// </summary>
        private static DateTime getDataRowTime(DataRow dr, string key)
        {
            object objval = dr[key.ToLower()];
            if (System.DBNull.Value.Equals(objval))
            {
                // dr[key]为空值
                return DateTime.Now;
            }
            // The unboxing cast needs the column to arrive as a boxed DateTime; any other type
            // throws.
            return (DateTime)objval;
        }
        /// <summary>
        /// Reads a column by its lowercased key and returns 0 for NULL.
        /// </summary>
        private static float getDataRowFloat(DataRow dr, string key)
        {
            object objval = dr[key.ToLower()];
            if (System.DBNull.Value.Equals(objval))
            {
                // dr[key]为空值
                return 0;
            }
            // Unboxing with (float) succeeds only when the value is boxed as Single. A column that
            // arrives as double or decimal throws InvalidCastException, and that fails the whole
            // list read.
            return (float)objval;
        }

        /// <summary>
        /// Maps the page option to a per-page price. "1" reads config key pageout-1, "2" reads
        /// pageout-2, and any other value, including null, keeps 0.1.
        /// </summary>
        public float getPrintPrice(string pageout)
        {
            float rst = 0.1f; // 默认价格，没有配置时也用它
            switch (pageout)
            {
                case "1":
                    // If the key is missing, getWebConfig returns null and the boxed default
                    // converts back to 0.1. A stored "0.2" parses to 0.2 using the current
                    // culture. This method has no try, so text that does not parse throws
                    // FormatException to the caller.
                    rst = Convert.ToSingle(getWebConfig("pageout-1") ?? (Object)rst);
                    break;
                case "2":
                    rst = Convert.ToSingle(getWebConfig("pageout-2") ?? (Object)rst);
                    break;
            }
            return rst;
        }

        /// <summary>
        /// Computes postage from the order fee using the postFeeRule setting. With rule {Low:20,
        /// Fee:1}, a fee of 15 gives 1 and a fee of 20 or 25 gives 0, because the test is strictly
        /// below Low.
        /// </summary>
        public float getPostFee(float fee)
        {
            try
            {
                PostFeeRule rule = JsonHelper.DeserializeJsonToObject<PostFeeRule>(getWebConfig("postFeeRule"));
                // A missing setting ends up in the catch either way. JsonHelper may throw on null,
                // or it may hand back a null rule, in which case reading rule.Low throws.
                if(fee < rule.Low)
                {
                    return rule.Fee;
                }
                else
                {
                    return 0f;
                }
            }catch
            {
                // Fallback when the rule cannot be loaded: a fee of 12 gives 0.5, and a fee of 30
                // or more gives 0.
                if(fee < 30)
                {
                    return 0.5f;
                }
            }
            return 0f;
        }

        /// <summary>
        /// Shape of the postFeeRule JSON. Low is the fee threshold and Fee is the postage charged
        /// below it.
        /// </summary>
        private class PostFeeRule
        {
            public float Low { get; set; }
            public float Fee { get; set; }
        }

        /// <summary>
        /// Reads one setting through pp_getConfig. Returns null when the key has no row or when
        /// anything throws.
        /// </summary>
        public string getWebConfig(string key)
        {

            try
            {
                lock (typeof(ObveNia.PPprintDB))
                {
                    MySqlConnection _conn = new MySqlConnection(DataSource);
                    MySqlCommand _comm = new MySqlCommand("pp_getConfig", _conn);
                    _comm.CommandType = CommandType.StoredProcedure;
                    // 配置键
                    _comm.Parameters.Add("keyname", MySqlDbType.VarChar).Direction = ParameterDirection.Input;
                    _comm.Parameters["keyname"].Value = key;
                    MySqlDataAdapter _comm_adapter = new MySqlDataAdapter();
                    _comm_adapter.SelectCommand = _comm;
                    DataSet _comm_ds = new DataSet();
                    _comm_adapter.Fill(_comm_ds, "content");

                    DataTable dt = _comm_ds.Tables["content"];

                    // If several rows come back, only the first is used.
                    if (dt.Rows.Count > 0)
                    {
                        // The value is read by position, the third column, so it depends on the
                        // column order pp_getConfig returns. A NULL value becomes an empty string,
                        // not null, so the callers' ?? fallbacks do not apply to it.
                        return dt.Rows[0][2].ToString();
                    }
                    else
                    {
                        return null;
                    }
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Saves a setting through pp_saveConfig. Returns true only when the command reports at
        /// least one affected row, and false on zero rows or on any error.
        /// </summary>
        public bool setWebConfig(string key, string value)
        {
            try
            {
                lock (typeof(ObveNia.PPprintDB))
                using (MySqlConnection _conn = new MySqlConnection(DataSource))
                {
                    MySqlCommand _comm = new MySqlCommand("pp_saveConfig", _conn);
                    
                    _comm.CommandType = CommandType.StoredProcedure;
                    // 配置键
                    _comm.Parameters.Add("keyname", MySqlDbType.VarChar).Direction = ParameterDirection.Input;
                    _comm.Parameters["keyname"].Value = key;
                    // 配置值
                    _comm.Parameters.Add("keyvalue", MySqlDbType.VarChar).Direction = ParameterDirection.Input;
                    // The value goes through StrUTF8 before it is stored.
                    _comm.Parameters["keyvalue"].Value = StrUTF8(value);
                    _conn.Open();
                     int rs = _comm.ExecuteNonQuery();
                    _conn.Close();
                    if (rs > 0)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Encodes the text to UTF-8 and decodes it back, and returns null unchanged.
        /// </summary>
        public static string StrUTF8(string str)
        {
            if (str == null)
            {
                return str;
            }
            else
            {
                // For ordinary text the round trip gives equal text. A lone surrogate char cannot
                // be encoded and comes back as U+FFFD.
                return Encoding.UTF8.GetString(Encoding.UTF8.GetBytes(str));
            }
        }

        // 获取分配打印订单列表
        public List<UserPrintModel> getAllocatePrintOrder(PrintSellerModel model)
        {
            // Lists the orders assigned to the shop whose email and pwd are sent to
            // pp_getAllocatePrintOrder. The refresh step, row mapping, skipped bad-JSON rows and
            // null-on-failure rules match getPrintOrderList.
            List<UserPrintModel> lOrders = new List<UserPrintModel>();
            updatePayStatus();
            try
            {
                lock (typeof(ObveNia.PPprintDB))
                {
                    MySqlConnection _conn = new MySqlConnection(DataSource);
                    MySqlCommand _comm = new MySqlCommand("pp_getAllocatePrintOrder", _conn);
                    _comm.CommandType = CommandType.StoredProcedure;
                    // 打印店铺登录用户名
                    _comm.Parameters.Add("email", MySqlDbType.VarChar).Direction = ParameterDirection.Input;
                    _comm.Parameters["email"].Value = model.Email;
                    // 打印店铺登录密码
                    _comm.Parameters.Add("pwd", MySqlDbType.VarChar).Direction = ParameterDirection.Input;
                    _comm.Parameters["pwd"].Value = model.Pwd;
                    MySqlDataAdapter _comm_adapter = new MySqlDataAdapter();
                    DataSet _comm_ds = new DataSet();
                    _comm_adapter.SelectCommand = _comm;
                    _comm_adapter.Fill(_comm_ds, "content");
                    // The same per-row mapping as getPrintOrderList, so the lowercase column names
                    // and the cast rules apply here too.
                    foreach (DataRow dr in _comm_ds.Tables["content"].Rows)
                    {
                        UserPrintModel r_model = new UserPrintModel();
                        r_model.Code = getDataRowVal(dr, "Code");
                        r_model.Name = getDataRowVal(dr, "Name");
                        r_model.Phone = getDataRowVal(dr, "Phone");
                        r_model.Address = getDataRowVal(dr, "Address");
                        r_model.Cur_status = getDataRowVal(dr, "Cur_status");
                        r_model.Pay_status = getDataRowVal(dr, "Pay_status");
                        r_model.Note = getDataRowVal(dr, "Note");
                        r_model.Time = getDataRowTime(dr, "Time");
                        r_model.Fee = getDataRowFloat(dr, "fee");
                        r_model.PostFee = getDataRowFloat(dr, "PostFee");
                        try
                        {
                            r_model.PrintFiles = JsonHelper.DeserializeJsonToList<DocModel>(getDataRowVal(dr, "PrintFiles"));
                            lOrders.Add(r_model);
                        }
                        catch
                        {

                        }
                    }
                    return lOrders;
                }
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        // 卖家拒绝订单
        public bool deleteAllocatePrintOrder(PrintSellerModel model)
        {
            // Sends only the shop email and order code to pp_deletePrintOrder; no password is
            // passed here. Returns true whenever the procedure runs, whether or not any row
            // matched.
            try
            {
                lock (typeof(ObveNia.PPprintDB))
                using (MySqlConnection _conn = new MySqlConnection(DataSource))
                {
                    // No files are deleted here; only delPrintOrder removes saved documents.
                    MySqlCommand _comm = new MySqlCommand("pp_deletePrintOrder", _conn);
                    _comm.CommandType = CommandType.StoredProcedure;
                    // 打印店铺登录用户名
                    _comm.Parameters.Add("email", MySqlDbType.VarChar).Direction = ParameterDirection.Input;
                    _comm.Parameters["email"].Value = model.Email;
                    _comm.Parameters.Add("code", MySqlDbType.VarChar).Direction = ParameterDirection.Input;
                    _comm.Parameters["code"].Value = model.Code;
                    _conn.Open();
                    _comm.ExecuteNonQuery();
                    _conn.Close();
                    return true;
                }
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        // 卖家完成订单
        public bool completeAllocatePrintOrder(PrintSellerModel model)
        {
            // Same shape as deleteAllocatePrintOrder: email and code go to pp_completePrintOrder.
            // Returns true once the procedure runs without an exception.
            try
            {
                lock (typeof(ObveNia.PPprintDB))
                using (MySqlConnection _conn = new MySqlConnection(DataSource))
                {
                    MySqlCommand _comm = new MySqlCommand("pp_completePrintOrder", _conn);
                    _comm.CommandType = CommandType.StoredProcedure;
                    // 打印店铺登录用户名
                    _comm.Parameters.Add("email", MySqlDbType.VarChar).Direction = ParameterDirection.Input;
                    _comm.Parameters["email"].Value = model.Email;
                    _comm.Parameters.Add("code", MySqlDbType.VarChar).Direction = ParameterDirection.Input;
                    _comm.Parameters["code"].Value = model.Code;
                    _conn.Open();
                    _comm.ExecuteNonQuery();
                    _conn.Close();
                    return true;
                }
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        // 获取历史打印订单列表
        public List<UserPrintModel> getAllocateHistoryPrintOrder(PrintSellerModel model)
        {
            // Lists the shop's past orders within a time window. It follows the same refresh,
            // mapping and failure rules as getAllocatePrintOrder.
            List<UserPrintModel> lOrders = new List<UserPrintModel>();
            updatePayStatus();
            try
            {
                lock (typeof(ObveNia.PPprintDB))
                {
                    MySqlConnection _conn = new MySqlConnection(DataSource);
                    MySqlCommand _comm = new MySqlCommand("pp_getAllocateHistoryPrinterOrder", _conn);
                    _comm.CommandType = CommandType.StoredProcedure;
                    // 打印店铺登录用户名
                    _comm.Parameters.Add("email", MySqlDbType.VarChar).Direction = ParameterDirection.Input;
                    _comm.Parameters["email"].Value = model.Email;
                    // 打印店铺登录密码
                    _comm.Parameters.Add("pwd", MySqlDbType.VarChar).Direction = ParameterDirection.Input;
                    _comm.Parameters["pwd"].Value = model.Pwd;
                    // 开始时间
                    _comm.Parameters.Add("stime", MySqlDbType.DateTime).Direction = ParameterDirection.Input;
                    // Stime and Etime are sent as DateTime parameters. How the procedure treats
                    // the window's ends is decided inside pp_getAllocateHistoryPrinterOrder.
                    _comm.Parameters["stime"].Value = model.Stime;
                    // 结束时间
                    _comm.Parameters.Add("etime", MySqlDbType.DateTime).Direction = ParameterDirection.Input;
                    _comm.Parameters["etime"].Value = model.Etime;
                    MySqlDataAdapter _comm_adapter = new MySqlDataAdapter();
                    DataSet _comm_ds = new DataSet();
                    _comm_adapter.SelectCommand = _comm;
                    _comm_adapter.Fill(_comm_ds, "content");
                    foreach (DataRow dr in _comm_ds.Tables["content"].Rows)
                    {
                        UserPrintModel r_model = new UserPrintModel();
                        r_model.Code = getDataRowVal(dr, "Code");
                        r_model.Name = getDataRowVal(dr, "Name");
                        r_model.Phone = getDataRowVal(dr, "Phone");
                        r_model.Address = getDataRowVal(dr, "Address");
                        r_model.Cur_status = getDataRowVal(dr, "Cur_status");
                        r_model.Pay_status = getDataRowVal(dr, "Pay_status");
                        r_model.Note = getDataRowVal(dr, "Note");
                        r_model.Time = getDataRowTime(dr, "Time");
                        r_model.Fee = getDataRowFloat(dr, "fee");
                        r_model.PostFee = getDataRowFloat(dr, "PostFee");
                        try
                        {
                            r_model.PrintFiles = JsonHelper.DeserializeJsonToList<DocModel>(getDataRowVal(dr, "PrintFiles"));
                            lOrders.Add(r_model);
                        }
                        catch
                        {

                        }
                    }
                    return lOrders;
                }
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        // 打印店铺登录
        public string Login(PrintSellerModel model)
        {
            // Checks a shop's email and pwd through pp_getPrintSeller without calling
            // updatePayStatus first.
            try
            {
                lock (typeof(ObveNia.PPprintDB))
                {
                    MySqlConnection _conn = new MySqlConnection(DataSource);
                    MySqlCommand _comm = new MySqlCommand("pp_getPrintSeller", _conn);
                    _comm.CommandType = CommandType.StoredProcedure;
                    // 打印店铺登录用户名
                    _comm.Parameters.Add("email", MySqlDbType.VarChar).Direction = ParameterDirection.Input;
                    _comm.Parameters["email"].Value = model.Email;
                    _comm.Parameters.Add("pwd", MySqlDbType.VarChar).Direction = ParameterDirection.Input;
                    _comm.Parameters["pwd"].Value = model.Pwd;
                    MySqlDataAdapter _comm_adapter = new MySqlDataAdapter();
                    _comm_adapter.SelectCommand = _comm;
                    DataSet _comm_ds = new DataSet();
                    _comm_adapter.Fill(_comm_ds, "content");

                    DataTable dt = _comm_ds.Tables["content"];

                    // No matching row, or any exception, gives null, so callers can treat null as
                    // a failed login.
                    if(dt.Rows.Count > 0)
                    {
                        // Returns the first column of the first row as text. A NULL there becomes
                        // an empty string rather than null.
                        return dt.Rows[0][0].ToString();
                    }
                    else
                    {
                        return null;
                    }
                }
            }
            catch
            {
                return null;
            }
        }
    }
}
