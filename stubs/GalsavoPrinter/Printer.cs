// Stand-in for the Galsavo stencil printer at the far end of the USB accessory link
using PDFtoImage;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace GalsavoPrinter
{
    public class Printer
    {
        // error code -> title, message carried by the answer
        static readonly Dictionary<string, string[]> ErrorTexts = new Dictionary<string, string[]>
        {
            ["ink"] = new[] { "インク切れ", "インクがなくなりました。インクを交換してください。" },
            ["master"] = new[] { "マスター切れ", "マスターがなくなりました。マスターロールを交換してください。" },
            ["discard"] = new[] { "排版ボックス満杯", "排版ボックスがいっぱいです。使用済みマスターを捨ててください。" },
            ["jam"] = new[] { "紙づまり", "用紙がつまりました。つまった用紙を取り除いてください。" },
        };

        public int DrumColor1 = unchecked((int)0xFF000000), DrumColor2 = unchecked((int)0xFFE60012);
        public string DrumColorName1 = "Black", DrumColorName2 = "Red";
        public byte[] ProgramFile = new byte[0];
        public readonly List<string> Log = new List<string>();

        SKBitmap[] pages; // original on the glass: front, back
        string error;
        bool scanned;
        DateTime busyUntil;
        Link link;

        public Stream Open()
        {
            Close();
            var (host, own) = Link.Pair();
            link = own;
            new Thread(() => Serve(own)) { IsBackground = true }.Start();
            return host;
        }

        public void Close() => link?.Dispose();

        public void LoadOriginal(string path)
        {
            if (!path.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase))
            {
                pages = new[] { SKBitmap.Decode(path) };
                return;
            }
            var pdf = File.ReadAllBytes(path);
            pages = Enumerable.Range(0, Math.Min(2, Conversion.GetPageCount(pdf))).Select(i => Conversion.ToImage(pdf, i)).ToArray();
        }

        public void SetError(string code) => error = code;

        public void ClearError() => error = null;

        void Serve(Stream s)
        {
            var buffer = new byte[65536];
            var text = "";
            try
            {
                int n;
                while ((n = s.Read(buffer, 0, buffer.Length)) > 0)
                {
                    text += Encoding.UTF8.GetString(buffer, 0, n);
                    int end = text.IndexOf("</Galsavo>");
                    if (end < 0)
                    {
                        continue;
                    }
                    var request = text.Substring(text.IndexOf("<Galsavo>"), end + 10 - text.IndexOf("<Galsavo>"));
                    text = "";
                    var raw = new List<byte[]>();
                    XElement answer;
                    try
                    {
                        answer = Answer(XElement.Parse(request), s, raw);
                    }
                    catch (Exception e)
                    {
                        answer = Reply("Error", new XElement("Reason", e.Message));
                        raw.Clear();
                    }
                    var packet = Encoding.UTF8.GetBytes(answer.ToString(SaveOptions.DisableFormatting));
                    s.Write(packet, 0, packet.Length);
                    raw.ForEach(d => s.Write(d, 0, d.Length)); // raw data: own writes after the answer
                }
            }
            catch (Exception)
            {
                // link closed
            }
        }

        XElement Answer(XElement request, Stream s, List<byte[]> raw)
        {
            var command = (string)request.Element("Command");
            bool idle = DateTime.Now >= busyUntil;
            var mask = request.Element("DigitizeMask");
            if (mask != null)
            {
                // mask pixels (ARGB) follow the request: log how many are in drum 2
                int n = (int)mask;
                var bytes = ReadRaw(s, n * 4);
                mask.Value = Enumerable.Range(0, n).Count(i => BitConverter.ToInt32(bytes, i * 4) == DrumColor2) + "/" + n;
            }
            if (error != null && command is "State" or "Scan" or "Print")
            {
                return Reply("Error", new XElement("Idle", false), new XElement("Error",
                    new XElement("Code", error), new XElement("Title", ErrorTexts[error][0]), new XElement("Message", ErrorTexts[error][1])));
            }
            switch (command)
            {
                case "State":
                    return Reply("Success", new XElement("Idle", idle));
                case "Scan" or "Print" when !idle:
                    return Reply("Busy");
                case "Scan":
                    return Scan(request, raw);
                case "Print" when !scanned:
                    return Reply("Error", new XElement("Reason", "nothing scanned"));
                case "Print":
                    busyUntil = DateTime.Now.AddMilliseconds(300);
                    break;
                case "PreviewBack" or "ReleaseOperation":
                    scanned = false;
                    break;
                case "Upload":
                    ProgramFile = ReadRaw(s, (int)request.Element("Size"));
                    break;
                case "Download":
                    raw.Add(ProgramFile);
                    break;
                default:
                    return Reply("Error", new XElement("Reason", "unknown command " + command));
            }
            Log.Add(command + string.Concat(request.Elements().Skip(1).Select(e => $" {e.Name}={e.Value}")));
            return command == "Download" ? Reply("Success", new XElement("Size", ProgramFile.Length)) : Reply("Success");
        }

        // preview: the original fitted to 420x297 (portrait comes sideways), grey level = ink density
        XElement Scan(XElement request, List<byte[]> raw)
        {
            if (pages == null)
            {
                return Reply("Error", new XElement("Reason", "no original"));
            }
            bool twoColor = (string)request.Element("Mode") == "TwoColor";
            var page = pages[(int)request.Element("Paper") == 2 ? pages.Length - 1 : 0];
            bool vertical = page.Height > page.Width;
            float a = Math.Max(page.Width, page.Height), b = Math.Min(page.Width, page.Height);
            float k = Math.Min(420 / a, 297 / b);
            int w = Math.Max(1, (int)Math.Round(a * k)), h = Math.Max(1, (int)Math.Round(b * k));
            using var raster = new SKBitmap(w, h);
            using (var canvas = new SKCanvas(raster))
            using (var image = SKImage.FromBitmap(page))
            {
                canvas.Clear(SKColors.White);
                if (vertical)
                {
                    canvas.Translate(0, h);
                    canvas.RotateDegrees(-90);
                }
                canvas.DrawImage(image, vertical ? new SKRect(0, 0, h, w) : new SKRect(0, 0, w, h), new SKSamplingOptions(SKFilterMode.Linear, SKMipmapMode.Linear));
            }
            var plane1 = new byte[w * h];
            var plane2 = new byte[w * h];
            for (int i = 0; i < plane1.Length; i++)
            {
                var c = raster.GetPixel(i % w, i / w);
                if (twoColor && c.Red > c.Green + 64 && c.Red > c.Blue + 64)
                {
                    plane2[i] = (byte)(255 - (c.Green + c.Blue) / 2);
                }
                else
                {
                    plane1[i] = (byte)(255 - (c.Red * 299 + c.Green * 587 + c.Blue * 114) / 1000);
                }
            }
            raw.Add(plane1);
            if (twoColor)
            {
                raw.Add(plane2);
            }
            scanned = true;
            return Reply("Success", new XElement("Width", w), new XElement("Height", h), new XElement("Vertical", vertical),
                new XElement("DrumColor1", DrumColor1.ToString("X8")), new XElement("DrumColorName1", DrumColorName1),
                new XElement("DrumColor2", DrumColor2.ToString("X8")), new XElement("DrumColorName2", DrumColorName2),
                new XElement("Planes", raw.Count));
        }

        static byte[] ReadRaw(Stream s, int size)
        {
            var bytes = new byte[size];
            for (int got = 0; got < size;)
            {
                int n = s.Read(bytes, got, size - got);
                got += n > 0 ? n : throw new IOException("link closed");
            }
            return bytes;
        }

        static XElement Reply(string status, params object[] values) => new XElement("Galsavo", new XElement("Status", status), values);
    }
}
