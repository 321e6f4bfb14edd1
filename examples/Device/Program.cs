// The start: plays the Android device for AlveLia. Launches the app on the stand-in host (stubs/Android) with the
// printer stand-in (stubs/GalsavoPrinter) ready to attach, then reads one command a line and prints the screen.
using System;
using System.Globalization;
using AndroidHost;
using GalsavoPrinter;

// Drives the app from a console script. It creates a printer object and a device, launches the app
// assembly on the device, then reads one line at a time. The first word of each line picks a
// device or printer action, the device idles, and the screen is printed followed by a "--"
// separator. The printer connects only when "attach" hands printer.Open to the device as its open
// callback. An exception from any command is printed as "error: message" and the loop goes on; end
// of input or "quit" ends the program.
var printer = new Printer();
var device = new Device();
device.Launch(typeof(AlveLia.Droid.MainApplication).Assembly);
Console.WriteLine(device.Screen());
Console.WriteLine("--");

string line;
while ((line = Console.ReadLine()) != null)
{
    // Splits into at most two pieces: the command word and the rest kept whole, so "text Print
    // all" gives the arg "Print all".
    var words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0) continue;
    var arg = words.Length > 1 ? words[1].Trim() : "";
    // Splits the arg again for commands with several values; "image preview 0.5 0.25" gives the
    // parts preview, 0.5 and 0.25.
    var parts = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    // Parsing uses the invariant culture, so "0.5" reads the same under any locale; a missing
    // index or bad number throws and is printed by the catch below.
    float F(int i) => float.Parse(parts[i], CultureInfo.InvariantCulture);
    try
    {
        switch (words[0])
        {
            case "tap": device.Tap(arg); break;
            case "text": device.TapText(arg); break;
            // Coordinates parse as float and then truncate, so "touch 10.9 20" touches (10, 20).
            case "touch": device.Touch((int)F(0), (int)F(1)); break;
            case "image": device.TouchImage(parts[0], F(1), F(2)); break;
            case "zoom": device.Zoom(parts[0], F(1)); break;
            case "menu": device.PickMenuItem(arg); break;
            case "home": device.PickMenuItem("home"); break;
            case "nav": device.NavigationButton(); break;
            case "back": device.Back(); break;
            case "dialog": device.AnswerDialog(arg); break;
            case "choose": device.ChooseItem(int.Parse(arg)); break;
            case "type": device.Type(arg); break;
            case "usb": device.AnswerUsbPrompt(arg == "yes"); break;
            case "attach": device.AttachPrinter("Galsavo", "GalsavoGraph", printer.Open); break;
            case "detach": device.DetachPrinter(); printer.Close(); break;
            case "unplug": device.PowerDisconnect(); break;
            case "original": printer.LoadOriginal(arg); break;
            case "error": if (arg == "clear") printer.ClearError(); else printer.SetError(arg); break;
            // "cancel" returns a cancelled result with null data; any other arg is returned as
            // successful data.
            case "result": device.ReturnActivityResult(arg != "cancel", arg == "cancel" ? null : arg); break;
            case "save": device.SaveBitmap(parts[0], parts[1]); break;
            case "background": device.SendToBackground(); break;
            case "foreground": device.BringToForeground(); break;
            case "printer": Console.WriteLine(string.Join(Environment.NewLine, printer.Log)); break;
            case "screen": break;
            case "quit": return;
            default: Console.WriteLine("unknown command: " + words[0]); break;
        }
        // Idle runs after every command that doesn't throw, including "screen" and unknown
        // commands.
        device.Idle();
    }
    catch (Exception e)
    {
        Console.WriteLine("error: " + e.Message);
    }
    Console.WriteLine(device.Screen());
    Console.WriteLine("--");
}
