/*
 * Builds hidden, output-redirecting start settings for cmd or PowerShell and runs them, returning
 * the captured standard output. Elevated runs switch to shell execution and give no output.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace PaperCutPrinterInstallation;

internal class ConsoleHandler
{
    /// <summary>
    /// The 32-bit cmd from SysWOW64 launches the cmd under sysnative, which reaches the 64-bit
    /// system folder from a 32-bit process. For command "x" and args "/y" the arguments are: /c
    /// C:\windows\sysnative\cmd.exe /c "x" /y.
    /// </summary>
    internal ProcessStartInfo GetSysnativeCommandStartInfo(string command, string args)
        => GetShellStartInfo(@"C:\windows\SysWOW64\cmd.exe", @"/c C:\windows\sysnative\cmd.exe /c """ + command + @""" " + args);

    internal ProcessStartInfo GetPowerShellStartInfo(string args)
        => GetShellStartInfo("powershell.exe", args);

    internal ProcessStartInfo GetShellStartInfo(string command, string args)
    {
        return new ProcessStartInfo
        {
            FileName = command,
            UseShellExecute = false,
            RedirectStandardOutput = true,
            Arguments = args,
            CreateNoWindow = true
        };
    }

    internal async Task<string?> GetShellResult(ProcessStartInfo shellStartInfo, bool runAsAdmin = false)
    {
        // The runas verb needs shell execution, which cannot redirect output, so capture is turned
        // off.
        if (runAsAdmin)
        {
            shellStartInfo.Verb = "runas";
            shellStartInfo.UseShellExecute = true;
            shellStartInfo.CreateNoWindow = false;
            shellStartInfo.RedirectStandardOutput = false;
        }

        using var process = Process.Start(shellStartInfo);

        // Null means no process was started; an elevated run returns an empty string after exit.
        if (process == null)
        {
            return null;
        }

        if (runAsAdmin)
        {
            await process.WaitForExitAsync();
            return string.Empty;
        }

        // All output is read before waiting so a full pipe cannot stall the child, and trailing
        // line breaks are trimmed.
        var result = process.StandardOutput.ReadToEnd();
        await process.WaitForExitAsync();

        return result?.TrimEnd('\n', '\r');
    }
}
