/*
 * Declares sequential ANSI layouts for two winspool structures so they can be passed to or read
 * from native printer calls; field order must stay as declared because marshalling follows it.
 */
using System;
using System.Runtime.InteropServices;

namespace ObveNia
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct PRINTER_DEFAULTS
    {
        public Int32 pDatatype;

        public Int32 pDevMode;

        public Int32 DesiredAccess;

    }


    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    struct PRINTER_INFO_2
    {
        /// <summary>
        /// Each LPStr field is marshalled as a pointer to a null-terminated ANSI string, not as
        /// inline characters.
        /// </summary>
        [MarshalAs(UnmanagedType.LPStr)]
        public string pServerName;
        [MarshalAs(UnmanagedType.LPStr)]
        public string pPrinterName;
        [MarshalAs(UnmanagedType.LPStr)]
        public string pShareName;
        [MarshalAs(UnmanagedType.LPStr)]
        public string pPortName;
        [MarshalAs(UnmanagedType.LPStr)]
        public string pDriverName;
        [MarshalAs(UnmanagedType.LPStr)]
        public string pComment;
        [MarshalAs(UnmanagedType.LPStr)]
        public string pLocation;
        /// <summary>
        /// Left as a raw pointer, so the device mode it addresses has to be marshalled separately.
        /// </summary>
        public IntPtr pDevMode;
        [MarshalAs(UnmanagedType.LPStr)]
        public string pSepFile;
        [MarshalAs(UnmanagedType.LPStr)]
        public string pPrintProcessor;
        [MarshalAs(UnmanagedType.LPStr)]
        public string pDatatype;
        [MarshalAs(UnmanagedType.LPStr)]
        public string pParameters;
        public IntPtr pSecurityDescriptor;
        public Int32 Attributes;
        public Int32 Priority;
        public Int32 DefaultPriority;
        public Int32 StartTime;
        public Int32 UntilTime;
        public Int32 Status;
        public Int32 cJobs;
        public Int32 AveragePPM;
    }

}
