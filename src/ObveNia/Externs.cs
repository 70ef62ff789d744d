/*
 * Imports winspool's SetDefaultPrinter, which FilePrinter calls before each print job.
 */
using System;
using System.Drawing.Printing;
using System.Runtime.InteropServices;

namespace ObveNia
{
    class Externs
    {
        [DllImport("winspool.drv", EntryPoint = "SetDefaultPrinter")]
        public static extern bool SetDefaultPrinter(String Name);

    }

}
