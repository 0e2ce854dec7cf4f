/*
 * Keeps one process-wide log file in static state. Open records whether logging is on and, if so,
 * creates a file in the given folder named from the current time. Message prefixes each entry with
 * a millisecond timestamp and flushes it at once, and Close releases the writer. Open must succeed
 * before Message writes anything. Every method catches its own exceptions, so if the file cannot
 * be created or written, logging stays silently off.
 */
using System;
using System.IO;
using System.Text;

namespace GATTTerm
{
    class AppLog
    {
        /// <summary>
        /// Null until Open succeeds and again after a successful Close; Message and Flush do
        /// nothing while it is null.
        /// </summary>
        static StreamWriter logFile;
        static bool Enabled;

        /////////////////////////////////////////////////////////////////////
        ///  ログ出力を開始する
        /////////////////////////////////////////////////////////////////////
        public static void Open(bool ena, string path)
        {
            Enabled = ena;
            // When logging is disabled, Open returns here without closing an already open writer,
            // but Message still writes nothing because it also checks Enabled.
            if (Enabled == false)
            {
                return;
            }
            // 現在時刻
            DateTime dt = DateTime.Now;
            StringBuilder buf = new StringBuilder();
            // The path is concatenated as given, so it needs a trailing separator: a path of logs\
            // gives logs\GATTTERM_ followed by the yyyyMMddHHmmss digits and .log.
            buf.Append(path);
            buf.Append("GATTTERM_");
            buf.Append(dt.Year.ToString("D4"));
            buf.Append(dt.Month.ToString("D2"));
            buf.Append(dt.Day.ToString("D2"));
            buf.Append(dt.Hour.ToString("D2"));
            buf.Append(dt.Minute.ToString("D2"));
            buf.Append(dt.Second.ToString("D2"));
            buf.Append(".log");
            // A writer from an earlier Open is closed before the new one replaces it.
            Close();
            try
            {
                // The second argument opens the file in append mode, so a second Open within the
                // same second extends the same file instead of truncating it.
                logFile = new StreamWriter(buf.ToString(), true);
            }
            catch (Exception)
            {
            }
        }

        /////////////////////////////////////////////////////////////////////
        ///  ログ出力をクローズする
        /////////////////////////////////////////////////////////////////////
        public static void Close()
        {
            if (logFile == null)
            {
                return;
            }
            try
            {
                // The field is cleared only if Close and Dispose succeed; if either throws, the
                // old writer stays in logFile.
                logFile.Close();
                logFile.Dispose();
                logFile = null;
            }
            catch (Exception)
            {
            }
        }

        /////////////////////////////////////////////////////////////////////
        ///  ログを出力する
        /////////////////////////////////////////////////////////////////////
        public static void Flush()
        {
            try
            {
                if (logFile != null)
                {
                    logFile.Flush();
                }
            }
            catch (Exception)
            {
            }
        }

        /////////////////////////////////////////////////////////////////////
        ///  ログデータを追加する
        /////////////////////////////////////////////////////////////////////
        public static void Message(string msg)
        {
            try
            {
                if ((logFile != null) && Enabled)
                {
                    // 現在時刻
                    DateTime dt = DateTime.Now;
                    StringBuilder buf = new StringBuilder();
                    // The prefix has the form [yyyy/MM/dd HH:mm:ss.fff] followed by a space.
                    buf.Append("[");
                    buf.Append(dt.Year.ToString("D4"));
                    buf.Append("/");
                    buf.Append(dt.Month.ToString("D2"));
                    buf.Append("/");
                    buf.Append(dt.Day.ToString("D2"));
                    buf.Append(" ");
                    buf.Append(dt.Hour.ToString("D2"));
                    buf.Append(":");
                    buf.Append(dt.Minute.ToString("D2"));
                    buf.Append(":");
                    buf.Append(dt.Second.ToString("D2"));
                    buf.Append(".");
                    buf.Append(dt.Millisecond.ToString("D3"));
                    buf.Append("] ");
                    buf.Append(msg);
                    // Write adds no line break, so an entry runs on into the next one unless msg
                    // ends with a newline.
                    logFile.Write(buf.ToString());
                    // Flushing after every entry keeps the file current if the process ends
                    // abruptly, at the cost of one disk write per message.
                    logFile.Flush();
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
