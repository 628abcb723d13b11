/*
 * Static trace helpers whose calls the compiler drops unless TRACE or DEBUG is defined. Log writes
 * through Trace, and LogToFile appends one line to a file.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace DorteRo
{
    class Logger
    {
        static private  object m_lock  = new Object();
        [Conditional("TRACE"), Conditional("DEBUG")]
        public static void LogToFile(string strFilePath, string strMsg)
        {
            // The shared lock serializes appends from this process's threads, so lines don't
            // interleave.
            lock (m_lock)
            {
                File.AppendAllText(strFilePath, strMsg + Environment.NewLine);
            }
        }

        [Conditional("TRACE"), Conditional("DEBUG")]
        public static void Log(string msg, params object[] args)
        {
            Trace.WriteLine(String.Format(msg, args));
        }
        
        [Conditional("TRACE"), Conditional("DEBUG")]
        public static void Log(object obj)
        {
            Trace.WriteLine(obj);
        }

    }
}
