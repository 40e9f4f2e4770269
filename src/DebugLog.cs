/*
 * Writes timestamped debug lines to an appended log file, to Trace, or to both, as chosen by the
 * flags passed to Start. The output targets live in two static fields shared by Start and Output,
 * so Output does nothing until Start has opened at least one target. Each Start replaces the
 * earlier file writer, and a None mode closes it.
 */
using System;
using System.IO;

namespace Garlatix
{
    public class DebugLog
    {
        /// <summary>
        /// The flags can be combined: File | Debugger (0x11) writes to both targets.
        /// </summary>
        [Flags]
        public enum DebugMode
        {
            None = 0,
            File = 0x01,
            Debugger = 0x10,
        }

        public static DebugMode CurrentMode { get; set; }
        public static string DebugPath { get; private set; }

        static DebugLog()
        {
            writer = null;
            doTrace = false;
            DebugLog.CurrentMode = DebugMode.None;
        }

        /// <summary>
        /// The private constructor keeps instances from being created outside the class; all
        /// members are static.
        /// </summary>
        private DebugLog()
        {
            writer = null;
            doTrace = false;
        }

        /// <summary>
        /// Debugの開始
        /// </summary>
        /// <param name="mode">stdout or debugger</param>
        /// <param name="outputPath">出力PATH</param>
        /// <param name="fileName">ファイル名</param>
        /// <returns></returns>
        public static bool Start(DebugLog.DebugMode mode, string outputPath, string fileName)
        {
            CurrentMode = mode;

            DebugPath = outputPath;

            if (mode == DebugMode.None)
            {
                // None stops the output of an earlier Start.
                writer?.Dispose();
                writer = null;
                doTrace = false;
                return false;
            }

            // A writer left open by an earlier Start is closed before the new one opens.
            if ((mode & DebugMode.File) == DebugMode.File)
            {
                writer?.Dispose();
                writer = null;
                string logPath = null;
                try
                {
                    Directory.CreateDirectory(outputPath);
                    // The directory and file name are joined with a backslash, and the directory
                    // is created first if it is missing.
                    logPath = string.Format("{0}\\{1}", outputPath, fileName);
                    // The writer opens in append mode, so earlier log contents are kept.
                    writer = new StreamWriter(logPath, true);
                }
                catch (Exception e)
                {
                    // An open failure is only reported through Trace; Start goes on and still
                    // honours the Debugger flag.
                    System.Diagnostics.Trace.WriteLine(string.Format("Debug Start Error : {0}", e.ToString()));
                }

                if (writer == null)
                {
                    System.Diagnostics.Trace.WriteLine(string.Format("Start Debug Log Error at {0}", logPath));
                }
            }

            if ((mode & DebugMode.Debugger) == DebugMode.Debugger)
            {
                doTrace = true;
            }

            // False when no output is left, as when only the file was asked for and it failed to
            // open.
            return writer != null || doTrace;
        }

        public static void Output(string format, params object[] args)
        {
            if (writer == null && doTrace == false)
            {
                return;
            }

            // The timestamp uses the current culture's default date format and is joined to the
            // format string before the args are applied.
            string output = System.DateTime.Now.ToString() + ":" + format;

            if (writer != null)
            {
                // The writer is flushed after every line so that the log is complete on disk even
                // if the process ends abruptly.
                writer.WriteLine(output, args);
                writer.Flush();
            }

            if (doTrace == true)
            {
                System.Diagnostics.Trace.WriteLine(string.Format(output, args));
            }
        }

        static private StreamWriter writer = null;
        static private bool doTrace = false;
    }
}
