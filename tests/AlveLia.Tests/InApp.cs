// Rules a person cannot reach quickly through the start, called in this process on one tablet launched for them all.
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using AlveLia.Core.Messages;
using AlveLia.Core.Models;
using AlveLia.Core.Properties;
using AlveLia.Core.Services;
using AlveLia.Droid;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using AndroidHost;
using GalsavoPrinter;
using ImageViews.Photo;
using MvvmCross;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Commands;
using MvvmCross.Converters;
using MvvmCross.Plugin.Messenger;
using MvvmCross.UI;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

namespace AlveLia.Tests
{
    // the app launched, agreed and connected to the printer
    public sealed class App
    {
        /// <summary>
        /// xUnit builds one App for the whole InApp class, so this device and printer are shared.
        /// Each test starts in whatever state the test before it left.
        /// </summary>
        public readonly Device Device = new Device();
        public readonly Printer Printer = new Printer();

        /// <summary>
        /// The launch, the agreement tap and the first connection happen once per run, before any
        /// InApp test.
        /// </summary>
        public App()
        {
            Device.Launch(typeof(MainApplication).Assembly);
            Device.Tap("btnAgree");
            Connect();
        }

        /// <summary>
        /// UsbReads calls this again to restore the printer link it replaced. It attaches with
        /// Printer.Open as the stream source, presses connect, allows the USB prompt and dismisses
        /// the result.
        /// </summary>
        public void Connect()
        {
            Device.AttachPrinter("Galsavo", "GalsavoGraph", Printer.Open);
            Device.Tap("btnConnect");
            Device.AnswerUsbPrompt(true);
            Device.Tap("btnOk");
        }

        /// <summary>
        /// Resolves services and converters from the MvvmCross container of the app launched in the
        /// constructor.
        /// </summary>
        public static T Get<T>() where T : class => Mvx.IoCProvider.Resolve<T>();

    }

    // by name, but Exit, which ends the app, comes last
    public class ByName : ITestCaseOrderer
    {
        /// <summary>
        /// OrderBy on a bool puts false before true, so only Exit sorts last. The rest follow
        /// ordinal name order, where 'P' comes before '_', so DigitizerPreview_ runs before
        /// Digitizer_, then Registry_, Services_, Toasts_ and UsbReads_. Exit must be last because
        /// it kills the app the shared fixture holds.
        /// </summary>
        public IEnumerable<T> OrderTestCases<T>(IEnumerable<T> testCases) where T : ITestCase
            => testCases.OrderBy(c => c.TestMethod.Method.Name == nameof(InApp.Exit_AppOperationService)).ThenBy(c => c.TestMethod.Method.Name, StringComparer.Ordinal);
    }

    /// <summary>
    /// xUnit finds the orderer by its full type name and assembly name given as strings, so
    /// renaming ByName, its namespace or the assembly breaks this lookup.
    /// </summary>
    [TestCaseOrderer("AlveLia.Tests.ByName", "AlveLia.Tests")]
    public class InApp : IClassFixture<App>
    {
        readonly App app;

        public InApp(App app) => this.app = app;

        // a link that hands over one chunk a read, then ends, and takes no writes
        sealed class Chunks : MemoryStream
        {
            /// <summary>
            /// Each string becomes one UTF-8 chunk, handed out in the order given.
            /// </summary>
            readonly Queue<byte[]> chunks;
            public Chunks(params string[] c) => chunks = new Queue<byte[]>(c.Select(Encoding.UTF8.GetBytes));
            /// <summary>
            /// Each call returns one whole chunk regardless of count, which is how a packet gets
            /// split across reads. CopyTo writes the full chunk starting at offset, so a chunk must
            /// fit in the buffer from there.
            /// </summary>
            public override int Read(byte[] buffer, int offset, int count)
            {
                if (chunks.Count == 0)
                {
                    // Returning 0 marks the end of the stream once every chunk has been read.
                    return 0;
                }
                var c = chunks.Dequeue();
                c.CopyTo(buffer, offset);
                return c.Length;
            }
            /// <summary>
            /// Every send fails with IOException, which UsbReads expects SendPacketAsync to pass
            /// on.
            /// </summary>
            public override void Write(byte[] buffer, int offset, int count) => throw new IOException("cable pulled");
        }

        /// <summary>
        /// Finds a registered value converter by name and calls it with target type object and the
        /// invariant culture, so converter output is checked without a bound view.
        /// </summary>
        static object Convert(string converter, object value, object parameter = null)
            => App.Get<IMvxValueConverterLookup>().Find(converter).Convert(value, typeof(object), parameter, CultureInfo.InvariantCulture);

        /// <summary>
        /// Returns the pixels row by row as ARGB ints with stride Width, so pixel (x, y) sits at
        /// index y*Width+x.
        /// </summary>
        static int[] Pixels(object bitmap)
        {
            var b = (Android.Graphics.Bitmap)bitmap;
            var p = new int[b.Width * b.Height];
            b.GetPixels(p, 0, b.Width, 0, 0, b.Width, b.Height);
            return p;
        }

        [Fact]
        public void Converters_TintInkRotateUprightAndRecycleOnlyWhatTheyReplace()
        {
            // W is -1, all bits set, which as ARGB is opaque white. Red and Blue are the opaque
            // tints passed to the converters.
            const int W = -1, Red = unchecked((int)0xFFE60012), Blue = unchecked((int)0xFF0068B7);
            var size = new PreviewSize { WidthPx = 3, HeightPx = 2 };
            // Six entries for the 3x2 size, one per pixel, row by row. Only the first has a
            // nonzero alpha byte, and the expected bitmaps show only that pixel taking the tint
            // while the rest stay white.
            var ink = new[] { 255 << 24, 0, 0, 0, 0, 0 };
            Assert.Equal(new[] { Red, W, W, W, W, W }, Pixels(Convert("BytesToBitmap", new object[] { size, Red, false, ink })));
            // A third element of true asks for the upright form. The 3x2 bitmap turns 90 degrees
            // clockwise into 2x3, so old (x, y) goes to (1−y, x) and the ink at (0, 0) lands at
            // (1, 0), which is index 1.
            var upright = (Android.Graphics.Bitmap)Convert("BytesToBitmap", new object[] { size, Red, true, ink });
            Assert.Equal((2, 3), (upright.Width, upright.Height));
            Assert.Equal(new[] { W, Red, W, W, W, W }, Pixels(upright));
            // The second ink array marks index 5, old (2, 1). The same turn sends it to (0, 2),
            // index 2*2+0 = 4, where Blue is expected, while the first ink still gives Red at
            // index 1.
            var two = Convert("BytesToBitmapForTowColor", new object[] { size, Red, Blue, true, ink, new[] { 0, 0, 0, 0, 0, 255 << 24 } });
            Assert.Equal(new[] { W, Red, W, W, Blue, W }, Pixels(two));
            // A fifth element marks a front (true) or back (false) image. Once both exist, the
            // upright bitmap is expected to be recycled, front to be still alive and back to hold
            // its Blue pixel.
            var front = (Android.Graphics.Bitmap)Convert("BytesToBitmap", new object[] { size, Red, false, ink, true });
            var back = (Android.Graphics.Bitmap)Convert("BytesToBitmap", new object[] { size, Blue, false, ink, false });
            Assert.True(upright.IsRecycled);
            Assert.False(front.IsRecycled);
            Assert.Equal(Blue, Pixels(back)[0]);
            // A further front image is then expected to leave both the earlier front and back
            // bitmaps recycled.
            Convert("BytesToBitmap", new object[] { size, Red, false, ink, true });
            Assert.True(front.IsRecycled && back.IsRecycled);
        }

        [Fact]
        public void Registry_FindsConvertersAndCustomTargetBindings()
        {
            var ctx = app.Device.TopActivity;
            // Hidden maps to Invisible and Collapsed to Gone, the Android states that keep and
            // drop the view's space.
            Assert.Equal(new object[] { ViewStates.Invisible, ViewStates.Visible, ViewStates.Gone },
                new[] { MvxVisibility.Hidden, MvxVisibility.Visible, MvxVisibility.Collapsed }.Select(v => Convert("ValueToVisibility", v)));
            // A null value gives null, not an empty span.
            Assert.Null(Convert("StringToSpannableString", null));
            // These are value and parameter pairs. With no value, parameter "1" expects the blue
            // oval and "2" the gray one. With a value, the blue oval is expected when the array's
            // item equals the parameter.
            var ovals = new[] { (null, "1"), (null, "2"), (new object[] { "a" }, "a"), (new object[] { "a" }, "b") };
            Assert.Equal(new[] { "oval_blue", "oval_gray", "oval_blue", "oval_gray" }, ovals.Select(o => ((Drawable)Convert("Background", o.Item1, o.Item2)).Name));
            var text = new Android.Graphics.Color(ctx.GetColor(Resource.Color.PrientText));
            var grey = new Android.Graphics.Color(ctx.GetColor(Resource.Color.PrientGrayOut));
            // The same pattern with a plain string value: the text colour where the oval converter
            // gives blue, grey where it gives gray.
            Assert.Equal(new object[] { text, grey, text, grey }, new[] { (null, "1"), (null, "2"), ("a", "a"), ("a", "b") }.Select(o => Convert("ProcessButtonColor", o.Item1, o.Item2)));
            // The value's second item, "tapped", is compared with the parameter. A match expects
            // the process-button colour and anything else gives white.
            Assert.Equal(new object[] { new Android.Graphics.Color(ctx.GetColor(Resource.Color.PrientProcessButton)), Android.Graphics.Color.White },
                new[] { "tapped", "other" }.Select(p => Convert("SingleBackgroundColor", new object[] { "programPrintMenu", "tapped" }, p)));
            // Holds a folder, a file name and a file URI to the English manual copied beside the
            // tests.
            var pdf = new object[] { "folder", "en.pdf", "file://" + AppContext.BaseDirectory + "Assets/Document/HowToUse_en.pdf" };
            var thumb = (Android.Graphics.Bitmap)Convert("ByteToThumbnailBitmap", pdf, "1");
            // With parameter "1", the thumbnail's longer side is scaled to the btnColumnWith
            // dimension in pixels.
            Assert.Equal((int)ctx.Resources.GetDimension(Resource.Dimension.btnColumnWith), Math.Max(thumb.Width, thumb.Height));
            // The same request returns the same bitmap instance, while changing only the folder
            // gives a new one, so the folder is part of what the cache matches on.
            Assert.Same(thumb, Convert("ByteToThumbnailBitmap", pdf, "1"));
            pdf[0] = "other folder";
            Assert.NotSame(thumb, Convert("ByteToThumbnailBitmap", pdf, "1"));
            // a screen without a width keeps the page's own size
            pdf[0] = "program folder";
            Assert.True(((Android.Graphics.Bitmap)Convert("ByteToThumbnailBitmap", pdf)).Width > thumb.Width);

            var registry = App.Get<IMvxTargetBindingFactoryRegistry>();
            // Target bindings create and change views, so they run on the main thread through
            // OnMain.
            app.Device.OnMain(() =>
            {
                var cell = new TextView(ctx);
                // Light expects the light blue base drawable and text colour -1, which is white.
                // Disabled then dims alpha to 0.3, and NotSelected must set it back to 1.
                registry.CreateBinding(cell, "CustomTextView").SetValue(ProgramCell.CellState.Light);
                Assert.Equal(("btn_base_30_l_blue", -1), (cell.Background.Name, cell.CurrentTextColor));
                registry.CreateBinding(cell, "CustomTextView").SetValue(ProgramCell.CellState.Disabled);
                Assert.Equal(0.3f, cell.Alpha);
                registry.CreateBinding(cell, "CustomTextView").SetValue(ProgramCell.CellState.NotSelected);
                Assert.Equal(1f, cell.Alpha);
                var layout = new LinearLayout(ctx);
                registry.CreateBinding(layout, "CustomBackground").SetValue(ButtonColor.white);
                Assert.Equal("buttonBase_5", layout.Background.Name);
                var image = new ImageView(ctx);
                registry.CreateBinding(image, "CustomImagePath").SetValue("help_change_ink");
                Assert.Equal("help_change_ink", image.Drawable.Name);
                // a view outside a layout fills the 1280x800 screen: the point is a quarter width left, a height (+7) above
                foreach (var (name, view, y) in new (string, View, int)[] { ("CustomButton", new Button(ctx), -807), ("CustomImageButton", new ImageButton(ctx), -800) })
                {
                    // got starts as (0, 0), so a command that never fires fails the equality.
                    Point got = default;
                    registry.CreateBinding(view, name).SetValue(new MvxCommand<Point>(p => got = p));
                    view.PerformClick();
                    Assert.Equal(new Point(-320, y), got);
                }
            });
        }

        [Fact]
        public async Task UsbReads_SkipNoiseBeforeTheStartTagAndGatherSplitData()
        {
            // Swaps the live printer link for a scripted one. The detach is expected to raise a
            // dialog, which must be dismissed before attaching again.
            var d = app.Device;
            d.DetachPrinter();
            d.AnswerDialog("btnOk");
            // "noise" and the "zz" prefix come before the start tag and must be dropped, and the
            // rest of the packet arrives in two further reads. The last four chunks feed the raw
            // data reads.
            d.AttachPrinter("Galsavo", "GalsavoGraph", () => new Chunks("noise", "zz<Galsavo><Status>", "Success</Status>", "</Galsavo>", "ab", "cd", "ef", "gh"));
            var observer = App.Get<IUsbObserverService>();
            observer.Start();
            observer.RequestPermission();
            d.AnswerUsbPrompt(true);
            var usb = App.Get<IUsbService>();
            // ReceivePacket is expected to gather three reads into one packet that starts at the
            // tag.
            Assert.Equal("<Galsavo><Status>Success</Status></Galsavo>", Encoding.UTF8.GetString(usb.ReceivePacket()));
            // Asking for 4 bytes takes "ab" and "cd" from two reads, and the async read then
            // gathers "ef" and "gh".
            Assert.Equal(4, usb.ReceiveData(4, out var data));
            Assert.Equal("abcdefgh", Encoding.UTF8.GetString(data) + Encoding.UTF8.GetString(await usb.ReceiveDataAsync(4)));
            // The scripted link refuses writes, so the send must fail with IOException instead of
            // reporting success.
            await Assert.ThrowsAsync<IOException>(() => usb.SendPacketAsync("<Galsavo/>"));
            // Restores the real printer link so later tests still find the printer connected.
            d.DetachPrinter();
            d.AnswerDialog("btnOk");
            app.Connect();
        }

        [Fact]
        public void Digitizer_RefusesThe51stAreaThe257thPointAndCrossingLines()
        {
            var d = app.Device;
            app.Printer.LoadOriginal(Tablet.Original("colours"));
            d.Tap("btnDigitize");
            d.Tap("btnScan");
            var errors = new List<string>();
            // Collects the text of every DigitizerErrMessage. Disposing the token at the end of
            // the test unsubscribes.
            using var token = App.Get<IMvxMessenger>().Subscribe<DigitizerErrMessage>(m => errors.Add(m.Text));
            var photo = (PhotoView)d.Find("pvDigitize");
            d.OnMain(() =>
            {
                void Touch(double x, double y) => photo.Tap((float)x, (float)y);
                void Press(string id) => d.Find(id).PerformClick();
                // Taps a 10x10 grid in 0.1 steps starting at 0.02, with every odd i shifted 0.05
                // lower; for example, i = 13 taps (0.32, 0.17). None of these hundred taps may
                // raise an error.
                for (int i = 0; i < 100; i++)
                {
                    Touch(i % 10 * 0.1 + 0.02, i / 10 * 0.1 + 0.02 + i % 2 * 0.05);
                }
                Assert.Empty(errors);
                Touch(0.5, 0.5);
                Press("btnMultiPoint");
                // In polygon mode, the fourth point's edge from (0.6, 0.8) to (0.7, 0.5) passes y
                // = 0.6 at x ≈ 0.667, which lies between 0.6 and 0.8, so it crosses the first
                // edge.
                foreach (var (x, y) in new[] { (0.6, 0.6), (0.8, 0.6), (0.6, 0.8), (0.7, 0.5), (0.8, 0.8) })
                {
                    Touch(x, y);
                }
                Press("llMultiPointFix");
                for (int i = 0; i < 4; i++)
                {
                    Press("btnUndo");
                }
                // k runs from 0 to 256, placing 257 points on an arc of radius 0.4 in 0.02 radian
                // steps. That arc spans 5.12 radians, under a full turn of about 6.28, so the path
                // never crosses itself and only the number of points can be refused.
                for (int k = 0; k <= 256; k++)
                {
                    Touch(0.5 + 0.4 * Math.Cos(k / 50.0), 0.5 + 0.4 * Math.Sin(k / 50.0));
                }
                // The last error is also expected on screen as snackbar text.
                Assert.Contains("snackbar_text \"" + Resources.TaStr0197 + "\"", d.Screen());
            });
            // The four messages must arrive in exactly this order.
            Assert.Equal(new[] { Resources.TaStr0195, Resources.TaStr0196, Resources.TaStr0691, Resources.TaStr0197 }, errors);
            // Going home and confirming leaves the main screen for the tests that follow.
            d.PickMenuItem("home");
            d.AnswerDialog("OK");
        }

        [Fact]
        public void DigitizerPreview_KeepsZoomOnceAnEarlierPreviewIsCollectedAndItsImageOnARequest()
        {
            var d = app.Device;
            app.Printer.LoadOriginal(Tablet.Original("colours"));
            d.Tap("btnDigitize");
            d.Tap("btnScan");
            // The digitizer is left and opened again so that an earlier preview exists to be
            // collected.
            d.PickMenuItem("home");
            d.AnswerDialog("OK");
            d.Tap("btnDigitize");
            d.Tap("btnScan");
            // Forces the first preview's collection and finalizers to run before the new one is
            // zoomed. The zoom must survive them.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            var photo = (PhotoView)d.Find("pvDigitize");
            d.OnMain(() =>
            {
                photo.Pinch(2);
                photo.Tap(0.1f, 0.1f);
            });
            // Lets queued main-thread work finish, so a late reset of the zoom would show up in
            // Scale.
            d.Idle();
            Assert.Equal(2, photo.Scale);
            // as Next asks for the mask
            var shown = ((BitmapDrawable)photo.Drawable).Bitmap;
            // The request is published on the main thread with the current front size, and it must
            // not recycle the bitmap on display.
            d.OnMain(() => App.Get<IMvxMessenger>().Publish(new DigitizerRequestBitmapMessage(this, ScanPrintSetting.Current.Front.Size)));
            Assert.False(shown.IsRecycled);
            d.PickMenuItem("home");
            d.AnswerDialog("OK");
        }

        [Fact]
        public void Services_AsPublicCalls()
        {
            var d = app.Device;
            var files = App.Get<IFileService>();
            // The RAM files path is expected without the trailing slash that Tablet.Files carries.
            Assert.Equal(Tablet.Files, files.GetRamFilesPath() + "/");
            Assert.Equal("/storage/1234-5678/Android/data/jp.galsavo.alvelia/files", files.GetSdFilesPath());
            // Leaves only the header in the file, after which InitAppProgramFile is expected to
            // restore the default programs, starting with row 1, Weekly report, 20 copies, 3 sets.
            files.WriteAppProgramFile("No,Label,Copies,Sets\n");
            files.InitAppProgramFile();
            Assert.StartsWith("No,Label,Copies,Sets\n1,Weekly report,20,3\n", File.ReadAllText(files.GetAppProgramFilePath()));
            var dir = Directory.CreateTempSubdirectory().FullName;
            foreach (var f in new[] { "b.pdf", "a.PDF", "c.txt" })
            {
                File.WriteAllText(Path.Combine(dir, f), "");
            }
            // Only the PDFs are listed, with the extension matched regardless of case, in name
            // order.
            Assert.Equal(new[] { "a.PDF", "b.pdf" }, files.GetFileNameList(dir).Keys.Cast<string>());
            Directory.Delete(dir, true);
            // 10 << 20 is 10,485,760 bytes of zeros. The written file is expected to be 9 << 20,
            // or 9,437,184 bytes, so the debug file is cut at 9 MiB.
            files.CreateDebugFile("debug.bin", new byte[10 << 20]);
            Assert.Equal(9 << 20, new FileInfo(Tablet.Files + "debug.bin").Length);
            // The ja_JP locale picks the Japanese manual, which is opened through the file
            // provider root.
            files.OpenDocumentHowToUse("ja_JP");
            d.Idle();
            Assert.Contains("/root" + Tablet.Files + "Manual/HowToUse_ja.pdf application/pdf", d.Screen());
            // Back leaves the viewer so the main fragment is on top again.
            d.Back();
            Assert.True(App.Get<IFragmentService>().IsExsistFragment("MainFragment"));
            Assert.False(App.Get<IFragmentService>().IsExsistFragment("BindFragment"));

            var dialogs = App.Get<IDialogService>();
            d.OnMain(() =>
            {
                // While the administrator dialog shows, the second dialog request is expected not
                // to appear.
                dialogs.ShowConfirmAdministratorDialog();
                dialogs.ShowButtonDialog("Second", "refused while one shows", null, "OK", DialogModel.DialogType.ErrorNotConnected);
            });
            var s = d.Screen();
            Assert.Contains("TextView#dgd \"" + Resources.TaStr0323 + "\"", s);
            Assert.DoesNotContain("Second", s);
            d.AnswerDialog("btnClose");
            DialogInfo info = null;
            // This subscription lasts for the rest of the test, so the snackbar action below also
            // writes into info.
            using var token = App.Get<IMvxMessenger>().Subscribe<DialogCompleteMessage>(m => info = m.Info);
            d.OnMain(() => dialogs.ShowSingleChoiceDialog("N-up", "OK", "Cancel", new[] { "1-up", "2-up" }, 0, DialogId.Nup));
            // Choosing the second item and then OK should complete with IsOk true and Index 1.
            d.ChooseItem(1);
            d.AnswerDialog("OK");
            Assert.Equal((true, 1), (info.IsOk, info.Index));

            var toasts = App.Get<IToastService>();
            d.OnMain(() =>
            {
                // Gives the snackbar the main container as the view it attaches to.
                toasts.SetView(d.Find("mainContainer"));
                toasts.ShowSnackbarAction("Deleted", "Undo", new DialogCompleteMessage(new DialogInfo { Index = 7 }));
                toasts.ShowTooltip("tip", 10, 10);
            });
            Assert.Contains("Button#snackbar_action \"Undo\"", d.Screen());
            Assert.Contains("TextView#text \"tip\"", d.Screen());
            // Tapping Undo publishes the message given to ShowSnackbarAction, so its Index of 7
            // reaches info.
            d.Tap("snackbar_action");
            Assert.Equal(7, info.Index);
            // The tooltip is expected to be gone after half a second.
            Thread.Sleep(500);
            Assert.DoesNotContain("\"tip\"", d.Screen());

            var notes = App.Get<INotificationService>();
            // A background notification is expected not to show while the app is in the
            // foreground, while Notify shows at once and CancelNotify removes it by id.
            notes.NotifyFromBackground("b", "From background", "only");
            notes.Notify("t", "Title", "Message");
            Assert.Contains("notification Title: Message", d.Screen());
            Assert.DoesNotContain("From background", d.Screen());
            notes.CancelNotify("t");
            Assert.DoesNotContain("notification", d.Screen());
        }

        [Fact]
        public void Toasts_ShowTheirTextAndANewOneReplacesTheLast()
        {
            var d = app.Device;
            MainApplication.ToastShort("short");
            MainApplication.ToastLong("long");
            // Both static toasts stay listed, while a second ShowToast replaces the service's
            // first, so only "second" of those two remains.
            App.Get<IToastService>().ShowToast("first");
            d.Idle();
            App.Get<IToastService>().ShowToast("second");
            d.Idle();
            var s = d.Screen();
            Assert.Contains("toast \"short\"", s);
            Assert.Contains("toast \"long\"", s);
            Assert.DoesNotContain("toast \"first\"", s);
            Assert.Contains("toast \"second\"", s);
        }

        [Fact]
        public void Exit_AppOperationService()
        {
            // Runs last under ByName, because killing the app ends the shared device for any later
            // test.
            App.Get<IAppOperationService>().Exit();
            Assert.StartsWith("app killed", app.Device.Screen());
        }
    }
}
