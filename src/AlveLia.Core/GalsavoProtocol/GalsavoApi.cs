/*
 * Runs the printer request and reply sequences over the USB service. Each public sequence goes
 * through Run, which holds one lock, returns Disconnected when the USB service reports no
 * connection, and turns any thrown exception into CommunicationError after logging it. A request
 * is a one-line XML packet holding a Command element and parameters. The reply packet is parsed up
 * to its closing tag, and Status maps its Status element to a result. Error replies open the error
 * screen once per error code, tracked in the shared shownErrorCode. Raw data such as preview
 * planes, masks and program files follows the packets.
 */
using AlveLia.Core.Models;
using AlveLia.Core.Services;
using MvvmCross;
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace AlveLia.Core.GalsavoProtocol
{
    /// <summary>
    /// Galsavoプロトコル: IUsbService上のXMLパケット(要求 Command、応答 Status)と後続の生データ
    /// </summary>
    public static class GalsavoApi
    {
        // 通信の排他
        static readonly object lockObject = new object();

        // 表示中のエラー画面のエラーコード(なければnull)
        static string shownErrorCode;

        /// <summary>
        /// 開始タグの位置(なければ-1)
        /// </summary>
        public static int HasStartTag(byte[] bytes) => bytes.AsSpan().IndexOf("<Galsavo>"u8);

        /// <summary>
        /// 終了タグを受信したか
        /// </summary>
        public static bool HasEndTag(byte[] bytes) => bytes.AsSpan().IndexOf("</Galsavo>"u8) >= 0;

        /// <summary>
        /// 接続が切れた(表示中のエラー画面はない)
        /// </summary>
        public static void Disconnected() => shownErrorCode = null;

        /// <summary>
        /// 状態取得(エラーが解除されたらエラー画面を閉じる)
        /// </summary>
        public static StatusCode GetStateSequence(out PrinterState state)
        {
            // The state is filled inside the lambda because an out parameter can't be captured. On
            // an early return the caller still gets an object with IsIdle false and Error null; on
            // a failure it gets whatever fields were set before it.
            var s = new PrinterState();
            var status = Run(usb =>
            {
                var answer = Request(usb, "State");
                // The explicit bool cast throws when Idle is missing, and Run turns that into
                // CommunicationError.
                s.IsIdle = (bool)answer.Element("Idle");
                s.Error = ToErrorInfo(answer.Element("Error"));
                var code = Status(answer);
                // Only a Success reply to a state poll closes a shown error screen; Busy leaves it
                // open, and other replies go through Status.
                if (code == StatusCode.Success && shownErrorCode != null)
                {
                    shownErrorCode = null;
                    Mvx.IoCProvider.Resolve<IErrorManagementService>().CloseErrorDisplay();
                }
                return code;
            });
            state = s;
            return status;
        }

        /// <summary>
        /// スキャン(paper 1:表面 2:裏面)してプレビューを受信
        /// </summary>
        public static StatusCode ScanSequence(RequestValue.PrinterMode mode, int paper, out ScanData data)
        {
            // d stays null unless the scan reply is Success.
            ScanData d = null;
            var status = Run(usb =>
            {
                var answer = Request(usb, "Scan", new XElement("Mode", mode), new XElement("Paper", paper));
                var code = Status(answer);
                if (code != StatusCode.Success)
                {
                    return code;
                }
                // The casts throw on a missing element. Width 100 and height 50 give 5000 bytes
                // for each plane.
                int w = (int)answer.Element("Width"), h = (int)answer.Element("Height");
                // The initializer runs in order, so Pixels1 is read from the USB before Pixels2.
                // The second plane is read only when Planes is 2; otherwise Pixels2 stays null.
                // Drum colors arrive as hex text, so "FF" parses to 255.
                d = new ScanData
                {
                    Size = new PreviewSize { WidthPx = w, HeightPx = h },
                    Vertical = (bool)answer.Element("Vertical"),
                    DrumColor1 = Convert.ToInt32((string)answer.Element("DrumColor1"), 16),
                    DrumColor2 = Convert.ToInt32((string)answer.Element("DrumColor2"), 16),
                    DrumColorName1 = (string)answer.Element("DrumColorName1"),
                    DrumColorName2 = (string)answer.Element("DrumColorName2"),
                    Pixels1 = ReceivePlane(usb, w * h),
                    Pixels2 = (int)answer.Element("Planes") == 2 ? ReceivePlane(usb, w * h) : null,
                };
                return code;
            });
            data = d;
            return status;
        }

        /// <summary>
        /// プレビューから戻る
        /// </summary>
        public static StatusCode PreviewBackSequence() => Run(usb => Status(Request(usb, "PreviewBack")));

        /// <summary>
        /// 操作の解放(スキャンへ戻る)
        /// </summary>
        public static StatusCode RequestReleaseOperationSequence() => Run(usb => Status(Request(usb, "ReleaseOperation")));

        /// <summary>
        /// 印刷(デジタイズのマスクはARGBの生データで続けて送る)
        /// </summary>
        public static StatusCode PrintSequence(PrintSetting setting) => Run(usb =>
        {
            // The mask is counted in pixels, one int each.
            var mask = setting.DigitizeMask;
            // XElement skips null content, so the DigitizeMask element is left out entirely when
            // there is no mask.
            Send(usb, "Print", new XElement("Mode", setting.Mode), new XElement("Copies", setting.Copies), new XElement("Continuous", setting.Continuous),
                new XElement("TapeSorter", setting.TapeSorter), new XElement("PaperSorter", setting.PaperSorter), new XElement("Nup", setting.Nup),
                mask == null ? null : new XElement("DigitizeMask", mask.Length));
            if (mask != null)
            {
                // Each int becomes four bytes in the machine's byte order: a 10-pixel mask sends
                // 40 bytes after the packet and before the reply is read.
                var bytes = new byte[mask.Length * 4];
                Buffer.BlockCopy(mask, 0, bytes, 0, bytes.Length);
                usb.SendData(bytes);
            }
            return Status(Receive(usb));
        });

        /// <summary>
        /// プログラムファイルをプリンターへ送信
        /// </summary>
        public static Task<StatusCode> UploadProgramSequenceAsync(string path) => Task.Run(() => Run(usb =>
        {
            // A missing file throws here inside Run, which yields CommunicationError; Task.Run
            // keeps the whole exchange off the caller's thread.
            long size = new FileInfo(path).Length;
            Send(usb, "Upload", new XElement("Size", size));
            if (size > 0)
            {
                // Waits for the file send while still holding the lock, so the reply is read only
                // after the data has gone out. An empty file sends only the packet.
                usb.SendDataAsync(path).Wait();
            }
            return Status(Receive(usb));
        }));

        /// <summary>
        /// プログラムファイルをプリンターから受信(CSVテキスト)
        /// </summary>
        public static Task<(StatusCode, string)> DownloadProgramSequenceAsync() => Task.Run(() =>
        {
            // text stays null unless the reply is Success; a Size of 0 gives an empty string
            // without reading any data.
            string text = null;
            var status = Run(usb =>
            {
                var answer = Request(usb, "Download");
                var code = Status(answer);
                if (code == StatusCode.Success)
                {
                    int size = (int)answer.Element("Size");
                    text = size == 0 ? "" : Encoding.UTF8.GetString(usb.ReceiveDataAsync(size).Result);
                }
                return code;
            });
            return (status, text);
        });

        // 排他して接続中のみ実行
        static StatusCode Run(Func<IUsbService, StatusCode> sequence)
        {
            // The lock covers the whole exchange, so the packets and data of one sequence in this
            // class don't interleave with those of another.
            var usb = Mvx.IoCProvider.Resolve<IUsbService>();
            lock (lockObject)
            {
                if (!usb.IsConnected())
                {
                    return StatusCode.Disconnected;
                }
                try
                {
                    return sequence(usb);
                }
                catch (Exception e)
                {
                    LogModel.WriteLog(e.ToString());
                    return StatusCode.CommunicationError;
                }
            }
        }

        /// <summary>
        /// Produces, for example,
        /// &lt;Galsavo&gt;&lt;Command&gt;State&lt;/Command&gt;&lt;/Galsavo&gt; on one line. Enum
        /// values are written as their names, such as &lt;Mode&gt;Duplex&lt;/Mode&gt;.
        /// </summary>
        static void Send(IUsbService usb, string command, params object[] values) =>
            usb.SendPacket(new XElement("Galsavo", new XElement("Command", command), values).ToString(SaveOptions.DisableFormatting));

        static XElement Receive(IUsbService usb)
        {
            var text = Encoding.UTF8.GetString(usb.ReceivePacket());
            // Keeps the text through the closing tag (its 10 characters are added) and drops
            // anything after it. If the tag is absent, Substring or Parse throws and Run reports
            // CommunicationError.
            return XElement.Parse(text.Substring(0, text.IndexOf("</Galsavo>") + 10));
        }

        static XElement Request(IUsbService usb, string command, params object[] values)
        {
            Send(usb, command, values);
            return Receive(usb);
        }

        // 応答の状態。新しいプリンターエラーはエラー画面を表示
        static StatusCode Status(XElement answer)
        {
            // Success and Busy return without touching the error screen; any other Status value,
            // including a missing one, counts as a printer error.
            switch ((string)answer.Element("Status"))
            {
                case "Success":
                    return StatusCode.Success;
                case "Busy":
                    return StatusCode.Busy;
            }
            var error = ToErrorInfo(answer.Element("Error"));
            // Without an Error element, only the Reason is logged and no screen is shown.
            if (error == null)
            {
                LogModel.WriteLog("プリンター応答エラー：" + (string)answer.Element("Reason"));
            }
            else if (error.ErrorCode != shownErrorCode)
            {
                shownErrorCode = error.ErrorCode;
                Mvx.IoCProvider.Resolve<IErrorManagementService>().ShowErrorDisplay(error);
            }
            return StatusCode.PrinterError;
        }

        /// <summary>
        /// Missing child elements become null strings instead of throwing.
        /// </summary>
        static ErrorInfo ToErrorInfo(XElement error) => error == null ? null : new ErrorInfo
        {
            ErrorCode = (string)error.Element("Code"),
            Title = (string)error.Element("Title"),
            Message = (string)error.Element("Message"),
        };

        // 濃度(1画素1バイト)を受信し、濃度をアルファとする黒のARGBにする
        static int[] ReceivePlane(IUsbService usb, int size)
        {
            // Each density byte becomes the alpha of black: 0x80 gives 0x80000000, and 0 gives
            // fully transparent.
            usb.ReceiveData(size, out var bytes);
            return Array.ConvertAll(bytes, b => b << 24);
        }
    }
}
