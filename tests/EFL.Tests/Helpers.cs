/*
 * Gives the tests a virtual serial port and a way past the library's message boxes. SerialLink
 * starts socat (through stubs/board by default) on a unique pseudo-terminal path, waits until that
 * path exists, and on Dispose kills the process and deletes the path. MessageBoxes starts, on
 * first use, a background thread that closes and counts every shown form, and the tests read Count
 * before and after a call.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Xunit;

// The message box count belongs to one test only while the tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EFL.Tests
{
    // A virtual serial port: socat joins a pseudo-terminal to a program, the stand-in board by default.
    public sealed class SerialLink : IDisposable
    {
        /// <summary>
        /// Five levels up from the build output: from a folder such as
        /// tests/EFL.Tests/bin/Debug/&lt;framework&gt;/ this reaches the folder that holds stubs.
        /// </summary>
        static readonly string root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../.."));

        /// <summary>
        /// A fresh GUID gives each link its own path.
        /// </summary>
        public readonly string Name = Path.Combine(Path.GetTempPath(), "efl-test-" + Guid.NewGuid().ToString("N"));
        readonly Process process;

        /// <summary>
        /// The program receives the port path, filled into {0} at start, followed by uno or mega.
        /// </summary>
        public SerialLink(string board) : this(Path.Combine(root, "stubs/board"), "{0} " + board)
        {
        }

        public SerialLink(string fileName, string arguments)
        {
            process = Process.Start(new ProcessStartInfo(fileName, string.Format(arguments, Name)) { UseShellExecute = false });
            // The process is started without waiting, so this polls up to 300 × 100 ms = 30 s for
            // socat to create the link.
            for (int wait = 0; !File.Exists(Name); wait++)
            {
                Assert.True(wait < 300, "no port at " + Name);
                Thread.Sleep(100);
            }
        }

        public void Dispose()
        {
            process.Kill();
            process.WaitForExit();
            // File.Delete does nothing if the link is already gone.
            File.Delete(Name);
        }
    }

    // Closes each message box as a user clicking OK would, and counts them.
    public static class MessageBoxes
    {
        public static int Count;

        static MessageBoxes()
        {
            // Remembers counted forms, so a box still closing on the next pass isn't counted
            // twice.
            HashSet<Form> closed = new HashSet<Form>();
            // A background thread, so it never keeps the test process alive.
            new Thread(() =>
            {
                while (true)
                {
                    Thread.Sleep(50);
                    try
                    {
                        foreach (Form form in Application.OpenForms)
                        {
                            if (form.IsHandleCreated && closed.Add(form))
                            {
                                Interlocked.Increment(ref Count);
                                // BeginInvoke runs Close on the thread that owns the box without
                                // blocking this loop.
                                form.BeginInvoke(new Action(form.Close));
                            }
                        }
                    }
                    catch (InvalidOperationException)
                    {
                        // The forms changed while being looked through: look again.
                    }
                }
            }) { IsBackground = true }.Start();
        }
    }
}
