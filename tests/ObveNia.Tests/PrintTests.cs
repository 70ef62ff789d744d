/*
 * Tests PrintManager against two named printer queues. Results are read from each DocModel's
 * PrintStatus, polled by WaitStatus, and from files the printing leaves: an executable script
 * named job.pdf, and the default printer and DEVMODE records under WINSPOOL_DIR.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using ObveNia;
using Xunit;

namespace ObveNia.Tests
{
    // 打印机：.ci/run 用 CUPS 建立的 ObvePrinter 和 ObvePrinter2；winspool.drv 是 stubs/winspool 的替身
    public class PrintTests
    {
        /// <summary>
        /// Polls at most 100 times 200 ms, about 20 seconds, stopping at Printed or Failed; a
        /// timeout returns quietly and the next assert reports it.
        /// </summary>
        static void WaitStatus(DocModel doc)
        {
            for (int i = 0; i < 100 && doc.PrintStatus != "Printed" && doc.PrintStatus != "Failed"; i++)
            {
                Thread.Sleep(200);
            }
        }

        // 可执行的 "文档" 代替打印它的程序：运行时留下记录 dir/ran
        static String PrintableDoc(String dir)
        {
            Directory.CreateDirectory(dir);
            String script = Path.Combine(dir, "job.pdf");
            // The directory is quoted in single quotes inside the script.
            File.WriteAllText(script, "#!/bin/sh\ntouch '" + dir + "/ran'\n");
            // The executable bit lets the script be started directly.
            Process.Start("chmod", "+x " + script).WaitForExit();
            return script;
        }

        [Fact]
        public void PrinterListHasCupsQueues()
        {
            List<String> names = PrintManager.getInstance().getPrinterList().Select(p => p.Name).ToList();
            Assert.Contains("ObvePrinter", names);
            Assert.Contains("ObvePrinter2", names);
        }

        [Fact]
        public void PrintTaskPrintsWithCopiesAndDuplex()
        {
            String dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            // PageOut "2" asks for two-sided printing; three copies are checked in the saved
            // DEVMODE.
            DocModel doc = new DocModel { savePath = PrintableDoc(dir), PageOut = "2", Copies = 3 };
            Assert.True(PrintManager.getInstance().addPrinter("ObvePrinter"));
            Assert.True(PrintManager.getInstance().addPrintTask(new UserPrintModel { PrintFiles = new List<DocModel> { doc } }));
            WaitStatus(doc);

            Assert.Equal("Printed", doc.PrintStatus);
            Assert.Equal("ObvePrinter", doc.PrinterName);
            Assert.True(File.Exists(Path.Combine(dir, "ran")));
            String spool = Environment.GetEnvironmentVariable("WINSPOOL_DIR");
            Assert.Equal("ObvePrinter2", File.ReadAllText(Path.Combine(spool, "default")));
            // The bytes are pinned so PtrToStructure can read them in place as a DEVMODE; the
            // handle is freed right after the copy.
            GCHandle h = GCHandle.Alloc(File.ReadAllBytes(Path.Combine(spool, "ObvePrinter2.devmode")), GCHandleType.Pinned);
            DEVMODE dm = (DEVMODE)Marshal.PtrToStructure(h.AddrOfPinnedObject(), typeof(DEVMODE));
            h.Free();
            Assert.Equal(3, dm.dmCopies);
            // Two-sided output is saved as vertical duplex.
            Assert.Equal((short)PageDuplex.DMDUP_VERTICAL, dm.dmDuplex);
        }

        [Fact]
        public void PrintTaskDownloadsServerFileAndGoesOnAfterFailure()
        {
            // 文件服务器上的文件先下载；没有程序能打印它（Process.Start 出错），同一批的下一个文件照样打印
            String local = Path.GetFullPath(Path.Combine(AppConfig.CurrentDirectory, "upload/order1.pdf"));
            File.Delete(local);
            // A file server URL, which getUrlPath2LocalPath maps to upload/order1.pdf under the
            // program directory.
            DocModel served = new DocModel { savePath = AppConfig.getServerFile2UrlPath("upload/order1.pdf"), PageOut = "2", Copies = 1 };
            DocModel next = new DocModel { savePath = PrintableDoc(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))), PageOut = "2", Copies = 1 };
            PrintManager.getInstance().addPrinter("ObvePrinter");
            Assert.True(PrintManager.getInstance().addPrintTask(new UserPrintModel { PrintFiles = new List<DocModel> { served, next } }));
            // Only the second file is awaited; the checks on the first assume it finished earlier
            // in the same batch.
            WaitStatus(next);

            Assert.Equal(local, served.savePath);
            Assert.Equal("served by the file server\n", File.ReadAllText(local));
            Assert.Equal("Failed", served.PrintStatus);
            Assert.Equal("Printed", next.PrintStatus);
        }

        [Fact]
        public void PrintFileOfTextFails()
        {
            String txt = Path.GetTempFileName() + ".txt";
            File.WriteAllText(txt, "x");
            DocModel doc = new DocModel { savePath = txt, PageOut = "1", Copies = 1 };
            PrintManager.getInstance().addPrinter("ObvePrinter");
            // PrintFile returns true on acceptance; the failure only shows later in PrintStatus.
            Assert.True(PrintManager.getInstance().PrintFile(doc));
            WaitStatus(doc);
            Assert.Equal("Failed", doc.PrintStatus);
        }
    }
}
