using System;
using System.Diagnostics;

namespace DorteRo
{
    class QualaRen
    {
        static private  object m_lock  = new Object();
        /// <summary>
        /// Calls are removed at compile time unless TRACE or DEBUG is defined, so arguments are not
        /// evaluated in those builds.
        /// </summary>
        [Conditional("TRACE"), Conditional("DEBUG")]
        public static void LogToFile(string strFilePath, string strMsg)
        {
        }

        [Conditional("TRACE"), Conditional("DEBUG")]
        public static void Log(string msg, params object[] args)
        {
        }
        
        [Conditional("TRACE"), Conditional("DEBUG")]
        public static void Log(object obj)
        {
        }

    }
}
