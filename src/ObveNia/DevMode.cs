using System.Runtime.InteropServices;
using System.Windows.Interop;
using System.Windows;
using System.Drawing.Printing;

namespace ObveNia
{   
    /**************************
     * DEVMODE结构体
     **************************/
     [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
     public struct DEVMODE
     {
         [MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 32)] public string dmDeviceName;
         public short dmSpecVersion;           //dm_SpecVersion;  
         public short dmDriverVersion;         //dm_DriverVersion;  
         public short dmSize;                  //dm_Size;  
         public short dmDriverExtra;           //dm_DriverExtra;  
         public int dmFields;                 //dm_Fields;  
 
         public short dmOrientation;           //dm_Orientation;  
         public short dmPaperSize;             //dm_PaperSize;  
         public short dmPaperLength;           //dm_PaperLength;  
         public short dmPaperWidth;            //dm_PaperWidth;  
         public short dmScale;                 //dm_Scale;  
         public short dmCopies;                //dm_Copies;  
         public short dmDefaultSource;         //dm_DefaultSource;  
         public short dmPrintQuality;          //dm_PrintQuality;  
         public short dmColor;                 //dm_Color;  
         public short dmDuplex;                //dm_Duplex;  
         public short dmYResolution;           //dm_YResolution;  
         public short dmTTOption;              //dm_TTOption;  
         public short dmCollate;              //dm_Collate;  
         [MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 32)]
         public string dmFormName;            //dm_FormName;  
         public short dmLogPixels;          //dm_LogPixels;  
         public short dmBitsPerPel;          //dm_BitsPerPel;  
         public int dmPelsWidth;            //dm_PelsWidth;  
         public int dmPelsHeight;           //dm_PelsHeight;  
         public int dmDisplayFlags;         //dm_DisplayFlags;  
         public int dmDisplayFrequency;     //dm_DisplayFrequency;  
     }  

    #region DEVMODE共公用枚举
    public enum DmFields  // bit fields  
    {
        DM_ORIENTATION = 0x00000001,
        DM_PAPERSIZE = 0x00000002,
        DM_PAPERLENGTH = 0x00000004,
        DM_PAPERWIDTH = 0x00000008,
        DM_SCALE = 0x00000010,
        DM_COPIES = 0x00000100,
        DM_DEFAULTSOURCE = 0x00000200,
        DM_PRINTQUALITY = 0x00000400,
        DM_COLOR = 0x00000800,
        DM_DUPLEX = 0x00001000,
        DM_YRESOLUTION = 0x00002000,
        DM_TTOPTION = 0x00004000,
        DM_COLLATE = 0x00008000,
        DM_FORMNAME = 0x00010000,
        DM_LOGPIXELS = 0x00020000,
        DM_BITSPERPEL = 0x00040000,
        DM_PELSWIDTH = 0x00080000,
        DM_PELSHEIGHT = 0x00100000,
        DM_DISPLAYFLAGS = 0x00200000,
        DM_DISPLAYFREQUENCY = 0x00400000,
        DM_ICMMETHOD = 0x00800000,
        DM_ICMINTENT = 0x01000000,
        DM_MEDIATYPE = 0x02000000,
        DM_DITHERTYPE = 0x04000000,
        DM_PANNINGWIDTH = 0x08000000,
        DM_PANNINGHEIGHT = 0x10000000,
    }  
  
    /** 
     *PAPER_SIZE普通纸张尺寸 
     */  
     public enum PaperSize  
    {  
        //Letter 8 1/2 x 11 in  
        DMPAPER_LETTER = 1,  
        //Letter Small 8 1/2 x 11 in  
        DMPAPER_LETTERSMALL = 2,  
        //Tabloid 11 x 17 in  
        DMPAPER_TABLOID = 3,  
        //Ledger 17 x 11 in  
        DMPAPER_LEDGER = 4,  
        //Legal 8 1/2 x 14 in  
        DMPAPER_LEGAL = 5,  
        //Statement 5 1/2 x 8 1/2 in  
        DMPAPER_STATEMENT = 6,  
        //Executive 7 1/4 x 10 1/2 in  
        DMPAPER_EXECUTIVE = 7,  
        //A3 297 x 420 mm  
        DMPAPER_A3 = 8,  
        //A4 210 x 297 mm  
        DMPAPER_A4 = 9,  
        //A4 Small 210 x 297 mm  
        DMPAPER_A4SMALL = 10,  
        //A5 148 x 210 mm  
        DMPAPER_A5 = 11,  
        //B4 250 x 354 mm  
        DMPAPER_B4 = 12,  
        //B5 182 x 257 mm  
        DMPAPER_B5 = 13,  
        //Folio 8 1/2 x 13 in  
        DMPAPER_FOLIO = 14,  
        //Quarto 215 x 275 mm  
        DMPAPER_QUARTO = 15,  
        //10 x 14 in  
        DMPAPER_10X14 = 16,  
        //11 x 17 in  
        DMPAPER_11X17 = 17,  
        //Note 8 1/2 x 11 in  
        DMPAPER_NOTE = 18,  
        //Envelope #9 3 7/8 x 8 7/8  
        DMPAPER_ENV_9 = 19,  
        //Envelope #10 4 1/8 x 9 1/2  
        DMPAPER_ENV_10 = 20,  
        //Envelope #11 4 1/2 x 10 3/8  
        DMPAPER_ENV_11 = 21,  
        //Envelope #12 4 \276 x 11  
        DMPAPER_ENV_12 = 22,  
        //Envelope #14 5 x 11 1/2  
        DMPAPER_ENV_14 = 23,  
        //C size sheet  
        DMPAPER_CSHEET = 24,  
        //D size sheet  
        DMPAPER_DSHEET = 25,  
        //E size sheet  
        DMPAPER_ESHEET = 26,  
        //Envelope DL 110 x 220mm  
        DMPAPER_ENV_DL = 27,  
        //Envelope C5 162 x 229 mm  
        DMPAPER_ENV_C5 = 28,  
        //Envelope C3  325 x 450 mm  
        DMPAPER_ENV_C3 = 29,  
        //Envelope C4  229 x 324 mm  
        DMPAPER_ENV_C4 = 30,  
        //Envelope C6  114 x 162 mm  
        DMPAPER_ENV_C6 = 31,  
        //Envelope C65 114 x 229 mm  
        DMPAPER_ENV_C65 = 32,  
        //Envelope B4  250 x 353 mm  
        DMPAPER_ENV_B4 = 33,  
        //Envelope B5  176 x 250 mm  
        DMPAPER_ENV_B5 = 34,  
        //Envelope B6  176 x 125 mm  
        DMPAPER_ENV_B6 = 35,  
        //Envelope 110 x 230 mm  
        DMPAPER_ENV_ITALY = 36,  
        //Envelope Monarch 3.875 x 7.5 in  
        DMPAPER_ENV_MONARCH = 37,  
        //6 3/4 Envelope 3 5/8 x 6 1/2 in  
        DMPAPER_ENV_PERSONAL = 38,  
        //US Std Fanfold 14 7/8 x 11 in  
        DMPAPER_FANFOLD_US = 39,  
        //German Std Fanfold 8 1/2 x 12 in  
        DMPAPER_FANFOLD_STD_GERMAN = 40,  
        //German Legal Fanfold 8 1/2 x 13 in  
        DMPAPER_FANFOLD_LGL_GERMAN = 41,  
        DMPAPER_USER = 256,  
        DMPAPER_FIRST = DMPAPER_LETTER,  
        DMPAPER_LAST  = DMPAPER_USER  
  
    }  

    /** 
     *PAPER_SOURCE打印纸张来源枚举 
     */  
     public  enum PaperSource  
    {  
        //Upper paper bin  
        DMBIN_UPPER = 1,  
        //Lower paper bin  
        DMBIN_LOWER = 2,  
        //Middle paper bin  
        DMBIN_MIDDLE = 3,  
        //Manual paper feed  
        DMBIN_MANUAL = 4,  
        //Envelope feeder  
        DMBIN_ENVELOPE = 5,  
        //Manual envelope feed  
        DMBIN_ENVMANUAL = 6,  
        //Auto paper source selection  
        DMBIN_AUTO = 7,  
        //Tractor feed  
        DMBIN_TRACTOR = 8,  
        //Small format  
        DMBIN_SMALLFMT = 9,  
        //Large format  
        DMBIN_LARGEFMT = 10,  
        //Large capacity  
        DMBIN_LARGECAPACITY = 11,  
        //Cassette  
        DMBIN_CASSETTE = 14,  
        //Form source  
        DMBIN_FORMSOURCE = 15,  
        //Draft mode in low resolution  
        DMRES_DRAFT = -1,  
        //Low resolution (e.g. 72 DPI on 300 DPI printer  
        DMRES_LOW = -2,  
        //Medium resolution (e.g. 150 DPI on 300 DPI printer)  
        DMRES_MEDIUM = -3,  
        //High resolution  
        DMRES_HIGH = -4  
  
    }  

    /** 
     *PAGE_ORIENTATION页面方向枚举 
     */  
     public  enum PageOrientation  
    {  
        DMORIENT_PORTRAIT = 1,  
        DMORIENT_LANDSCAPE = 2  
    }  

    /** 
     *PAGE_DUPLEX打印页双面设置 
     */  
     public enum PageDuplex  
    {  
        //横向双面   
        DMDUP_HORIZONTAL = 3,  
        //单面   
        DMDUP_SIMPLEX = 1,  
        //垂直双面   
        DMDUP_VERTICAL = 2  
    }  
    #endregion 
}
