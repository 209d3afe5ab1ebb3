// The device program: starts the app as tapping its icon does, shows the screen as text after each
// command read from standard input, and ends on quit or end of input.
using System;
using Android.StandIn;

namespace AndroidDevice
{
    static class Program
    {
        const string Help = @"commands:
  screen                 show the screen again
  tap N | tap TEXT       tap [N], or the first tappable thing whose text contains TEXT
  hold N                 long press [N]
  swipe N left|right|up|down
  type N TEXT            type TEXT into [N] (then Completed)
  pick N CHOICE          choose in a picker, date (date text) or time (hh:mm) [N], or set slider [N] to a value
  toggle N               switch or check box [N]
  tab NAME               choose a tab
  back                   Android's back button (with another app in front: back to the app)
  menu                   open or close the side menu
  answer [TEXT]          answer the open alert (button text), action sheet (choice) or prompt (text); alone = cancel
  set KEY VALUE          device setting (camera, gallery, gps lat,lon, offline 1, deny camera,photos,storage,location, qr, datadir)
  wait                   run until the app is idle again
  quit";

        static int Main()
        {
            Phone phone;
            try
            {
                phone = Phone.Start();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("error: " + e.Message);
                return 1;
            }
            using (phone)
            {
                Console.WriteLine(phone.Screen());
                string line;
                while (!phone.Closed && (line = Console.ReadLine()) != null)
                {
                    line = line.Trim();
                    if (line == "")
                        continue;
                    var space = line.IndexOf(' ');
                    var word = space < 0 ? line : line.Substring(0, space);
                    var rest = space < 0 ? "" : line.Substring(space + 1).Trim();
                    var parts = rest.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
                    var second = parts.Length > 1 ? parts[1] : "";
                    try
                    {
                        switch (word.ToLowerInvariant())
                        {
                            case "help": Console.WriteLine(Help); continue;
                            case "quit": case "exit": return 0;
                            case "screen": break;
                            case "tap":
                                if (int.TryParse(rest, out var n)) phone.Tap(n);
                                else phone.Tap(rest);
                                break;
                            case "hold": phone.Hold(int.Parse(rest)); break;
                            case "swipe": phone.Swipe(int.Parse(parts[0]), second); break;
                            case "type": phone.Type(int.Parse(parts[0]), second); break;
                            case "pick": phone.Pick(int.Parse(parts[0]), second); break;
                            case "toggle": phone.Toggle(int.Parse(rest)); break;
                            case "tab": phone.Tab(rest); break;
                            case "back": phone.Back(); break;
                            case "menu": phone.Menu(); break;
                            case "answer": phone.Answer(rest == "" ? null : rest); break;
                            case "set": phone.Set(parts[0], second == "" ? null : second); phone.Wait(); break;
                            case "wait": phone.Wait(); break;
                            default: Console.WriteLine("unknown command (help lists them)"); continue;
                        }
                    }
                    catch (Exception e) when (e is ArgumentException || e is InvalidOperationException || e is FormatException || e is IndexOutOfRangeException)
                    {
                        Console.WriteLine("error: " + e.Message);
                        continue;
                    }
                    Console.WriteLine(phone.Screen());
                }
            }
            return 0;
        }
    }
}
