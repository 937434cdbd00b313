/*
 * Runs Example.dll as a separate dotnet process, feeds it a script of commands on standard input,
 * and splits the output on the echoed "> screen" marker so screens[1] to screens[3] are the dumps
 * after each screen command.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

public class StartTests
{
    [Fact]
    public void ModeButtonStartsAGamePauseAndHomeAnswer()
    {
        var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Example.dll"))
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true
        };
        using (Process example = Process.Start(start))
        {
            example.StandardInput.Write("click jdModeBtn\nscreen\nclick pauseBtn\nscreen\nclick goHome\nwait 0.5\nscreen\n");
            // Closing input ends the script, so the process can exit and ReadToEnd returns.
            example.StandardInput.Close();
            string[] screens = example.StandardOutput.ReadToEnd().Split("> screen");
            example.WaitForExit();
            Assert.Contains("GameView", screens[1]);
            Assert.DoesNotContain("MenuView", screens[1]);
            Assert.Contains("PauseDialog", screens[2]);
            Assert.Contains("timeModeBtn", screens[3]);
            Assert.DoesNotContain("GameView", screens[3]);
        }
    }
}
