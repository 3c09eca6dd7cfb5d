// The host's part: what a phone and a build do for the game. It sets the device and the build from the options,
// starts the first scene on the engine stand-in's player loop and takes one command a line from standard input,
// printing the screen after each.
using System;
using System.Globalization;
using System.IO;
using AppodealAds.Unity.Api;
using Assets.Config;
using Assets.Scenes;
using UnityEngine;

/// <summary>
/// Usage text. It goes to standard error, with exit code 2, on a bad option, and to standard output
/// on a bad command. Keep it in step with both switches below.
/// </summary>
static class Program
{
    const string Usage = "options: --country CC --language LL --store GooglePlay|AmazonAppStore|AmazonUnderground --no-ad-fill --save DIR --config URL --screen WxH --position LAT,LON,CC\n" +
        "commands: tap NAME, hold NAME SECONDS, back, wait SECONDS, pause, resume, quit";

    /// <summary>
    /// Parses with the invariant culture, so "0.5" reads the same in any locale. Malformed text
    /// throws FormatException, which both callers catch and answer with the usage.
    /// </summary>
    static float Number(string text)
    {
        return float.Parse(text, CultureInfo.InvariantCulture);
    }

    static int Main(string[] args)
    {
        // The default config is a file URI for ServerConfig/config.xml under the program's
        // directory. It is set before the options are read, so --config can replace it.
        GlobalSettings.Instance.ServerConfigUrl = new Uri(Path.Combine(AppContext.BaseDirectory, "ServerConfig", "config.xml")).AbsoluteUri;
        try
        {
            // Options that take a value read it with args[++i], which also moves the loop past the
            // value. A missing value at the end throws IndexOutOfRangeException and lands in the
            // usage handler.
            for (var i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--country": AndroidDevice.Country = args[++i]; break;
                    case "--language": AndroidDevice.Language = args[++i]; break;
                    // Enum.Parse is case-sensitive here and throws ArgumentException for a name
                    // that is not an AndroidStore member.
                    case "--store": GlobalSettings.Instance.AndroidStore = (AndroidStore)Enum.Parse(typeof(AndroidStore), args[++i]); break;
                    case "--no-ad-fill": Appodeal.LoadsFail = true; break;
                    case "--save": Application.persistentDataPath = Path.GetFullPath(args[++i]); break;
                    case "--config": GlobalSettings.Instance.ServerConfigUrl = args[++i]; break;
                    case "--screen":
                        // "1080x1920" splits into "1080" and "1920". Text without an x gives a
                        // single element, and size[1] then throws IndexOutOfRangeException.
                        var size = args[++i].Split('x');
                        Screen.SetResolution(int.Parse(size[0]), int.Parse(size[1]), true);
                        break;
                    case "--position":
                        var position = args[++i].Split(',');
                        // "52.5,13.4,DE" gives 52.5 and 13.4 as the two numbers and "DE" as the
                        // third argument. Fewer than three parts throws IndexOutOfRangeException.
                        AndroidDevice.SetPosition(Number(position[0]), Number(position[1]), position[2]);
                        break;
                    // Unknown options are thrown as ArgumentException so that the filter below
                    // reports them with the usage.
                    default: throw new ArgumentException(args[i]);
                }
            }
        }
        catch (Exception e) when (e is ArgumentException || e is FormatException || e is IndexOutOfRangeException)
        {
            // Only these three exception types become the usage and exit code 2; any other
            // exception propagates out of Main.
            Console.Error.WriteLine(Usage);
            return 2;
        }

        // Scenes are registered before the player starts, as Start is given the first scene by its
        // registered reference.
        Scenes.Register();
        Player.Start(Scenes.First);
        // the first scene loads the art and hands over to the main menu
        Player.Wait(1);
        // The screen is printed once before any command is read.
        Console.WriteLine(Player.ScreenText());
        string line;
        // IsRunning is tested before reading, so no further line is read once quit has stopped the
        // player. End of input also ends the loop.
        while (Player.IsRunning && (line = Console.ReadLine()) != null)
        {
            // RemoveEmptyEntries lets runs of spaces separate words, so a blank line gives zero
            // words and is skipped.
            var command = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (command.Length == 0)
                continue;
            // A null result prints only the screen. Tap, hold and unknown commands set a text that
            // is printed above it.
            string result = null;
            try
            {
                switch (command[0])
                {
                    case "tap": result = Player.Tap(command[1]); break;
                    // "hold Spin 2" passes "Spin" and 2 seconds to Player.Hold.
                    case "hold": result = Player.Hold(command[1], Number(command[2])); break;
                    case "back": Player.Back(); break;
                    case "wait": Player.Wait(Number(command[1])); break;
                    case "pause": Player.Pause(true); break;
                    case "resume": Player.Pause(false); break;
                    case "quit": Player.Quit(); break;
                    default: result = Usage; break;
                }
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
            {
                // A missing argument, such as "tap" alone, or a bad number shows the usage and
                // keeps the loop going.
                result = Usage;
            }
            if (result != null)
                Console.WriteLine(result);
            // The screen is printed after every non-empty command, quit included.
            Console.WriteLine(Player.ScreenText());
        }
        return 0;
    }
}
