/*
 * Reads key=value text lines and copies each recognised value into the shared document and
 * watermark settings held on FrmMain (FrmMain.BookSetting, FrmMain.WmSetting, FrmMain.UserLogin,
 * FrmMain.UserPass). LoadExternal goes through the lines in order and matches each key exactly. It
 * parses each value to the type of its target property. A value that is missing, equal to NULL or
 * not parseable leaves the earlier value in place, so repeating a key lets the last valid line
 * win. SyteriaDocSetting and SyteriaDocWatermark only hold the values and have no logic of their
 * own.
 */
using System;
using System.Web;
using System.Net.Sockets;
using System.Security;
using EltaTec;

namespace FenleTia
{
    /// <summary>
    /// Per-document values filled from key=value lines by the static LoadExternal. LoadExternal
    /// always writes into the instance at FrmMain.BookSetting, never into a new object, so that
    /// instance must exist before the call.
    /// </summary>
    class SyteriaDocSetting
    {
        /// <summary>
        /// String members are stored as the trimmed text from the input line; LoadExternal does not
        /// parse them into dates, numbers or other types.
        /// </summary>
        public string SyncTime { get; set; }
        public string Hardware1 { get; set; }
        public string Hardware2 { get; set; }
        public string DocId { get; set; }
        /// <summary>
        /// LoadExternal has no key for DocCreate, DocExpire, DocPath, ServPri or ServSec, so these
        /// keep whatever other code assigns.
        /// </summary>
        public string DocCreate { get; set; }
        public string DocExpire { get; set; }
        public string CheckoutCreate { get; set; }
        public string CheckoutExpire { get; set; }
        /// <summary>
        /// DocView and the other flags below are set only when the text parses with bool.TryParse,
        /// which accepts True or False in any letter case but not 1 or 0.
        /// </summary>
        public bool DocView { get; set; }
        public int DocViewNum { get; set; }
        public bool DocCopyText { get; set; }
        public bool DocOffline { get; set; }
        public int DocOfflineNum { get; set; }
        public bool DocPrint { get; set; }
        public int DocPrintNum { get; set; }
        public string DocPath { get; set; }
        public string ServPri { get; set; }
        public string ServSec { get; set; }

        /// <summary>
        /// Applies each line of arrtemp to the shared settings in array order, so a later line with
        /// the same key overwrites an earlier one. An empty array changes nothing. A null array
        /// throws before the loop starts.
        /// </summary>
        public static void LoadExternal(string[] arrtemp)
        {
            for (int t = 0; t < arrtemp.Length; t++)
            {
                var strline = (string) arrtemp[t];
                // Splitting on every '=' keeps only the text between the first and second '='. For
                // example, WmText=a=b stores a. A line without '=' yields one element, and reading
                // arrContent[1] then throws an exception that the catch below handles.
                var arrContent = strline.Split('=');
                // The try sits inside the loop, so a failing line is reported and the next line is
                // still processed.
                try
                {
                    // Keys are matched case-sensitively and without trimming, so " DocId=5" or
                    // "docid=5" matches no case and is ignored silently.
                    switch ((arrContent[0]))
                    {
                        case "SyncTime":
                            // String keys use this pattern: an empty value or the literal NULL
                            // leaves the setting unchanged. The NULL test runs on the untrimmed
                            // value, so only NULL written directly after the '=' is skipped.
                            if (!String.IsNullOrEmpty(arrContent[1]))
                                if (arrContent[1] != "NULL") FrmMain.BookSetting.SyncTime = arrContent[1].Trim();
                            break;

                        case "Hardware1":
                            if (!String.IsNullOrEmpty(arrContent[1]))
                                if (arrContent[1] != "NULL") FrmMain.BookSetting.Hardware1 = arrContent[1].Trim();
                            break;

                        case "Hardware2":
                            if (!String.IsNullOrEmpty(arrContent[1]))
                                if (arrContent[1] != "NULL") FrmMain.BookSetting.Hardware2 = arrContent[1].Trim();
                            break;

                        // UserLogin and UserPass go to static members of FrmMain rather than into
                        // BookSetting.
                        case "UserLogin":
                            if (!String.IsNullOrEmpty(arrContent[1]))
                                if (arrContent[1] != "NULL") FrmMain.UserLogin = arrContent[1].Trim();
                            break;

                        case "UserPass":
                            if (!String.IsNullOrEmpty(arrContent[1]))
                                if (arrContent[1] != "NULL") FrmMain.UserPass = arrContent[1].Trim();
                            break;

                        case "CheckoutCreate":
                            if (!String.IsNullOrEmpty(arrContent[1]))
                                if (arrContent[1] != "NULL") FrmMain.BookSetting.CheckoutCreate = arrContent[1].Trim();
                            break;

                        case "CheckoutExpire":
                            if (!String.IsNullOrEmpty(arrContent[1]))
                                if (arrContent[1] != "NULL") FrmMain.BookSetting.CheckoutExpire = arrContent[1].Trim();
                            break;

                        case "DocId":
                            if (!String.IsNullOrEmpty(arrContent[1]))
                                if (arrContent[1] != "NULL") FrmMain.BookSetting.DocId = arrContent[1].Trim();
                            break;

                        case "DocPrint":
                            bool isDocPrint;
                            // TryParse guards the assignment, so bool.Parse here always receives
                            // text that TryParse has already accepted.
                            if (bool.TryParse((string) arrContent[1].Trim(), out isDocPrint))
                                FrmMain.BookSetting.DocPrint = bool.Parse((string) arrContent[1].Trim());
                            break;

                        case "DocPrintNum":
                            int integerPrint;
                            // int.TryParse returns false for non-numeric or out-of-range text, for
                            // example 99999999999. In that case DocPrintNum keeps its earlier
                            // value.
                            if (int.TryParse((string) arrContent[1].Trim(), out integerPrint))
                                FrmMain.BookSetting.DocPrintNum = integerPrint;
                            break;

                        case "DocViewNum":
                            int integerView;
                            if (int.TryParse((string) arrContent[1].Trim(), out integerView))
                                FrmMain.BookSetting.DocViewNum = integerView;
                            break;

                        // The input key must be spelled DocCoypyText exactly as written here; it
                        // fills the DocCopyText property.
                        case "DocCoypyText":
                            bool isDocCoypyText;
                            if (bool.TryParse((string)arrContent[1].Trim(), out isDocCoypyText))
                                FrmMain.BookSetting.DocCopyText = isDocCoypyText;
                            break;

                        case "DocOffline":
                            bool isDocOffline;
                            if (bool.TryParse((string) arrContent[1].Trim(), out isDocOffline))
                                FrmMain.BookSetting.DocOffline = isDocOffline;
                            break;

                        case "DocOfflineNum":
                            int integerOffline;
                            if (int.TryParse((string) arrContent[1].Trim(), out integerOffline))
                                FrmMain.BookSetting.DocOfflineNum = integerOffline;
                            break;

                        // Keys starting with Wm fill FrmMain.WmSetting, which must also be
                        // non-null. Otherwise every such line throws and is reported by the catch.
                        case "WmShowUser":
                            bool isWmShowUser;
                            if (bool.TryParse((string) arrContent[1].Trim(), out isWmShowUser))
                                FrmMain.WmSetting.wmShowUser = isWmShowUser;
                            break;

                        case "WmShowDate":
                            bool isWmShowDate;
                            if (bool.TryParse((string) arrContent[1].Trim(), out isWmShowDate))
                                FrmMain.WmSetting.wmShowDate = isWmShowDate;
                            break;

                        case "WmPrint":
                            bool isWmPrint;
                            if (bool.TryParse((string) arrContent[1].Trim(), out isWmPrint))
                                FrmMain.WmSetting.wmPrint = isWmPrint;
                            break;

                        case "WmText":
                            if (!String.IsNullOrEmpty(arrContent[1]))
                                if (arrContent[1] != "NULL") FrmMain.WmSetting.wmText = arrContent[1].Trim();
                            break;

                        case "WmTextOp":
                            // double.TryParse uses the current culture, so whether 0.5 or 0,5 is
                            // accepted depends on the machine's regional settings.
                            double iswmTextOp;
                            if (double.TryParse((string) arrContent[1].Trim(), out iswmTextOp))
                                FrmMain.WmSetting.wmTextOp = iswmTextOp;
                            break;

                        case "WmTextScale":
                            double iswmTextScale;
                            if (double.TryParse((string) arrContent[1].Trim(), out iswmTextScale))
                                FrmMain.WmSetting.wmTextScale = iswmTextScale;
                            break;

                        case "WmTextRotate":
                            double iswmTextRotate;
                            if (double.TryParse((string) arrContent[1].Trim(), out iswmTextRotate))
                                FrmMain.WmSetting.wmTextRotate = iswmTextRotate;
                            break;

                        case "WmUrl":
                            if (!String.IsNullOrEmpty(arrContent[1]))
                                if (arrContent[1] != "NULL") FrmMain.WmSetting.wmUrl = arrContent[1].Trim();
                            break;

                        case "WmImg":
                            if (!String.IsNullOrEmpty(arrContent[1]))
                                if (arrContent[1] != "NULL") FrmMain.WmSetting.wmImage = arrContent[1].Trim();
                            break;

                        case "WmImgOp":
                            double iswmImageOp;
                            if (double.TryParse((string) arrContent[1].Trim(), out iswmImageOp))
                                FrmMain.WmSetting.wmImageOp = iswmImageOp;
                            break;

                        case "WmImgScale":
                            double iswmImageScale;
                            if (double.TryParse((string) arrContent[1].Trim(), out iswmImageScale))
                                FrmMain.WmSetting.wmImageScale = iswmImageScale;
                            break;

                        case "WmTextPos":
                            // Positions are stored as the parsed integer with no range check.
                            int iswmTextPos;
                            if (int.TryParse((string) arrContent[1].Trim(), out iswmTextPos))
                                FrmMain.WmSetting.wmTextPos = iswmTextPos;
                            break;

                        case "WmImgPos":
                            int iswmImagePos;
                            if (int.TryParse((string) arrContent[1].Trim(), out iswmImagePos))
                                FrmMain.WmSetting.wmImagePos = iswmImagePos;
                            break;

                        case "WmTextShow":
                            bool iswmTextShow;
                            if (bool.TryParse((string) arrContent[1].Trim(), out iswmTextShow))
                                FrmMain.WmSetting.wmTextShow = iswmTextShow;
                            break;

                        case "WmImgShow":
                            bool iswmImageShow;
                            if (bool.TryParse((string) arrContent[1].Trim(), out iswmImageShow))
                                FrmMain.WmSetting.wmImageShow = iswmImageShow;
                            break;

                        case "DocView":
                            bool isDocView;
                            if (bool.TryParse((string) arrContent[1].Trim(), out isDocView))
                                FrmMain.BookSetting.DocView = isDocView;
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // The message box shows the full exception text, including the stack trace,
                    // once for each failing line.
                    SyteriaMessageBox.Show(ex.ToString());
                }
            }
        }
    }

    /// <summary>
    /// Watermark values filled by LoadExternal through FrmMain.WmSetting. Note that the input keys
    /// use Img where the properties use Image, for example WmImgOp fills wmImageOp.
    /// </summary>
    class SyteriaDocWatermark
    {
        public bool wmPrint { get; set; }
        public bool wmShowUser { get; set; }
        public bool wmShowDate { get; set; }
        public bool wmTextShow { get; set; }
        public int wmTextPos { get; set; }
        /// <summary>
        /// LoadExternal has no key for wmTextFont or wmImageRotate, so only other code sets them.
        /// </summary>
        public string wmTextFont { get; set; }
        public string wmText { get; set; }
        public double wmTextOp { get; set; }
        public double wmTextScale { get; set; }
        public double wmTextRotate { get; set; }
        public bool wmImageShow { get; set; }
        public int wmImagePos { get; set; }
        public string wmUrl { get; set; }
        public string wmImage { get; set; }
        public double wmImageOp { get; set; }
        public double wmImageScale { get; set; }
        public double wmImageRotate { get; set; }
    }
}
