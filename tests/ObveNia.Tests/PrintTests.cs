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
        static void WaitStatus(DocModel doc)
        {
            for (int i = 0; i < 100 && doc.PrintStatus != "Printed" && doc.PrintStatus != "Failed"; i++)
            {
                Thread.Sleep(200);
            }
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
            // 可执行的 "文档" 代替打印它的程序：运行时留下记录
            String dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            String script = Path.Combine(dir, "job.pdf");
            File.WriteAllText(script, "#!/bin/sh\ntouch '" + dir + "/ran'\n");
            Process.Start("chmod", "+x " + script).WaitForExit();

            DocModel doc = new DocModel { savePath = script, PageOut = "2", Copies = 3 };
            Assert.True(PrintManager.getInstance().addPrinter("ObvePrinter"));
            Assert.True(PrintManager.getInstance().addPrintTask(new UserPrintModel { PrintFiles = new List<DocModel> { doc } }));
            WaitStatus(doc);

            Assert.Equal("Printed", doc.PrintStatus);
            Assert.Equal("ObvePrinter", doc.PrinterName);
            Assert.True(File.Exists(Path.Combine(dir, "ran")));
            String spool = Environment.GetEnvironmentVariable("WINSPOOL_DIR");
            Assert.Equal("ObvePrinter2", File.ReadAllText(Path.Combine(spool, "default")));
            GCHandle h = GCHandle.Alloc(File.ReadAllBytes(Path.Combine(spool, "ObvePrinter2.devmode")), GCHandleType.Pinned);
            DEVMODE dm = (DEVMODE)Marshal.PtrToStructure(h.AddrOfPinnedObject(), typeof(DEVMODE));
            h.Free();
            Assert.Equal(3, dm.dmCopies);
            Assert.Equal((short)PageDuplex.DMDUP_VERTICAL, dm.dmDuplex);
        }

        [Fact]
        public void PrintFileOfTextFails()
        {
            String txt = Path.GetTempFileName() + ".txt";
            File.WriteAllText(txt, "x");
            DocModel doc = new DocModel { savePath = txt, PageOut = "1", Copies = 1 };
            PrintManager.getInstance().addPrinter("ObvePrinter");
            Assert.True(PrintManager.getInstance().PrintFile(doc));
            WaitStatus(doc);
            Assert.Equal("Failed", doc.PrintStatus);
        }
    }
}
