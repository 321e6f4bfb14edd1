// The jobs the README's start offers, each driven through the start as a person would, on a fresh tablet.
using System;
using System.IO;
using System.Linq;
using AlveLia.Droid;
using SkiaSharp;
using Xunit;

namespace AlveLia.Tests
{
    public class Jobs
    {
        /// <summary>
        /// Opaque red written as 0xAARRGGBB, the same red the InApp converter tests use.
        /// </summary>
        static readonly SKColor Red = new SKColor(0xFFE60012);

        // the fragments of the back stack
        static string Stack(string screen) => screen.Split('\n').First(l => l.StartsWith("back stack: "))[12..];

        [Fact]
        public void Start_SetsUpFilesThenEulaLeadsToMainWithDrawer()
        {
            // Each Jobs test gets its own Tablet, disposed at the end, so no state carries over
            // between them.
            using var t = new Tablet();
            // Back on the agreement screen must not leave it, so btnAgree is still shown.
            Assert.Contains("btnAgree", t.Do("back"));
            // Before the agreement, the program file must already match the CSV embedded in the
            // app assembly.
            using (var csv = new StreamReader(typeof(MainApplication).Assembly.GetManifestResourceStream("AlveLia.Droid.res.AppProgram.csv")))
            {
                Assert.Equal(csv.ReadToEnd(), File.ReadAllText(Tablet.Files + "AppProgram.csv"));
            }
            // Import and Document folders on internal storage, and an Import folder in the SD
            // card's app folder, exist at start.
            Assert.True(Directory.Exists(Tablet.Files + "Import") && Directory.Exists(Tablet.Files + "Document"));
            Assert.True(Directory.Exists("/storage/1234-5678/Android/data/jp.galsavo.alvelia/files/Import"));
            // Both manuals are copied byte for byte from the test assets into the Manual folder.
            foreach (var pdf in new[] { "HowToUse_ja.pdf", "HowToUse_en.pdf" })
            {
                Assert.Equal(File.ReadAllBytes(AppContext.BaseDirectory + "Assets/Document/" + pdf), File.ReadAllBytes(Tablet.Files + "Manual/" + pdf));
            }
            // Agreeing opens the home screen with only MainFragment on the back stack and the
            // drawer closed.
            var s = t.Do("tap btnAgree");
            Assert.StartsWith("MainContainerActivity \"Home\"", s);
            Assert.Equal("MainFragment", Stack(s));
            Assert.Contains("nav drawer_indicator", s);
            Assert.Contains("drawer closed", s);
        }

        [Fact]
        public void Drawer_ShowsVersionAndDisablesTransfersWhileDisconnected()
        {
            using var t = new Tablet();
            // With no printer connected, both transfer items are disabled. The version text comes
            // from the manifest's versionName after two spaces.
            var s = t.Do("tap btnAgree", "nav", "menu nav_menu_upload");
            Assert.Contains($"[Download programs (disabled), Upload programs (disabled), Edit program labels, Licences, Version  {Tablet.Manifest("versionName")}]", s);
            // A second nav press closes the open drawer.
            Assert.Contains("drawer closed", t.Do("nav"));
            // Attaching, connecting and allowing USB enables the transfer items.
            s = t.Do("attach", "tap btnConnect", "usb yes", "tap btnOk", "nav");
            Assert.Contains("[Download programs, Upload programs, Edit", s);
            // Picking Licences closes the drawer and shows a list naming MvvmCross with its
            // licence.
            s = t.Do("menu nav_menu_licence");
            Assert.Contains("toolbar \"Licences\"", s);
            Assert.Contains("MvvmCross (MS-PL)", s);
            Assert.Contains("drawer closed", s);
        }

        [Fact]
        public void Toolbar_BackHomeStylesAndMessages()
        {
            // Starts from a tablet with the printer already linked.
            using var t = Tablet.Connected();
            var s = t.Do("tap btnScanPrint", "tap btnScan");
            // Inside a job, the toolbar is blue with white size-21 text, a back arrow and a Home
            // action.
            Assert.Contains("toolbar \"Scan print\" bg #FF0068B7 text #FFFFFFFF size 21 nav ic_back_right_24dp actions [Home]", s);
            // The first nav press lands on ScanFragment, and the second goes back to MainFragment.
            Assert.EndsWith("WaitFragment > ScanFragment", Stack(t.Do("nav")));
            Assert.EndsWith("MainFragment", Stack(t.Do("nav")));
            // Leaving the scan is expected to log PreviewBack and then ReleaseOperation, ahead of
            // the MainContainer part of the printer log.
            Assert.Equal("PreviewBack\nReleaseOperation\n", t.Do("printer").Split("MainContainer")[0]);
            s = t.Do("tap btnScanPrint", "tap btnScan", "tap btnNext", "tap btnNup", "nav");
            Assert.EndsWith("PreviewFragment > PrintContainerFragment", Stack(s));
            // After N-up and the continuous switch, nav is expected to end on PreviewFragment over
            // ScanFragment.
            s = t.Do("tap btnNup", "tap toggleSw_Continuous", "nav");
            Assert.EndsWith("ScanFragment > PreviewFragment", Stack(s));
            // The program menu opens with btnProgramPrint, and a touch at (5, 400) closes it.
            Assert.Contains("btnProgramPrint", t.Do("tap btnNext", "tap btnProgramMenu"));
            Assert.DoesNotContain("btnProgramPrint", t.Do("touch 5 400"));
            // Home inside a job asks for confirmation, and Cancel keeps the print container on
            // top.
            Assert.Contains("Stop and go back to the home screen?", t.Do("home"));
            Assert.EndsWith("PrintContainerFragment", Stack(t.Do("dialog Cancel")));
            // Confirming returns to the home toolbar with the drawer indicator and no actions.
            s = t.Do("home", "dialog OK");
            Assert.Contains("toolbar \"Home\" bg #FF0068B7 text #FFFFFFFF size 21 nav drawer_indicator actions []", s);
            Assert.EndsWith("MainFragment", Stack(s));
            Assert.Contains("drawer open", t.Do("nav"));
            // Cancelling the upload screen returns to home.
            s = t.Do("menu nav_menu_upload", "tap btnCancel");
            Assert.Contains("toolbar \"Home\"", s);
        }

        [Fact]
        public void UsbLink_PermissionDetachAndPowerDisconnect()
        {
            using var t = new Tablet();
            // Connecting with no printer attached gives the connection error dialog.
            var s = t.Do("tap btnAgree", "tap btnConnect");
            Assert.Contains("\"Connection error\"", s);
            // With a printer attached, connecting asks for USB access.
            Assert.Contains("usb prompt: allow AlveLia to access GalsavoGraph?", t.Do("dialog btnOk", "attach", "tap btnConnect"));
            Assert.Contains("\"Connection error\"", t.Do("usb no"));
            // After a refusal, the next connect asks again.
            Assert.Contains("usb prompt", t.Do("dialog btnOk", "tap btnConnect"));
            // Allowing access leads to ReadyFragment above the bind wait screen.
            Assert.EndsWith("WaitbindFragment > ReadyFragment", Stack(t.Do("usb yes", "nav")));
            Assert.DoesNotContain("Printer not connected", t.Do("tap btnOk"));
            // Unplugging a linked printer shows both the not-connected message and the error
            // dialog.
            s = t.Do("unplug");
            Assert.Contains("Printer not connected", s);
            Assert.Contains("\"Connection error\"", s);
            // A connect after unplugging fails without asking for access; only a detach and a
            // fresh attach bring the prompt back.
            s = t.Do("dialog btnOk", "tap btnConnect");
            Assert.DoesNotContain("usb prompt", s);
            Assert.Contains("\"Connection error\"", s);
            Assert.Contains("usb prompt", t.Do("dialog btnOk", "detach", "attach", "tap btnConnect"));
            Assert.DoesNotContain("Printer not connected", t.Do("usb yes", "tap btnOk"));
            // A detach is expected to report the same way as unplugging.
            s = t.Do("detach");
            Assert.Contains("Printer not connected", s);
            Assert.Contains("\"Connection error\"", s);
        }

        [Fact]
        public void UsbGrantGivenInBackground_ConnectsOnReturn()
        {
            using var t = new Tablet();
            // The grant arrives while the app is in the background, and returning to the
            // foreground is expected to finish connecting and reach ReadyFragment.
            Assert.EndsWith("ReadyFragment", Stack(t.Do("tap btnAgree", "attach", "tap btnConnect", "background", "usb yes", "foreground")));
        }

        [Fact]
        public void ScanPrint_UprightPreviewThenNupContinuousSortersProgram()
        {
            using var t = Tablet.Connected();
            t.Do("tap btnScanPrint", "tap btnScan");
            // Pixels samples the named view at fractions of its size. The upright preview has
            // black at the top left and white at the other two points.
            Assert.Equal(new[] { SKColors.Black, SKColors.White, SKColors.White }, t.Pixels("ivPreview", (0.2, 0.2), (0.8, 0.2), (0.2, 0.8)));
            // Choice 1 in the N-up dialog gives 2-up, as the later printer line Nup=2 shows.
            t.Do("tap btnNext", "tap btnNup", "tap btnBindNup", "choose 1", "dialog OK", "tap toggleSw_Continuous", "text Tape sorter", "text Paper sorter");
            var s = t.Do("tap btnProgramMenu", "tap btnProgramPrint");
            // The program picker has a white toolbar with dark text and a tinted back arrow.
            Assert.Contains("toolbar \"Choose a program\" bg #FFFFFFFF text #FF333740 size 21 nav ic_back_right_24dp tinted actions []", s);
            // Picking program 4 returns to the print container, shows the program and keeps 2-up.
            s = t.Do("text 4  Flyer  100 x 1");
            Assert.EndsWith("PreviewFragment > PrintContainerFragment", Stack(s));
            Assert.Contains("TextView#tvProgram \"4  Flyer  100 x 1\"", s);
            Assert.Contains("Button#btnNup \"2-up\"", s);
            Assert.Contains("Printing completed.", t.Do("tap btnPrint"));
            // Copies=100 comes from the chosen program, and the switches turn on continuous
            // printing and both sorters.
            Assert.StartsWith("Print Mode=ScanPrint Copies=100 Continuous=true TapeSorter=true PaperSorter=true Nup=2\n", t.Do("printer"));
        }

        [Fact]
        public void TwoColour_TintsEachDrumBacksWithoutPreviewBackAndPrints()
        {
            using var t = Tablet.Connected("colours");
            t.Do("tap btnTwoColor", "tap btnTwoColorPrint", "tap btnScan");
            // Across the middle of the preview, the expected tints are black on the left, red in
            // the centre and white on the right.
            Assert.Equal(new[] { SKColors.Black, Red, SKColors.White }, t.Pixels("ivPreview", (0.15, 0.5), (0.5, 0.5), (0.85, 0.5)));
            // Two nav presses go back through the scan to the two-colour menu.
            Assert.EndsWith("WaitFragment > ScanFragment", Stack(t.Do("nav")));
            Assert.EndsWith("TwocolorMenuFragment", Stack(t.Do("nav")));
            Assert.StartsWith("MainContainerActivity \"Home\"", t.Do("home"));
            t.Do("tap btnTwoColor", "tap btnTwoColorPrint", "tap btnScan", "tap btnNext", "tap btnPrint");
            // Going home from a two-colour scan logs ReleaseOperation with no PreviewBack before
            // it, unlike the plain scan in Toolbar_BackHomeStylesAndMessages.
            Assert.StartsWith("ReleaseOperation\nPrint Mode=TwoColor Copies=1 Continuous=false TapeSorter=false PaperSorter=false Nup=1\n", t.Do("printer"));
        }

        [Fact]
        public void Duplex_BothSidesInTheirDrumColoursBackCountsAndPrint()
        {
            using var t = Tablet.Connected();
            // Nav from the first duplex step returns to the duplex menu.
            Assert.EndsWith("DuplexMenuFragment", Stack(t.Do("tap btnDuplex", "tap btnStart", "nav")));
            var s = t.Do("tap btnStart", "tap btnScan");
            // The drum labels use full-width parentheses, so the expected text must keep them
            // exactly.
            Assert.Contains("TextView#tv_drum1text \"Drum 1（Black）\"", s);
            Assert.Contains("TextView#tv_drum2text \"Drum 2（Red）\"", s);
            // ImageView#ivBack followed directly by a newline means the back view has no image
            // yet.
            Assert.Contains("ImageView#ivBack\n", s);
            Assert.EndsWith("WaitFragment > ScanFragment", Stack(t.Do("tap btnNext", "nav")));
            Assert.EndsWith("WaitFragment > ScanFragment", Stack(t.Do("tap btnScan", "tap btnNext", "tap btnScan", "nav")));
            Assert.Contains("ImageView#ivBack\n", t.Do("tap btnScan"));
            t.Do("tap btnNext", "tap btnScan");
            // The front is expected in drum 1's black and the back in drum 2's red.
            Assert.Equal(new[] { SKColors.Black }, t.Pixels("ivFront", (0.2, 0.2)));
            Assert.Equal(new[] { Red }, t.Pixels("ivBack", (0.2, 0.2)));
            Assert.Contains("Printing completed.", t.Do("tap btnNext", "tap btnPrint"));
            // Before the print line, the log holds one ReleaseOperation and two PreviewBack
            // entries.
            Assert.Equal("ReleaseOperation\nPreviewBack\nPreviewBack\nPrint Mode=Duplex Copies=1 Continuous=false TapeSorter=false PaperSorter=false Nup=1\n",
                t.Do("printer").Split("MainContainer")[0]);
        }

        [Fact]
        public void Digitize_TouchEditedAreaTintedAndSentAsMask()
        {
            using var t = Tablet.Connected();
            Assert.EndsWith("WaitFragment > ScanFragment", Stack(t.Do("tap btnDigitize", "tap btnScan", "nav")));
            // One tap at (0.05, 0.05) starts an area, after which polygon mode is disabled.
            var s = t.Do("tap btnScan", "image pvDigitize 0.05 0.05");
            Assert.Contains("btnMultiPoint \"Polygon\" disabled", s);
            // A second tap at (0.3, 0.3) and Fix area close the area. Inside it, (0.2, 0.2) is red
            // and (0.4, 0.1) outside stays black, and undo is disabled once the area is fixed.
            s = t.Do("image pvDigitize 0.3 0.3", "text Fix area");
            Assert.Contains("btnUndo \"Undo\" disabled", s);
            Assert.Equal(new[] { Red, SKColors.Black }, t.Pixels("pvDigitize", (0.2, 0.2), (0.4, 0.1)));
            // Zoom 2 must survive switching between polygon and two-point modes.
            Assert.Contains("PhotoView#pvDigitize image 297x416 zoom 2\n", t.Do("zoom pvDigitize 2", "tap btnMultiPoint", "tap btnTwoPoint"));
            // In delete mode, a tap inside the area removes it and shows an undo snackbar, with
            // the zoom unchanged.
            s = t.Do("tap btnDelete", "image pvDigitize 0.2 0.2");
            Assert.Contains("snackbar_text \"Area deleted.\"", s);
            Assert.Contains("PhotoView#pvDigitize image 297x416 zoom 2\n", s);
            // The snackbar's undo brings the area back, shown red in view mode.
            t.Do("tap snackbar_action", "tap btnViewMode");
            Assert.Equal(new[] { Red }, t.Pixels("pvDigitize", (0.2, 0.2)));
            t.Do("tap btnNext", "tap btnPrint");
            // The mask denominator 123552 is the pixel count of the 297x416 image (297*416), and
            // 7800 of those pixels are expected to be marked.
            Assert.StartsWith("PreviewBack\nPrint Mode=Digitize Copies=1 Continuous=false TapeSorter=false PaperSorter=false Nup=1 DigitizeMask=7800/123552\n", t.Do("printer"));
        }

        [Fact]
        public void PrinterError_HelpAndDetailsUntilCleared()
        {
            using var t = Tablet.Connected();
            // An ink error when scan print starts opens HelpFragment over WaitFragment with the
            // ink error title.
            var s = t.Do("error ink", "tap btnScanPrint");
            Assert.EndsWith("WaitFragment > HelpFragment", Stack(s));
            Assert.Contains("TextView#tvErrorTitle \"インク切れ\"", s);
            // The detail screen has a close icon instead of the back arrow, and nav returns to
            // help.
            s = t.Do("tap btnDetail");
            Assert.Contains("toolbar \"Replace the ink\" bg #FF0068B7 text #FFFFFFFF size 21 nav ic_close_24dp actions []", s);
            Assert.EndsWith("HelpFragment", Stack(t.Do("nav")));
            // A new error while on help changes the title in place.
            Assert.Contains("TextView#tvErrorTitle \"マスター切れ\"", t.Do("error master"));
            // The annex opens a popup over the master-replacement detail.
            s = t.Do("tap btnDetail", "tap btnAnnex", "nav");
            Assert.Contains("popup:", s);
            Assert.EndsWith("HelpFragment > HelpDetailChangeMasterFragment", Stack(s));
            // Clearing the error returns to the scan screen it interrupted.
            Assert.EndsWith("WaitFragment > ScanFragment", Stack(t.Do("tap btnAnnexClose", "error clear")));
            // an error that changes under a detail screen: the clear goes back to the screen before the error
            Assert.EndsWith("WaitFragment > ScanFragment", Stack(t.Do("error ink", "tap btnDetail", "error master", "error clear")));
        }

        [Fact]
        public void FaqManualAndPdf_OpenTheirPages()
        {
            using var t = new Tablet();
            // The FAQ loads from the app's asset folder.
            Assert.Contains("WebView#webViewHelp file:///android_asset/FAQ/index.html", t.Do("tap btnAgree", "tap btnFaq"));
            var view = "intent android.intent.action.VIEW content://jp.galsavo.alvelia.fileprovider/root";
            // How to use opens the English manual through a VIEW intent on the file provider.
            Assert.Contains(view + Tablet.Files + "Manual/HowToUse_en.pdf application/pdf", t.Do("nav", "tap btnHowToUse"));
            // Opening a PDF starts a document picker and asks for both storage permissions.
            var s = t.Do("back", "tap btnOpenPdf");
            Assert.Contains("intent android.intent.action.OPEN_DOCUMENT application/pdf", s);
            Assert.Contains("intent request android.permission.WRITE_EXTERNAL_STORAGE,android.permission.READ_EXTERNAL_STORAGE", s);
            // Splitting on the VIEW text gives two parts, so it appears once, the manual's, which
            // means cancelling opens nothing.
            Assert.Equal(2, t.Do("result cancel").Split(view).Length);
            // A picked file is opened with the same VIEW intent.
            Assert.Contains(view + "/tmp/a.pdf application/pdf", t.Do("tap btnOpenPdf", "result file:///tmp/a.pdf"));
        }

        [Fact]
        public void Backup_LabelEditUploadAndDownload()
        {
            using var t = Tablet.Connected();
            var file = Tablet.Files + "AppProgram.csv";
            // Flyer counts as 5 of 20, since half-width letters count 1 each.
            Assert.Contains("TextView#etCountText \"5/20\"", t.Do("nav", "menu nav_menu_labelEdit", "text Flyer"));
            // Full-width characters count 2 each: abc (3) plus eight kana (16) gives 19, and the
            // ninth kana would reach 21, so it is dropped.
            var s = t.Do("type abcあいうえおかきくけ");
            Assert.Contains("EditText#etInput \"abcあいうえおかきく\" focused", s);
            Assert.Contains("TextView#etCountText \"19/20\"", s);
            // The typed text replaces the old text. Ten full-width letters make 20, and the
            // eleventh is dropped.
            s = t.Do("type ＡＢＣＤＥＦＧＨＩＪＫ");
            Assert.Contains("EditText#etInput \"ＡＢＣＤＥＦＧＨＩＪ\" focused", s);
            Assert.Contains("TextView#etCountText \"20/20\"", s);
            // OK saves the label into the program list and into CSV row 4, keeping 100 copies and
            // 1 set.
            Assert.Contains("TextView \"ＡＢＣＤＥＦＧＨＩＪ\"", t.Do("tap btnOk"));
            var sent = File.ReadAllBytes(file);
            Assert.Contains("\n4,ＡＢＣＤＥＦＧＨＩＪ,100,1", File.ReadAllText(file));
            // Upload sends the whole file, and its byte count is logged as Size.
            s = t.Do("nav", "nav", "menu nav_menu_upload", "tap btnSend");
            Assert.Contains("toolbar \"Upload programs\"", s);
            Assert.Contains("Transfer completed.", s);
            Assert.StartsWith($"Upload Size={sent.Length}\n", t.Do("printer"));
            // With the file cut back to its header, a cancelled download leaves it unchanged,
            // while a confirmed one restores the uploaded bytes exactly.
            File.WriteAllText(file, "No,Label,Copies,Sets\n");
            t.Do("tap btnOk", "nav", "menu nav_menu_download", "tap btnReceive", "dialog btnCancel");
            Assert.Equal("No,Label,Copies,Sets\n", File.ReadAllText(file));
            Assert.Contains("\"Transfer completed.\"", t.Do("tap btnReceive", "dialog btnOk"));
            Assert.Equal(sent, File.ReadAllBytes(file));
        }

        [Fact]
        public void Background_WakeLockAndNotificationThenHelpOnReturn()
        {
            using var t = Tablet.Connected();
            // An error in the foreground goes straight to help with no notification.
            var s = t.Do("tap btnScanPrint", "error jam");
            Assert.EndsWith("HelpFragment", Stack(s));
            Assert.DoesNotContain("notification", s);
            // In the background during a job, a wake lock is held.
            Assert.Contains("wake lock UserAppLockTag", t.Do("error clear", "tap btnScan", "background"));
            // An error in the background posts a notification and leaves the stack on
            // PreviewFragment.
            s = t.Do("error ink");
            Assert.Contains("notification インク切れ: インクがなくなりました。インクを交換してください。", s);
            Assert.EndsWith("PreviewFragment", Stack(s));
            // Returning clears the notification and the wake lock and then pushes HelpFragment.
            s = t.Do("foreground");
            Assert.DoesNotContain("notification", s);
            Assert.DoesNotContain("wake lock", s);
            Assert.EndsWith("PreviewFragment > HelpFragment", Stack(s));
            // Clearing the error pops help, returning to the preview.
            Assert.EndsWith("ScanFragment > PreviewFragment", Stack(t.Do("error clear")));
        }
    }
}
