// Runs the start (examples/Device) in a process of its own: a fresh tablet for each test, driven one command a line.
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Xml.Linq;
using SkiaSharp;
using Xunit;
using Xunit.Sdk;

// the device stand-in uses the real /storage folders and one main looper
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AlveLia.Tests
{
    sealed class Tablet : IDisposable
    {
        public const string Files = "/storage/emulated/0/Android/data/jp.galsavo.alvelia/files/";

        readonly Process p = Process.Start(new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Device.dll"))
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
        });

        /// <summary>
        /// The device prints a first screen at start-up; reading it here keeps each later Read
        /// paired with the command that caused it.
        /// </summary>
        public Tablet() => Screen = Read();

        public string Screen { get; private set; }

        // agreed, printer plugged in and allowed, an original on the glass
        public static Tablet Connected(string original = "portrait")
        {
            var t = new Tablet();
            t.Do("tap btnAgree", "attach", "tap btnConnect", "usb yes", "tap btnOk", "original " + Original(original));
            return t;
        }

        // the screen after the last command; a command the device refused fails the test
        public string Do(params string[] commands)
        {
            foreach (var c in commands)
            {
                p.StandardInput.WriteLine(c);
                Screen = Read();
                // An error line may come first or after other lines, hence both checks.
                if (Screen.StartsWith("error") || Screen.Contains("\nerror "))
                {
                    throw new XunitException(c + " -> " + Screen);
                }
            }
            return Screen;
        }

        string Read()
        {
            var s = new StringBuilder();
            // A screen ends at a "--" line; null means the device exited, and the partial screen
            // goes into the exception.
            for (string l; (l = p.StandardOutput.ReadLine()) != "--";)
            {
                s.AppendLine(l ?? throw new EndOfStreamException(s.ToString()));
            }
            return s.ToString();
        }

        public void Dispose()
        {
            p.StandardInput.WriteLine("quit");
            // After five seconds a hung device is killed so the run goes on.
            if (!p.WaitForExit(5000))
            {
                p.Kill();
            }
        }

        // originals: "portrait" 200x280 black top-left quarter; "colours" 300x200 thirds black, red, white
        public static string Original(string name)
        {
            var path = Path.Combine(Path.GetTempPath(), "alvelia-" + name + ".png");
            bool portrait = name == "portrait";
            using var b = new SKBitmap(portrait ? 200 : 300, portrait ? 280 : 200);
            using (var c = new SKCanvas(b))
            {
                c.Clear(SKColors.White);
                using var paint = new SKPaint();
                // Default paint is black: 100x140 is the top-left quarter of 200x280, and in
                // colours the left third.
                c.DrawRect(0, 0, 100, portrait ? 140 : 200, paint);
                paint.Color = SKColors.Red;
                // In portrait this rect has zero width, so no red shows; in colours it covers x
                // 100 to 200.
                c.DrawRect(portrait ? 0 : 100, 0, portrait ? 0 : 100, 200, paint);
            }
            File.WriteAllBytes(path, b.Encode(SKEncodedImageFormat.Png, 100).ToArray());
            return path;
        }

        // an attribute of the app's manifest
        public static string Manifest(string name) => (string)XDocument.Load(AppContext.BaseDirectory + "Properties/AndroidManifest.xml").Root
            .Attribute(XName.Get(name, "http://schemas.android.com/apk/res/android"));

        // a saved image view's pixels at points (0..1) of it
        public SKColor[] Pixels(string view, params (double x, double y)[] points)
        {
            var path = Path.Combine(Path.GetTempPath(), "alvelia-" + view + ".png");
            Do($"save {view} {path}");
            using var b = SKBitmap.Decode(path);
            // Points scale to pixel indexes, truncated: x 0.5 on a 300 wide view is column 150.
            return Array.ConvertAll(points, p => b.GetPixel((int)(p.x * b.Width), (int)(p.y * b.Height)));
        }
    }
}
