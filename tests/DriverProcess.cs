using System;
using System.Diagnostics;
using System.IO;
using FastRPC;

namespace Tests
{
    /// <summary>
    /// Starts a driver .exe from the test output folder under mono, waits until its pipe answers
    /// and gives a FastRPC Client to it, as the simulation host would; Dispose kills it if still
    /// running.
    /// </summary>
    public sealed class DriverProcess : IDisposable
    {
        public Process Process { get; }
        public Client Client { get; }

        public DriverProcess(string exeName, Guid id, params string[] args)
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, exeName);
            var info = new ProcessStartInfo("mono", "\"" + exe + "\" " + string.Join(" ", args)) { UseShellExecute = false };
            Process = Process.Start(info);
            var deadline = DateTime.UtcNow.AddSeconds(30);
            while (Client == null)
            {
                try { Client = new Client(id, 1000); }
                catch (Exception) when (!Process.HasExited && DateTime.UtcNow < deadline) { }
                catch (Exception e)
                {
                    string why = exeName + " did not answer on its pipe" + (Process.HasExited ? " (it exited with " + Process.ExitCode + ")." : ".");
                    Dispose();
                    throw new InvalidOperationException(why, e);
                }
            }
        }

        /// <summary>Waits up to timeoutMs for the process to end by itself.</summary>
        public bool WaitForExit(int timeoutMs = 10000) => Process.WaitForExit(timeoutMs);

        public void Dispose()
        {
            Client?.Dispose();
            try { if (!Process.HasExited) { Process.Kill(); Process.WaitForExit(5000); } }
            catch (InvalidOperationException) { }
            Process.Dispose();
        }
    }
}
