/*
 * Keeps one FilePrinter per registered printer name and routes documents to whichever printer has
 * the fewest items pending, acting as the notifier those printers report back to. A single lazily
 * created instance holds both the print queues and a cache of PrinterModel entries for installed
 * printers. Results arrive through PrintNotify and are recorded as a status string on the
 * DocModel.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Printing;

namespace ObveNia
{
    public class PrintManager : IPrinterNotify
    {
        static PrintManager mPM;

        /// <summary>
        /// Print queues by printer name; filled only by addPrinter.
        /// </summary>
        Dictionary<String, IPrinter> printDev = new Dictionary<String, IPrinter>();

        /// <summary>
        /// Cache of display models by installed-printer name, so repeated getPrinterList calls
        /// return the same objects with their flags and counts.
        /// </summary>
        Dictionary<String, PrinterModel> printer = new Dictionary<String, PrinterModel>();

        private PrintManager()
        {
        }

        public static PrintManager getInstance()
        {
            // Created on first call without locking.
            if (mPM == null)
            {
                mPM = new PrintManager();
            }
            return mPM;
        }

        public List<PrinterModel> getPrinterList()
        {
            List<PrinterModel> list = new List<PrinterModel>();

            // Reuses the cached model when the name was seen before; otherwise it creates and
            // caches a new one.
            foreach (String pPrinterName in PrinterSettings.InstalledPrinters)
            {
                PrinterModel pm = null;
                if (printer.ContainsKey(pPrinterName))
                {
                    pm = printer[pPrinterName];
                }
                if (pm == null)
                {
                    pm = new PrinterModel();
                    pm.Name = pPrinterName;
                    printer.Add(pPrinterName, pm);
                }
                list.Add(pm);

                Console.WriteLine(pPrinterName);
            }

            return list;
        }

        public bool addPrinter(String name)
        {
            // Adding a name twice is a no-op; creating a FilePrinter starts its scheduler thread.
            // The method returns true in every case.
            if (printDev.ContainsKey(name) == false)
            {
                FilePrinter fp = new FilePrinter(this, name);
                printDev.Add(name, fp);
            }
            return true;
        }

        public bool PrintFile(Object file)
        {
            if (printDev != null && printDev.Count > 0)
            {
                IPrinter selPrinter = null;
                foreach (IPrinter printer in printDev.Values)
                {
                    if (selPrinter == null)
                    {
                        selPrinter = printer;
                    }
                    // Picks the smallest pending count; ties keep the earlier printer in
                    // dictionary order. With counts 3, 1, 1, the second printer is chosen.
                    if (selPrinter.getPrintingCount() > printer.getPrintingCount())
                    {
                        selPrinter = printer;
                    }
                }

                return selPrinter.addFile(file);
            }

            return false;
        }

        public bool addPrintTask(Object task)
        {
            // task must be a UserPrintModel, or model.PrintFiles throws once printers exist; every
            // entry in PrintFiles is cast to DocModel.
            UserPrintModel model = task as UserPrintModel;

            if (printDev != null && printDev.Count > 0)
            {
                IPrinter selPrinter = null;
                foreach (IPrinter printer in printDev.Values)
                {
                    if (selPrinter == null)
                    {
                        selPrinter = printer;
                    }
                    if (selPrinter.getPrintingCount() > printer.getPrintingCount())
                    {
                        selPrinter = printer;
                    }
                }

                // All documents of one order go to the same printer, chosen once before the loop.
                foreach (DocModel dm in model.PrintFiles)
                {
                    selPrinter.addFile(dm);
                }
                return true;
            }

            return false;
        }

        public int PrintNotify(Object file, Object status)
        {
            DocModel doc = file as DocModel;
            // status is a boxed bool from FilePrinter; true becomes "Printed" and false becomes
            // "Failed".
            if ((bool)status)
            {
                doc.PrintStatus = "Printed";
            }
            else
            {
                doc.PrintStatus = "Failed";
            }
            return 0;
        }
    }
}
