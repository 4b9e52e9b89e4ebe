// Reads the host's commands from standard input, one a line (see README.md).
// Settings: BUMPERBATTLE_PREFS (the PlayerPrefs file), BUMPERBATTLE_COUNTRY (the phone's country code), BUMPERBATTLE_SEED.
using System;
using System.Globalization;
using System.Linq;

Func<string, string> env = Environment.GetEnvironmentVariable;
var host = new Host(env("BUMPERBATTLE_PREFS") ?? "bumperbattle.prefs", int.Parse(env("BUMPERBATTLE_SEED") ?? "1"), env("BUMPERBATTLE_COUNTRY") ?? "1");
string line;
while ((line = Console.ReadLine()) != null)
{
    // The line is split into at most three words, so type keeps the rest of the line as its text:
    // type coins 12 34 gives field coins and text 12 34.
    var words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
    // Blank lines and lines starting with # are skipped without being echoed.
    if (words.Length == 0 || words[0].StartsWith("#"))
    {
        continue;
    }
    Console.WriteLine("> " + line.Trim());
    float Number(int i) => float.Parse(words[i], CultureInfo.InvariantCulture);
    // Numbers(n) needs at least n arguments after the command, each an invariant-culture float;
    // otherwise wait and drag fall through to the usage line.
    bool Numbers(int count) => words.Length > count && words.Skip(1).Take(count).All(w => float.TryParse(w, NumberStyles.Float, CultureInfo.InvariantCulture, out _));
    switch (words[0])
    {
        case "show": Console.WriteLine(host.Show()); break;
        case "wait" when Numbers(1): host.Wait(Number(1)); break;
        case "tap" when words.Length > 1: Console.WriteLine(host.Tap(words[1]) ? "tapped " + words[1] : "no active button " + words[1]); break;
        case "type" when words.Length > 1: Console.WriteLine(host.Type(words[1], words.Length > 2 ? words[2] : "") ? "typed" : "no input field " + words[1]); break;
        case "drag" when Numbers(2): host.Drag(Number(1), Number(2)); break;
        case "press" when words.Length > 1: Console.WriteLine(host.Press(words[1]) ? "pressed " + words[1] : "nothing takes a press on " + words[1]); break;
        // quit saves and ends at once; reaching the end of input also saves, below.
        case "quit": host.Quit(); return;
        default: Console.WriteLine("commands: show, wait S, tap NAME, type NAME TEXT, drag DX DY, press NAME, quit"); break;
    }
}
host.Quit();
