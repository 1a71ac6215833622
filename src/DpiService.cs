using System;
using System.Diagnostics;
using WebSocketSharp;
using WebSocketSharp.Server;

namespace WebSocketServer.Services
{
    /// <summary>
    /// Answers every incoming message, whatever its content, by running the bundled dpi.exe helper
    /// and sending back what it printed.
    /// </summary>
    internal class DpiService : WebSocketBehavior
    {
        protected override void OnMessage(MessageEventArgs e)
        {
            string result = StartProcess(AppDomain.CurrentDomain.BaseDirectory + "Resources\\dpi.exe");

            Send(result);

        }


        private string StartProcess(string exePath)
        {
            try
            {
                ProcessStartInfo start = new ProcessStartInfo();
                start.FileName = exePath;
                start.RedirectStandardOutput = true;
                start.RedirectStandardError = true;
                start.UseShellExecute = false;
                start.CreateNoWindow = true;
                using (Process process = Process.Start(start))
                {
                    string output = process.StandardOutput.ReadToEnd();
                    string error = process.StandardError.ReadToEnd();
                    process.WaitForExit();
                    // Any stderr text wins over stdout, so a helper that prints warnings yet
                    // succeeds still yields an "Error: " reply.
                    return !string.IsNullOrEmpty(error) ? "Error: " + error : output;
                }
            }
            catch (Exception exception)
            {
                // Failures such as a missing helper come back to the client as text instead of
                // faulting the session.
                return "Exception: " + exception.Message;
            }
        }
    }
}
