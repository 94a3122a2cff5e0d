/*
 * Declares the shared enumerations and plain value structs for the namespace. These cover view and
 * print grid shapes, save and file kinds, demodulation and trace selectors, off-band labels, and
 * the page setting and layout records. None of them holds logic. Their meaning rests on their
 * integer values, which are set explicitly for some members and otherwise counted up from the
 * member before.
 */
using System;

   namespace Agilent.N9340B.STK
   {
       
       /// <summary>
       /// This enum and ePrintGrid share member names but not values: Fixed2C1R is 2 here and 4 in
       /// ePrintGrid. Converting between the two must go by name, not by a numeric cast.
       /// </summary>
       public enum eMonitorGrid
       { 
           FixedSingle,//--------------0 Single--------------
           Fixed1C2R,//----------------1 1C2R
           Fixed2C1R,//----------------2 2C1R
           Fixed2C2R//-----------------3 2C2R
       }

       public enum eSaveType
       {
           TimeSpanSave,//-----------------0 TimeSpan
           TimePointSave,//----------------1 TimePoint
           FrameNumSave//------------------2 FrameNum
       }

       /// <summary>
       /// DAT is pinned to 1, so the later members count up from it: CRT is 10 and STD is 15.
       /// default(eFileType) is 0, which matches no member.
       /// </summary>
       public enum eFileType
       {
           DAT = 1,//-----------------------------1 DAT
           CHP,
           ACP,
           OBW,
           FSM,
           SEM,
           SPE,
           TGN,
           DEM,//-----------------------------9 DEM
           CRT,
           ALL,
           JPG,
           MSK,
           ANT,
           STD
       }
       /// <summary>
       /// No member has an explicit value, so AFM is 0 and AFSK_EYE is 5. Inserting a member shifts
       /// every later value.
       /// </summary>
       public enum eDEMFileType
       {
           AFM,
           AFSK,
           AFSK_WAVE,
           AFSK_ERROR,
           AFSK_SYMBOL,
           AFSK_EYE
       }

       public enum eAFMType
       {
           AM = 0,
           FM = 1
       }

       public enum eAFSKType
       {
           ASK = 0,
           FSK = 1
       }

       public enum ePrintType
       { 
           PrintGraph,//-----------------------------0 PrintGraph
           PrintFile//-----------------------------1 PrintFile
       }

       public enum ePrintGrid
       { 
           FixedSingle,//--------------0 Single--------------
           Fixed1C2R,//----------------1 1C2R
           Fixed1C3R,//----------------2 1C3R
           Fixed1C4R,//----------------3 1C4R
           Fixed2C1R,//----------------4 2C1R
           Fixed2C2R//----------------5 2C2R
       }

       public enum ePaletteType
       { 
           Color,
           Gray
       }

       public enum eSpecView
       { 
            Up,//----------------------0 
            Down,//---------------------1 
            Home,//---------------------2 
            PageUp,//------------------3 
            PageDown,//----------------4 
            End,//---------------------5
            Capture//------------------6
       }

       public enum eSpecViewType
       { 
                SpecOnly,//----------------0 
                TraceOnly,//----------------1 
                SpecAndTrace//---------------2 
       }

       public enum eInstrumentHandleType
       { 
           FileManager,//---------------0 
           Monitor,//-------------------1
           SCPIDebug,//-----------------2
           Upgrade,//-------------------3
           SpecMonitor//----------------4
       }

       /// <summary>
       /// Every value is fixed explicitly, so reordering the members would not change their
       /// numbers.
       /// </summary>
       public enum eTraceModes
       {
           CLEARWRITE = 0,
           MAXHOLD = 1,
           MINHOLD = 2,
           VIEW = 3,
           BLANK = 4
       }

       /// <summary>
       /// A through E take 0 to 4 implicitly and TOTAL is set to 5, which equals the number of
       /// bands. TOTAL must be raised by hand if a band is added.
       /// </summary>
       public enum eOffBand
       {
           A, B, C, D, E,
           TOTAL = 5
       }

       /// <summary>
       /// Numbering starts at 1, so an uninitialised field of this type holds 0, which is none of
       /// the three codes.
       /// </summary>
       public enum DEFSCPICODE_INSTRUMENT
       {
           DEFSCPICODE_BASIC = 1,
           DEFSCPICODE_TRACE = 2,
           DEFSCPICODE_TRACEDATA = 3
       }

       /// <summary>
       /// This is a value type, so a copy read from a field is independent and any edits must be
       /// assigned back.
       /// </summary>
       public struct sPrintPageSetting
       {
           public System.Drawing.Rectangle _PageRect;
           public System.Drawing.Rectangle _MarginRect;
           public bool _Landscape;
       }

       /// <summary>
       /// The header, body and footer are nested value types held in fields. Reading _PageHeader
       /// into a local copies it, so changes must be written back. _LogoIMG is a reference, though,
       /// so the copy shares the same Image object.
       /// </summary>
       public struct sPrintPageLayout
       {           
           public struct PageHeader
           {         
              public bool _flag_Visible;
              public bool _flag_Logo;
              public bool _flag_Text;
              public System.Drawing.Rectangle _Rect;
              public System.Drawing.Rectangle _LogoRect;
              public System.Drawing.Rectangle _TextRect;
              public string _LogoPath;
              public System.Drawing.Image _LogoIMG;
              public string _Text;
           }
           public PageHeader _PageHeader;
           public struct PageBody
           { 
              public bool _flag_Theme;
              public bool _flag_PrintGrid;
              public bool _flag_PirntRelatedInfo;
              public System.Drawing.Rectangle _Rect;
              public System.Drawing.Rectangle _ThemeRect;
              public System.Drawing.Rectangle _ContentRect;
              public System.Drawing.Rectangle _ContentRect0;
              public System.Drawing.Rectangle _ContentRect1;
              public System.Drawing.Rectangle _ContentRect2;
              public System.Drawing.Rectangle _ContentRect3;
              public string _Theme;
              public ePrintGrid _PageGrid;
           }
           public PageBody _PageBody;
           public struct PageFooter
           { 
               public bool _flag_Visible;
              public bool _flag_OperatorName;
              public bool _flag_PrintDateTime;
              public bool _flag_ConfirmSign;
              public bool _flag_PageNumber;
              public System.Drawing.Rectangle _Rect;
              public System.Drawing.Rectangle _OperatorNameRect;
              public System.Drawing.Rectangle _PrintDataTimeRect;
              public System.Drawing.Rectangle _ConfirmSignRect;
              public System.Drawing.Rectangle _PageNumberRect;
              public string _OperatorName1;
              public string _OperatorName0;
              public string _OperatorName;
              public string _PrintDateTime;
              public string _ConfirmSign;
              public string _PageNumber;
           }
           public PageFooter _PageFooter;
       }
   }
