/*
 * Appends timestamped text to one file per day, in a folder per log type or file name under
 * LogRoot. GetIns hands out one shared instance. Both writers build their text and pass it to
 * Write, which takes the same lock, so writes within the process never interleave.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;

namespace Common
{
    /// <summary>
    /// The program's file logger: one instance, dated text files in folders under the program
    /// folder (Log\&lt;type or file name&gt;\yyyy-MM-dd.txt), which LogDirs.xml lists for clean-up.
    /// </summary>
    public class Log
    {
        public enum LogType
        {
            Com, D, DB, DEBUG, Display, ERROR, EnErrFile, Error, Errorlog, Ex, FILE, Hardware, IOT, OS, OpcUa,
            Runtime, Scale, Sys, Terminal, WINDOW, WORKORDER, defaultLog, 手动控制界面, 页面
        }

        private static Log ins;
        private static readonly object locker = new object();

        /// <summary>The folder the log folders are made in.</summary>
        public static string LogRoot = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log");

        protected Log() { }

        public static Log GetIns()
        {
            lock (locker)
            {
                // Created lazily under the lock, so concurrent first calls still get the same
                // instance.
                if (ins == null) ins = new Log();
                return ins;
            }
        }

        public void WriteErrorLog(Exception ex)
        {
            WriteErrorLog(ex, LogType.Error);
        }

        public void WriteErrorLog(Exception ex, LogType type)
        {
            StringBuilder text = new StringBuilder();
            // Walks the InnerException chain from the outermost exception inward, writing the
            // type, message and stack trace of each.
            for (Exception e = ex; e != null; e = e.InnerException)
            {
                text.AppendLine(string.Format("{0}: {1}", e.GetType().FullName, e.Message));
                if (e.StackTrace != null) text.AppendLine(e.StackTrace);
            }
            Write(type.ToString(), type, text.ToString().TrimEnd());
        }

        public void WriteReadmeLog(ArrayList lines, LogType type, string fileName)
        {
            StringBuilder text = new StringBuilder();
            if (lines != null)
            {
                foreach (object line in lines) text.AppendLine(Convert.ToString(line));
            }
            // A blank fileName falls back to the type name as the folder; null lines give an empty
            // entry.
            Write(string.IsNullOrWhiteSpace(fileName) ? type.ToString() : fileName, type, text.ToString().TrimEnd());
        }

        private void Write(string folder, LogType type, string text)
        {
            try
            {
                lock (locker)
                {
                    string dir = Path.Combine(LogRoot, folder);
                    // The folder is created on first use. The file is named by today's date, so
                    // each day starts a new file.
                    Directory.CreateDirectory(dir);
                    File.AppendAllText(Path.Combine(dir, DateTime.Now.ToString("yyyy-MM-dd") + ".txt"),
                        string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}{3}", DateTime.Now, type, text, Environment.NewLine), Encoding.UTF8);
                }
            }
            catch (IOException) { }
            catch (UnauthorizedAccessException) { }
        }
    }
}
