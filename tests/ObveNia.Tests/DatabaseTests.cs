/*
 * Integration tests for the IprintDB singleton against the MySQL database named PPprintDB in the
 * connection strings. Sql runs raw parameterised statements to set up what the website would, such
 * as sellers, order allocation and stored procedures. Parallel runs are switched off for the
 * assembly because the tests share tables and config rows like postFeeRule and pageout-1; unique
 * codes, phones and emails keep repeated runs apart.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using MySql.Data.MySqlClient;
using ObveNia;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ObveNia.Tests
{
    public class DatabaseTests
    {
        IprintDB db = PPprintDB.getInstance();

        /// <summary>
        /// Each file path becomes a DocModel with PageOut "2" and one copy; the code is a fresh
        /// 32-digit GUID.
        /// </summary>
        static UserPrintModel NewOrder(String phone, params String[] files)
        {
            return new UserPrintModel
            {
                Code = Guid.NewGuid().ToString("N"), Name = "张三", Phone = phone, Address = "Road 1",
                Cur_status = "new", Pay_status = "unpaid", Note = "", Fee = 3.5f, PostFee = 0.5f,
                PrintFiles = files.Select(f => new DocModel { savePath = f, PageOut = "2", Copies = 1 }).ToList()
            };
        }

        // 网站的工作：店铺 和 订单分配
        static Object Sql(String sql, params Object[] values)
        {
            // A new connection per call, closed by using; values bind by position as @p0, @p1 and
            // so on.
            using (MySqlConnection conn = new MySqlConnection(ConfigurationManager.ConnectionStrings["PPprintDB"].ConnectionString))
            {
                MySqlCommand comm = new MySqlCommand(sql, conn);
                for (int i = 0; i < values.Length; i++)
                {
                    comm.Parameters.AddWithValue("@p" + i, values[i]);
                }
                conn.Open();
                // Returns the first column of the first row, or null when the statement yields no
                // rows.
                return comm.ExecuteScalar();
            }
        }

        [Fact]
        public void PostFeeFallsBackWithoutRule()
        {
            // With an empty rule the built-in default applies: an amount of 29 pays 0.5 postage,
            // 30 pays none.
            db.setWebConfig("postFeeRule", "");
            Assert.Equal(0.5f, db.getPostFee(29f));
            Assert.Equal(0f, db.getPostFee(30f));
        }

        [Fact]
        public void PostFeeFollowsRule()
        {
            // Rule traced: 9 is below Low 10 so Fee 2 applies; 20 is not, so postage is 0.
            Assert.True(db.setWebConfig("postFeeRule", "{\"Low\":10,\"Fee\":2}"));
            Assert.Equal(2f, db.getPostFee(9f));
            Assert.Equal(0f, db.getPostFee(20f));
            db.setWebConfig("postFeeRule", "");
        }

        [Fact]
        public void WebConfigAndPrices()
        {
            // With the row gone, the page-out "1" price falls back to 0.1.
            Sql("DELETE FROM web_config WHERE keyname = 'pageout-1'");
            Assert.Null(db.getWebConfig("pageout-1"));
            Assert.Equal(0.1f, db.getPrintPrice("1"));
            Assert.True(db.setWebConfig("pageout-1", "0.2"));
            Assert.True(db.setWebConfig("pageout-2", "0.35"));
            Assert.Equal("0.2", db.getWebConfig("pageout-1"));
            Assert.Equal(0.2f, db.getPrintPrice("1"));
            Assert.Equal(0.35f, db.getPrintPrice("2"));
        }

        [Fact]
        public void OrdersFoundByCodeAndPhone()
        {
            // Ticks give a phone no earlier run used, so the count of two is exact.
            String phone = DateTime.Now.Ticks.ToString();
            UserPrintModel a = NewOrder(phone, "upload/a.pdf", "upload/b.doc");
            UserPrintModel b = NewOrder(phone, "upload/c.pdf");
            Assert.True(db.addPrintOrder(a));
            Assert.True(db.addPrintOrder(b));

            UserPrintModel found = db.getPrintOrderList(new UserPrintModel { Code = a.Code }).Single();
            Assert.Equal("张三", found.Name);
            Assert.Equal(3.5f, found.Fee);
            Assert.Equal(new[] { "upload/a.pdf", "upload/b.doc" }, found.PrintFiles.Select(f => f.savePath));
            Assert.Equal(2, db.getPrintOrderList(new UserPrintModel { Phone = phone }).Count);
            // The DataSet form exposes the order in a table named "content" with a "code" column.
            Assert.Equal(b.Code, db.getPrintOrderDataSet(new UserPrintModel { Code = b.Code }).Tables["content"].Rows[0]["code"]);
        }

        [Fact]
        public void ListReadsCloseConnectionWhenPayStatusFails()
        {
            // 每次读列表都调用 pp_updatePrintPayStatus；它出错时也要关闭连接
            Sql("CREATE OR REPLACE PROCEDURE pp_updatePrintPayStatus() BEGIN SIGNAL SQLSTATE '45000'; END");
            try
            {
                // Counts server connections before the reads; twenty failing reads may leave at
                // most one more.
                long before = Convert.ToInt64(Sql("SELECT COUNT(*) FROM information_schema.PROCESSLIST"));
                for (int i = 0; i < 20; i++)
                {
                    Assert.NotNull(db.getPrintOrderList(new UserPrintModel { Code = "none" }));
                }
                Assert.InRange(Convert.ToInt64(Sql("SELECT COUNT(*) FROM information_schema.PROCESSLIST")), 0, before + 1);
            }
            finally
            {
                // Restores a do-nothing procedure so later list reads in other tests succeed.
                Sql("CREATE OR REPLACE PROCEDURE pp_updatePrintPayStatus() BEGIN DO 0; END");
            }
        }

        [Fact]
        public void SellerProcOrderUpdatesStatus()
        {
            UserPrintModel a = NewOrder("1", "upload/a.pdf");
            db.addPrintOrder(a);
            a.Cur_status = "rejected";
            a.Fee = 7f;
            // sellerProcOrder saves the status and fee carried by the model.
            Assert.True(db.sellerProcOrder(a));
            UserPrintModel found = db.getPrintOrderList(new UserPrintModel { Code = a.Code }).Single();
            Assert.Equal("rejected", found.Cur_status);
            Assert.Equal(7f, found.Fee);
        }

        [Fact]
        public void DelPrintOrderDeletesLocalFiles()
        {
            // GetTempFileName creates a file; appending an extension yields a different path,
            // which WriteAllText then creates.
            String pdf = Path.GetTempFileName() + ".pdf";
            String doc = Path.GetTempFileName() + ".doc";
            File.WriteAllText(pdf, "x");
            File.WriteAllText(doc, "x");
            UserPrintModel a = NewOrder("1", pdf, doc);
            db.addPrintOrder(a);
            // Deleting by code alone also removes the local files named in the order's savePath
            // values.
            Assert.True(db.delPrintOrder(new UserPrintModel { Code = a.Code }));
            Assert.False(File.Exists(pdf));
            Assert.False(File.Exists(doc));
        }

        [Fact]
        public void SellerLoginCompleteRejectAndHistory()
        {
            PrintSellerModel seller = new PrintSellerModel { Email = Guid.NewGuid().ToString("N") + "@shop", Pwd = "secret" };
            Sql("INSERT INTO pp_print_seller (email, pwd) VALUES (@p0, @p1)", seller.Email, seller.Pwd);
            // Login returns the email on a match and null for a wrong password.
            Assert.Equal(seller.Email, db.Login(seller));
            Assert.Null(db.Login(new PrintSellerModel { Email = seller.Email, Pwd = "wrong" }));

            UserPrintModel a = NewOrder("1", "upload/a.pdf");
            UserPrintModel b = NewOrder("1", "upload/b.pdf");
            db.addPrintOrder(a);
            db.addPrintOrder(b);
            // Allocating an order means writing the seller's email into its row.
            Sql("UPDATE pp_print_order SET email = @p0 WHERE code IN (@p1, @p2)", seller.Email, a.Code, b.Code);
            List<UserPrintModel> orders = db.getAllocatePrintOrder(seller);
            // OrderBy on c == b.Code sorts false before true, putting a first, so the check
            // ignores the database's row order.
            Assert.Equal(new[] { a.Code, b.Code }, orders.Select(o => o.Code).OrderBy(c => c == b.Code));
            // A wrong password yields an empty list, not null.
            Assert.Empty(db.getAllocatePrintOrder(new PrintSellerModel { Email = seller.Email, Pwd = "wrong" }));

            seller.Code = a.Code;
            Assert.True(db.completeAllocatePrintOrder(seller));
            Assert.Equal(new[] { b.Code }, db.getAllocatePrintOrder(seller).Select(o => o.Code));
            // The order time from the earlier read anchors the window: plus or minus one minute
            // finds it, one to two days earlier finds nothing.
            DateTime time = orders.First(o => o.Code == a.Code).Time;
            seller.Stime = time.AddMinutes(-1);
            seller.Etime = time.AddMinutes(1);
            Assert.Equal(new[] { a.Code }, db.getAllocateHistoryPrintOrder(seller).Select(o => o.Code));
            seller.Stime = time.AddDays(-2);
            seller.Etime = time.AddDays(-1);
            Assert.Empty(db.getAllocateHistoryPrintOrder(seller));

            seller.Code = b.Code;
            // Rejecting removes the order from the allocated list.
            Assert.True(db.deleteAllocatePrintOrder(seller));
            Assert.Empty(db.getAllocatePrintOrder(seller));
        }
    }
}
