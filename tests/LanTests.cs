/*
 * Runs two copies of the built start as separate dotnet processes, a host and a guest. Each Copy
 * writes all its commands to standard input at once and gathers standard output on a reader
 * thread. Screens then waits for the copy to exit and cuts the text into one block per show. The
 * host is launched a second before the guest, and the guest's screens are read only after the
 * host's.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

/// <summary>Jobs 12-16: two copies of the built start on this machine, as a user runs them.</summary>
public class LanTests
{
    /// <summary>A running copy of the start, given all its typed commands at once.</summary>
    class Copy
    {
        readonly Process process;
        readonly StringBuilder output = new StringBuilder();

        public Copy(params string[] commands)
        {
            // The path of the assembly that defines Scene is quoted so that a path with spaces
            // stays one argument to dotnet.
            process = Process.Start(new ProcessStartInfo("dotnet", "\"" + typeof(Scene).Assembly.Location + "\"") { RedirectStandardInput = true, RedirectStandardOutput = true });
            // The handler runs on a reader thread, hence the lock; at end of stream Data is null
            // and AppendLine adds an empty line.
            process.OutputDataReceived += (sender, line) => { lock (output) output.AppendLine(line.Data); };
            process.BeginOutputReadLine();
            // The trailing newline ends the last command, and closing input gives the copy end of
            // input after it.
            process.StandardInput.Write(string.Join("\n", commands) + "\n");
            process.StandardInput.Close();
        }

        /// <summary>What each `show` printed, once the copy has ended.</summary>
        public List<string> Screens()
        {
            // A copy still running after 60 seconds fails the test; the untimed wait that follows
            // lets the asynchronous output handler finish, which the timed overload does not wait
            // for.
            Assert.True(process.WaitForExit(60000));
            process.WaitForExit();
            List<string> screens = new List<string>();
            bool inCanvasLines = false;
            // A screen begins at a canvas line that follows a non-canvas line, so stacked canvases
            // stay together: "canvas title", "canvas difficulty", "sprite a", "canvas fight" give
            // two screens, and text before the first canvas line is dropped.
            foreach (string line in output.ToString().Split('\n'))
            {
                if (line.StartsWith("canvas") && !inCanvasLines)
                    screens.Add("");
                inCanvasLines = line.StartsWith("canvas");
                if (screens.Count > 0)
                    screens[screens.Count - 1] += line + "\n";
            }
            return screens;
        }
    }

    static float[] Place(string screen, string sprite)
    {
        // Reads the first printed position of the named sprite; with no match, the empty group
        // makes float.Parse throw.
        Match m = Regex.Match(screen, "sprite " + sprite + @" \((-?[\d.]+),(-?[\d.]+)\)");
        return new[] { float.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture), float.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture) };
    }

    static List<float[]> Wood(string screen)
    {
        // Sorting by x then y lets the two copies' wood lists be compared by index, whatever order
        // each printed them in.
        return Regex.Matches(screen, @"sprite wood \(([^)]+)\)").Select(m => m.Groups[1].Value.Split(',').Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray())
            .OrderBy(p => p[0]).ThenBy(p => p[1]).ToList();
    }

    [Fact]
    public void TheGuestJoinsItsMoveReachesTheHostAndBothHaveTheSameWood()
    {
        Copy host = new Copy("button prepareLanFight", "button tryStartAsServer", "wait 8", "show");
        Thread.Sleep(1000);
        Copy guest = new Copy("button prepareLanFight", "button tryStartAsClient", "wait 3", "press D", "wait 1", "release D", "wait 1", "show", "wait 4");
        string hostScreen = host.Screens().Single(), guestScreen = guest.Screens().Single();
        Assert.Contains("canvas fight", hostScreen);
        Assert.Contains("canvas fight", guestScreen);
        Assert.Contains("sprite ghost1 (-5.00,0.00)", hostScreen);
        Assert.Equal(0.8, Place(hostScreen, "human1")[0], 0.15);
        Assert.Equal(Place(guestScreen, "human1")[0], Place(hostScreen, "human1")[0], 0.05);
        List<float[]> hostWood = Wood(hostScreen), guestWood = Wood(guestScreen);
        // Both copies must hold the same 15 to 20 pieces of wood, each within 0.015 on both axes.
        Assert.InRange(hostWood.Count, 15, 20);
        Assert.Equal(guestWood.Count, hostWood.Count);
        for (int i = 0; i < hostWood.Count; i++)
            Assert.True(System.Math.Abs(hostWood[i][0] - guestWood[i][0]) < 0.015 && System.Math.Abs(hostWood[i][1] - guestWood[i][1]) < 0.015);
    }

    [Fact]
    public void TheHostCancelsWaitingAndSeesTheGuestGoMidFight()
    {
        // The first hosting is cut off by a right-click before the guest starts; the second
        // outlasts the guest, whose copy ends after 3 seconds, so the second screen must show
        // netLost and sound2.
        Copy host = new Copy("button prepareLanFight", "button tryStartAsServer", "rightclick 600 300", "wait 0.5", "show",
            "button prepareLanFight", "button tryStartAsServer", "wait 6", "show", "click 1250 700", "wait 0.1", "show");
        Thread.Sleep(1000);
        Copy guest = new Copy("button prepareLanFight", "button tryStartAsClient", "wait 3", "show");
        List<string> screens = host.Screens();
        Assert.Equal(3, screens.Count);
        Assert.StartsWith("canvas title", screens[0]);
        Assert.Contains("canvas netLost", screens[1]);
        Assert.Contains("played sound2", screens[1]);
        Assert.StartsWith("canvas title", screens[2]);
        Assert.Contains("canvas fight", guest.Screens().Single());
    }
}
