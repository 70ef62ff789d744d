/*
 * Runs one print queue per printer. A thread started in the constructor polls every 200 ms, takes
 * the whole pending list under the instance lock, prints each document, then discards the list.
 * Each document is downloaded synchronously if it is not already on disk, gets its printer name
 * and duplex mode, and is handed to the shell's print verb. Results go through PrintNotify, which
 * removes successful items and forwards the outcome to the notifier given at construction. addFile
 * and the print loop share mPrintTask and serialize on the same lock.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Diagnostics;
using System.Windows.Interop;
using System.Windows;
using System.Drawing.Printing;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace ObveNia
{
    class FilePrinter : IPrinter,IPrinterNotify
    {
        String mPrinterName; // 打印机名称
        /// <summary>
        /// Incremented only by the scheduler thread, once for each document whose printFile
        /// returned true.
        /// </summary>
        int mPrintCount; // 已经打印数量
        List<Object> mPrintTask; // 打印任务列表
        Thread mThread; // 调度线程
        IPrinterNotify mIPrinterNotify;// 通知调度器

        CustomPrinterSettings mPrinterSetting = new CustomPrinterSettings();

        public FilePrinter(IPrinterNotify notify, String printername)
        {
            this.mPrinterName = printername;
            this.mPrintCount = 0;
            this.mIPrinterNotify = notify;
            mThread = new Thread(StartPrint);
            mThread.Start();
        }

        public int getPrintingCount()
        {
            // The count covers the current batch minus items already printed successfully, since
            // PrintNotify removes those; it reads without the lock.
            List<Object> tasks = mPrintTask; // 调度线程可能同时把 mPrintTask 置空
            if (tasks != null)
            {
                return tasks.Count;
            }
            else
            {
                return 0;
            }
        }

        public int getPrintedCount()
        {
            return mPrintCount;
        }

        public bool addFile(Object model)
        {
            lock (this)
            {
                // The list is created lazily, so a file added after the scheduler cleared a batch
                // starts a new list.
                if (mPrintTask == null)
                {
                    mPrintTask = new List<Object>();
                }

                if (mPrintTask != null)
                {
                    mPrintTask.Add(model);
                    return true;
                }
                else
                {
                    return false;
                }
            }

        }

        public void StartPrint()
        {
            while (true)
            {
                try
                {
                    // addFile blocks while a batch is printing, because it waits on this same
                    // lock.
                    lock (this)
                    {
                        if (mPrintTask != null)
                        {
                            // A ToArray snapshot is iterated, so PrintNotify removing items from
                            // mPrintTask cannot break the enumeration.
                            foreach (Object model in mPrintTask.ToArray())
                            {
                                if (printFile(model))
                                {
                                    mPrintCount++;
                                }
                            }
                            // The whole batch is dropped here, failed items included; they are not
                            // retried.
                            mPrintTask = null;
                        }
                    }
                    Thread.Sleep(200);
                }
                catch
                {
                }
            }
        }

        public void ConvertWord2Pdf(string FileName)
        {
            string ext = Path.GetExtension(FileName);
            switch (ext)
            {
                case ".pdf":
                    break;
                case ".docx":
                    break;
            }
        }

        public string MD5Encrypt(string strText)
        {
            string strResult = null;
            if (strText != null)
            {
                MD5 md5 = new MD5CryptoServiceProvider();
                // Hashes the UTF-8 bytes and keeps 8 of the 16 digest bytes starting at index 4;
                // "AB-CD-..." with the dashes removed gives 16 hex characters.
                strResult = BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(strText)), 4, 8);
                strResult = strResult.Replace("-", "");

            }
            return strResult;
        }

        private static bool IsPrintableDocument(string path)
        {
            string ext;
            try
            {
                ext = Path.GetExtension(path);
            }
            catch (ArgumentException)
            {
                // If GetExtension throws ArgumentException on a malformed path, the path is
                // treated as not printable.
                return false;
            }
            return string.Equals(ext, ".doc", StringComparison.OrdinalIgnoreCase)
                || string.Equals(ext, ".docx", StringComparison.OrdinalIgnoreCase)
                || string.Equals(ext, ".pdf", StringComparison.OrdinalIgnoreCase);
        }

        private bool printFile(Object model)
        {
            DocModel dm = model as DocModel;

            // A first, case-sensitive filter on the raw path: "x.docx" passes because it contains
            // ".doc", while "x.PDF" is rejected here even though IsPrintableDocument would accept
            // it.
            if (dm == null || dm.savePath == null || (dm.savePath.IndexOf(".doc") == -1 && dm.savePath.IndexOf(".pdf") == -1))
            {
                this.PrintNotify(model, false);
                return false;
            }

            dm.PrinterName = this.mPrinterName;
            dm.PrintStatus = "Printing";

            ///////////////////////////////////////////////
            ///
            /// 从服务器下载文件
            /// 
            string SaveFile = Path.GetFullPath(AppConfig.getUrlPath2LocalPath(dm.savePath));
            if (!File.Exists(SaveFile))
            {
                string dirname = Path.GetDirectoryName(SaveFile);
                if (!Directory.Exists(dirname))
                {
                    Directory.CreateDirectory(dirname);
                }

                try
                {
                    // If the path is already registered in the shared table, no download happens
                    // and printing continues with whatever is at SaveFile.
                    if (DownloadManager.getInstance().hasFile(dm.savePath) == false)
                    {
                        using (WebClient myWebClient = new WebClient())
                        {
                            // The path is registered before the blocking DownloadFile call, so
                            // other users of the table see it as in progress.
                            DownloadManager.getInstance().addFile(dm.savePath, dm);
                            myWebClient.DownloadFile(new Uri(dm.savePath), SaveFile);
                        }
                    }
                }
                catch
                {
                    this.PrintNotify(model, false);
                    return false;
                }
            }

            if (dm.savePath.IndexOf("http://") != -1)
            {
                dm.savePath = SaveFile;
            }

            // The second check is case-insensitive and uses the real extension, so names that
            // merely contain ".doc" or ".pdf" elsewhere are rejected.
            if (!IsPrintableDocument(dm.savePath))
            {
                this.PrintNotify(model, false);
                return false;
            }

            if (dm != null)
            {
                try
                {
                    lock (this)
                    {

                        // PageOut is appended to the base name: with mPrinterName "Office" and
                        // PageOut "2", jobs go to "Office2", and because PageOut is not "1",
                        // duplex is set to Vertical.
                        String strPrinterName = this.mPrinterName + dm.PageOut;//替换掉默认打印机名称
                        Externs.SetDefaultPrinter(strPrinterName);
                        PrinterSettings print_Setting = new PrinterSettings();
                        print_Setting.PrinterName = strPrinterName;
                        print_Setting.Copies = (short)dm.Copies;

                        if (dm.PageOut == "1")
                        {
                            print_Setting.Duplex = System.Drawing.Printing.Duplex.Simplex;
                        }
                        else
                        {
                            print_Setting.Duplex = System.Drawing.Printing.Duplex.Vertical;
                        }

                        // The assembled settings are passed to CustomPrinterSettings before the
                        // print process is launched.
                        mPrinterSetting.ChangePrinterSetting(print_Setting.PrinterName, ref print_Setting, true);

                        using (Process printerProcess = new Process())
                        {
                            printerProcess.StartInfo.CreateNoWindow = true;
                            printerProcess.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                            // Shell execution is required for the "print" verb to be used; the
                            // file's registered print handler does the printing.
                            printerProcess.StartInfo.UseShellExecute = true;
                            printerProcess.StartInfo.FileName = dm.savePath;
                            printerProcess.StartInfo.Verb = "print";//设置用打印机方式打开  
                            printerProcess.Start();
                            // The timeout uses integer division: 5 copies gives (1+0)*4*1000 =
                            // 4000 ms, and 150 copies gives (1+1)*4000 = 8000 ms.
                            printerProcess.WaitForExit((1 + print_Setting.Copies / 100) * 4 * 1000);
                        }
                        // Success is reported once the wait ends, whether the process exited or
                        // timed out, since the WaitForExit result is ignored.
                        this.PrintNotify(model, true);
                        return true;
                    }
                }
                catch (Exception e)
                {
                    this.PrintNotify(model, false);
                    return false;
                }
            }
            return false;
        }


        public int PrintNotify(Object file, Object status)
        {
            // status must be a boxed bool, or the cast throws; only successful items are removed
            // from the current batch.
            if ((bool)status)
            {
                mPrintTask.Remove(file);
            } 
            return this.mIPrinterNotify.PrintNotify(file, status);
        }
    }

}
