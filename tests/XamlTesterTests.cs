/*
 * Runs the launcher as a child mono process on files from the Xaml folder and follows its console
 * output line by line. Run takes the expected lines in order and waits for each one, while a lone
 * newline entry presses Enter instead. The service test holds port 8981 with a listener to check
 * that the tester moves on to the next free port.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>
    /// The tester's two ways, running a workflow and hosting a service, each run as the README
    /// starts it: mono XamlTesterLauncher.exe FILE.
    /// </summary>
    public class XamlTesterTests
    {
        /// <summary>
        /// Returns every line read, including those passed over while waiting. Lines after the last
        /// expected one are never read, because the process is killed then.
        /// </summary>
        private static List<string> Run(string file, params string[] expected)
        {
            var directory = AppDomain.CurrentDomain.BaseDirectory;
            var start = new ProcessStartInfo("mono", "XamlTesterLauncher.exe \"" + Path.Combine(directory, "Xaml", file) + "\"")
            {
                WorkingDirectory = directory,
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            var lines = new List<string>();
            using (var process = Process.Start(start))
            {
                // Standard error is read and thrown away, so that a full error pipe cannot block
                // the child.
                process.ErrorDataReceived += (s, e) => { };
                process.BeginErrorReadLine();
                // One 90-second deadline covers the whole run, and each single read may also wait
                // up to 90 seconds. A null line means the output has ended.
                var deadline = DateTime.UtcNow.AddSeconds(90);
                try
                {
                    foreach (var line in expected)
                    {
                        // "\n" is a marker, not text to find: it writes an empty line to the
                        // tester's input.
                        if (line == "\n")
                        {
                            process.StandardInput.WriteLine();
                            continue;
                        }
                        string read;
                        do
                        {
                            var next = process.StandardOutput.ReadLineAsync();
                            read = next.Wait(TimeSpan.FromSeconds(90)) ? next.Result : null;
                            // The failure message lists every line read so far.
                            Assert.True(read != null && DateTime.UtcNow < deadline, "The tester ended or timed out before: " + line + "\n" + string.Join("\n", lines));
                            lines.Add(read);
                        }
                        while (!read.Contains(line));
                    }
                }
                finally
                {
                    // The tester may keep running after the last expected line, waiting for Enter
                    // or serving, so it is killed and not awaited.
                    process.Kill();
                    process.WaitForExit();
                }
            }
            return lines;
        }

        [Fact]
        public void A_workflow_runs_and_runs_again_on_Enter()
        {
            var lines = Run("Workflow.xaml", "Deserializing xaml (Creating activity) ...", "Hello from the workflow, count = 21", "Worfklow Completed",
                "Workflow has been completed", "\n", "Upper: DONE", "Worfklow Completed");

            // The greeting comes once per run, so two matches show the workflow ran again after
            // Enter.
            Assert.Equal(2, lines.FindAll(l => l.Contains("Hello from the workflow, count = 21")).Count);
        }

        [Fact]
        public void A_failing_workflow_reports_its_exception_and_completes()
        {
            // The exception's text is printed and the workflow still completes, and the step after
            // the failure never runs.
            var lines = Run("Failing.xaml", "before the failure", "UnhandledException", "System.InvalidOperationException: the order was refused", "Worfklow Completed");

            Assert.DoesNotContain(lines, l => l.Contains("after the failure"));
        }

        [Fact]
        public void A_service_waits_at_the_first_free_port()
        {
            // With 8981 free, the service waits there.
            Run("ServiceActivity.xaml", "ServiceContractName = IOrderService, namespace = ", "Service waiting at: http://localhost:8981/Service");

            // Holding 8981 open makes the next service wait at 8982.
            var taken = new TcpListener(IPAddress.Any, 8981);
            taken.Start();
            try
            {
                Run("Service.xamlx", "ServiceContractName = IOrderService, namespace = http://welvalix/test/orders", "Service waiting at: http://localhost:8982/Service");
            }
            finally
            {
                taken.Stop();
            }

            // A plain workflow with a Receive and no x:Class, with text outside ASCII.
            Run("ServiceSequence.xaml", "namespace = http://welvalix/test/bestellungen", "Service waiting at: http://localhost:8981/Service");
        }
    }
}
