/*
 * Reads or writes a printer's copy count and duplex mode through the Windows print spooler.
 * ChangePrinterSetting opens the printer, copies its PRINTER_INFO_2 and current DEVMODE into
 * unmanaged buffers, and then either fills the PrinterSettings from dmCopies and dmDuplex, or
 * writes new values into the DEVMODE, has the driver merge them with DocumentProperties and stores
 * the result with SetPrinter at level 2. Once OpenPrinter succeeds, both buffers and the handle
 * are released in the finally block on every return path.
 */
using System;
using System.Drawing.Printing;
using System.Runtime.InteropServices;

namespace ObveNia
{
    /// <summary>
    ///  通过 Windows 打印后台（winspool.drv）修改打印机的 DEVMODE：份数、双面
    /// </summary>
    class CustomPrinterSettings
    {
        const int PRINTER_ACCESS_ADMINISTER = 0x4;
        const int PRINTER_ACCESS_USE = 0x8;
        const int STANDARD_RIGHTS_REQUIRED = 0xF0000;
        /// <summary>
        /// Evaluates to 0xF000C; administer access is what SetPrinter needs to change printer
        /// settings, and it is requested even when only reading.
        /// </summary>
        const int PRINTER_ALL_ACCESS = STANDARD_RIGHTS_REQUIRED | PRINTER_ACCESS_ADMINISTER | PRINTER_ACCESS_USE;
        /// <summary>
        /// Mode bits for DocumentProperties: OUT has the driver write its DEVMODE to the output
        /// buffer, IN has it merge the fields flagged in the input's dmFields.
        /// </summary>
        const int DM_OUT_BUFFER = 2;
        const int DM_IN_BUFFER = 8;

        [DllImport("winspool.drv", CharSet = CharSet.Ansi, SetLastError = true)]
        static extern bool OpenPrinter(String pPrinterName, out IntPtr hPrinter, ref PRINTER_DEFAULTS pDefault);

        [DllImport("winspool.drv", CharSet = CharSet.Ansi, SetLastError = true)]
        static extern bool GetPrinter(IntPtr hPrinter, int Level, IntPtr pPrinter, int cbBuf, out int pcbNeeded);

        [DllImport("winspool.drv", CharSet = CharSet.Ansi, SetLastError = true)]
        static extern int DocumentProperties(IntPtr hwnd, IntPtr hPrinter, String pDeviceName, IntPtr pDevModeOutput, IntPtr pDevModeInput, int fMode);

        [DllImport("winspool.drv", CharSet = CharSet.Ansi, SetLastError = true)]
        static extern bool SetPrinter(IntPtr hPrinter, int Level, IntPtr pPrinter, int Command);

        [DllImport("winspool.drv", SetLastError = true)]
        static extern bool ClosePrinter(IntPtr hPrinter);

        /// <summary>
        ///  bSave 为 true：把 ps 的份数、双面 写入打印机；否则 从打印机 读出到 ps
        /// </summary>
        public bool ChangePrinterSetting(String printerName, ref PrinterSettings ps, bool bSave)
        {
            PRINTER_DEFAULTS pd = new PRINTER_DEFAULTS();
            pd.DesiredAccess = PRINTER_ALL_ACCESS;
            IntPtr hPrinter;
            // Returns before the try block so finally never calls ClosePrinter on a handle that
            // was not opened.
            if (!OpenPrinter(printerName, out hPrinter, ref pd))
            {
                return false;
            }
            IntPtr pInfo = IntPtr.Zero;
            IntPtr pDevMode = IntPtr.Zero;
            try
            {
                int needed;
                // A first call with no buffer and size 0 only reports the needed byte count; its
                // boolean result is ignored because it fails for lack of space.
                GetPrinter(hPrinter, 2, IntPtr.Zero, 0, out needed);
                if (needed <= 0)
                {
                    return false;
                }
                // The buffer holds the structure plus the strings its fields point to, so it must
                // stay allocated until SetPrinter has run.
                pInfo = Marshal.AllocHGlobal(needed);
                if (!GetPrinter(hPrinter, 2, pInfo, needed, out needed))
                {
                    return false;
                }
                // The managed copy's pointer fields still point into pInfo.
                PRINTER_INFO_2 info = (PRINTER_INFO_2)Marshal.PtrToStructure(pInfo, typeof(PRINTER_INFO_2));

                // 取打印机当前的 DEVMODE
                int size = DocumentProperties(IntPtr.Zero, hPrinter, printerName, IntPtr.Zero, IntPtr.Zero, 0);
                // With no buffers and mode 0, DocumentProperties returns the full DEVMODE size
                // including driver-private bytes, so the buffer is sized by this and not by the
                // managed struct.
                if (size <= 0)
                {
                    return false;
                }
                pDevMode = Marshal.AllocHGlobal(size);
                if (DocumentProperties(IntPtr.Zero, hPrinter, printerName, pDevMode, IntPtr.Zero, DM_OUT_BUFFER) < 0)
                {
                    return false;
                }
                // Only the public fields are copied out; any driver-private tail stays in pDevMode
                // and goes back to the driver unchanged.
                DEVMODE dm = (DEVMODE)Marshal.PtrToStructure(pDevMode, typeof(DEVMODE));

                // Read mode returns here and never calls SetPrinter.
                if (!bSave)
                {
                    ps.Copies = dm.dmCopies;
                    // The raw DMDUP values 1, 2 and 3 line up with Duplex.Simplex, Vertical and
                    // Horizontal, so a direct cast works.
                    ps.Duplex = (Duplex)dm.dmDuplex;
                    return true;
                }

                // Without these flags the DM_IN_BUFFER merge below would ignore the new copies and
                // duplex values.
                dm.dmFields |= (int)(DmFields.DM_COPIES | DmFields.DM_DUPLEX);
                dm.dmCopies = ps.Copies;
                switch (ps.Duplex)
                {
                    case Duplex.Vertical:
                        dm.dmDuplex = (short)PageDuplex.DMDUP_VERTICAL;
                        break;
                    case Duplex.Horizontal:
                        dm.dmDuplex = (short)PageDuplex.DMDUP_HORIZONTAL;
                        break;
                    // Duplex.Default and Duplex.Simplex both end up as single-sided.
                    default:
                        dm.dmDuplex = (short)PageDuplex.DMDUP_SIMPLEX;
                        break;
                }
                // Writes the edited public fields over the start of the buffer and leaves the
                // private tail as it was.
                Marshal.StructureToPtr(dm, pDevMode, false);
                // Input and output are the same buffer, so the driver's validated result replaces
                // the edited DEVMODE in place.
                if (DocumentProperties(IntPtr.Zero, hPrinter, printerName, pDevMode, pDevMode, DM_IN_BUFFER | DM_OUT_BUFFER) < 0)
                {
                    return false;
                }

                // 写回打印机
                info.pDevMode = pDevMode;
                // A null security descriptor makes SetPrinter leave the printer's security
                // unchanged.
                info.pSecurityDescriptor = IntPtr.Zero;
                Marshal.StructureToPtr(info, pInfo, false);
                // Command 0 means apply the supplied settings, not a control command such as pause
                // or purge.
                bool ok = SetPrinter(hPrinter, 2, pInfo, 0);
                // Frees any unmanaged memory StructureToPtr allocated for the structure's fields
                // before the buffer itself is freed in finally.
                Marshal.DestroyStructure(pInfo, typeof(PRINTER_INFO_2));
                return ok;
            }
            finally
            {
                if (pInfo != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(pInfo);
                }
                if (pDevMode != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(pDevMode);
                }
                ClosePrinter(hPrinter);
            }
        }
    }
}
