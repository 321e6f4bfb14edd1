/*
 * Data exchanged with the printer sequences: the result code each sequence returns, the printer
 * modes sent in requests, and plain field classes that carry a state poll, a scanned preview and
 * the print settings.
 */
using AlveLia.Core.Models;

namespace AlveLia.Core.GalsavoProtocol
{
    /// <summary>
    /// 通信シーケンスの結果
    /// </summary>
    public enum StatusCode { Success, PrinterError, Busy, Disconnected, CommunicationError }

    /// <summary>
    /// 要求パラメーター値
    /// </summary>
    public static class RequestValue
    {
        /// <summary>
        /// プリンターモード
        /// </summary>
        public enum PrinterMode { ScanPrint, TwoColor, Duplex, Digitize }
    }

    /// <summary>
    /// プリンター状態(エラーなしはError = null)
    /// </summary>
    public class PrinterState
    {
        public bool IsIdle;
        public ErrorInfo Error;
    }

    /// <summary>
    /// スキャン結果(プレビュー)。Vertical = 横向きで届くのでビューで90°回転する
    /// </summary>
    public class ScanData
    {
        public PreviewSize Size;
        public bool Vertical;
        public int DrumColor1;
        public int DrumColor2;
        public string DrumColorName1;
        public string DrumColorName2;
        // ARGB(濃度をアルファとする黒)。Pixels2は二色目(2色モード以外はnull)
        public int[] Pixels1;
        public int[] Pixels2;
    }

    /// <summary>
    /// 印刷設定
    /// </summary>
    public class PrintSetting
    {
        public RequestValue.PrinterMode Mode;
        /// <summary>
        /// Copies and Nup default to 1 when they aren't set.
        /// </summary>
        public int Copies = 1;
        public bool Continuous;
        public bool TapeSorter;
        public bool PaperSorter;
        public int Nup = 1;
        /// <summary>
        /// Null means no mask is sent; otherwise each int goes out as four bytes after the print
        /// packet.
        /// </summary>
        public int[] DigitizeMask;
    }
}
