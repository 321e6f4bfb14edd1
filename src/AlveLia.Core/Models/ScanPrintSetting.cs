/*
 * Holds the settings shared by the scan print screens in one static Current instance, which is
 * replaced whenever a mode starts. SetScan stores each scan by the current Paper value, so Paper
 * must be set before a result arrives. ResetForRescan goes back to the front and drops both
 * previews. PreviewData copies the scan fields into read-only properties for binding.
 */
using AlveLia.Core.GalsavoProtocol;
using AlveLia.Core.Properties;

namespace AlveLia.Core.Models
{
    /// <summary>
    /// スキャン結果(バインド用のプロパティ)
    /// </summary>
    public class PreviewData
    {
        /// <summary>
        /// Keeps the same pixel array references as the scan data rather than copies of them; d
        /// must not be null.
        /// </summary>
        public PreviewData(ScanData d, bool isFront)
        {
            Size = d.Size;
            Color1 = d.DrumColor1;
            Color2 = d.DrumColor2;
            ColorName1 = d.DrumColorName1;
            ColorName2 = d.DrumColorName2;
            Vertical = d.Vertical;
            Pixels1 = d.Pixels1;
            Pixels2 = d.Pixels2;
            IsFront = isFront;
        }

        public PreviewSize Size { get; }
        public int Color1 { get; }
        public int Color2 { get; }
        public string ColorName1 { get; }
        public string ColorName2 { get; }
        public bool Vertical { get; }
        public int[] Pixels1 { get; }
        public int[] Pixels2 { get; }

        /// <summary>
        /// 表面(両面印刷)
        /// </summary>
        public bool IsFront { get; }
    }

    /// <summary>
    /// スキャン印刷の共有設定: モード、用紙、スキャン結果、プログラム、印刷設定
    /// </summary>
    public class ScanPrintSetting
    {
        /// <summary>
        /// Starts with a default instance, so Current is set even before the first Start.
        /// </summary>
        public static ScanPrintSetting Current { get; private set; } = new ScanPrintSetting();

        public RequestValue.PrinterMode Mode { get; set; }

        /// <summary>
        /// スキャンする用紙(1:表 2:裏)
        /// </summary>
        public int Paper { get; set; } = 1;
        public PreviewData Front { get; set; }
        public PreviewData Back { get; set; }
        public ProgramCell Program { get; set; }
        public int[] DigitizeMask { get; set; }
        public PrintSetting Print { get; set; }

        /// <summary>
        /// モードを始める
        /// </summary>
        public static void Start(RequestValue.PrinterMode mode) => Current = new ScanPrintSetting { Mode = mode };

        /// <summary>
        /// 表面からスキャンし直す
        /// </summary>
        public void ResetForRescan()
        {
            Paper = 1;
            Front = Back = null;
        }

        /// <summary>
        /// スキャン結果を用紙に保存
        /// </summary>
        public void SetScan(ScanData d)
        {
            // Any Paper value other than 1, such as 2 or 0, stores the scan as Back.
            if (Paper == 1)
            {
                Front = new PreviewData(d, true);
            }
            else
            {
                Back = new PreviewData(d, false);
            }
        }

        /// <summary>
        /// モードの画面タイトル
        /// </summary>
        public static string Title(RequestValue.PrinterMode mode) => mode switch
        {
            RequestValue.PrinterMode.ScanPrint => Resources.TaStr0053,
            RequestValue.PrinterMode.TwoColor => Resources.TaStr0056,
            RequestValue.PrinterMode.Digitize => Resources.TaStr0057,
            _ => Resources.TaStr0058,
        };
    }
}
