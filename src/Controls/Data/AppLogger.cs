using System;
using System.IO;
using System.Windows;

namespace SymeTra.Controls.Data
{
    /// <summary>
    /// Class to log on a file all the information of the application
    /// </summary>
    public class AppLogger
    {
        #region Private members
        private const string DATETIME_FORMAT = "yyyyMMdd HH:mm:ss";

        // Parameters
        private static bool _logEnabled;
        private static string _logPath;
        private static bool _logStackTrace; //Indicates if the stack trace will be wrote on the log file
        private static MainWindow _main;    //main window把log档放到指定的地方里面
        #endregion

        #region Class constructor
        /// <summary>
        /// Static constructor to init internal flags
        /// </summary>
        static AppLogger()
        {
            _logEnabled = false;
            _main = Application.Current.MainWindow as MainWindow;
            _logStackTrace = false;
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Set the log name on the object
        /// </summary>
        /// <param name="Enable"></param>
        public static void SetConfiguration(bool Enable, bool LogStackTrace)
        {
            //log档会放在指定的地方
            _logPath = _main.defaultPath + "log.txt";

            // Log state
            _logEnabled = Enable;

            // Create file
            if (!String.IsNullOrEmpty(_logPath))
            {
                string dirPath = _main.defaultPath;

                //判断目录是否存在
                if (!Directory.Exists(dirPath))
                {
                    //不存在新建目录
                    Directory.CreateDirectory(dirPath);
                }

                // This empties any existing log on each configuration. Close frees the handle so
                // later Append opens succeed.
                File.Create(_logPath).Close();
            }

            // Stack trace detail
            _logStackTrace = LogStackTrace;
        }

        /// <summary>
        /// Application normal logging
        /// </summary>
        /// <param name="Message">Message</param>
        public static void LogInfo(String Message)
        {
            // Nothing is written until SetConfiguration is called with Enable true.
            if (!_logEnabled)
                return;

            FileStream fileStrm = null;
            StreamWriter sWriter = null;
            // Each call opens, appends and closes the file, so no handle is held between entries.
            // Any failure only reaches Debug output and never propagates to the caller.
            try
            {
                // Open the file
                fileStrm = File.Open(_logPath, FileMode.Append);
                sWriter = new StreamWriter(fileStrm);
                // Each entry reads as local time in the "yyyyMMdd HH:mm:ss" form, then "I-", then
                // the message. Errors use "E-" and exceptions use "X-".
                sWriter.WriteLine("{0} I- {1}", DateTime.Now.ToString(DATETIME_FORMAT), Message);
            }
            catch
            {
                System.Diagnostics.Debug.WriteLine("Exception on AppLogger::LogInfo");
            }
            finally
            {
                if (sWriter != null)
                    sWriter.Close();
                if (fileStrm != null)
                    fileStrm.Close();
            }
        }

        /// <summary>
        /// Application error logging
        /// </summary>
        /// <param name="ErrorMessage">Error message</param>
        public static void LogError(String ErrorMessage)
        {
            if (!_logEnabled)
                return;

            FileStream fileStrm = null;
            StreamWriter sWriter = null;
            try
            {
                // Open the file
                fileStrm = File.Open(_logPath, FileMode.Append);
                sWriter = new StreamWriter(fileStrm);
                sWriter.WriteLine("{0} E- {1}", DateTime.Now.ToString(DATETIME_FORMAT), ErrorMessage);
            }
            catch
            {
                System.Diagnostics.Debug.WriteLine("Exception on AppLogger::LogError");
            }
            finally
            {
                if (sWriter != null)
                    sWriter.Close();
                if (fileStrm != null)
                    fileStrm.Close();
            }
        }

        /// <summary>
        /// Application exception logging
        /// </summary>
        /// <param name="ExceptionInfo">Exception object</param>
        public static void LogException(Exception ExceptionInfo)
        {
            if (!_logEnabled)
                return;

            FileStream fileStrm = null;
            StreamWriter sWriter = null;
            // A null argument fails inside the try and is only reported to Debug output.
            try
            {
                // Open the file
                fileStrm = File.Open(_logPath, FileMode.Append);
                sWriter = new StreamWriter(fileStrm);
                sWriter.WriteLine("{0} X- {1}", DateTime.Now.ToString(DATETIME_FORMAT), ExceptionInfo.Message);
                // StackTrace is null for an exception that was never thrown, which writes an empty
                // line.
                if (_logStackTrace)
                    sWriter.WriteLine("\t\t{0}", ExceptionInfo.StackTrace);

                Exception innerEx = ExceptionInfo.InnerException;
                String tabs = "\t\t";
                while (innerEx != null)
                {
                    // Each nesting level adds one tab, so the first inner exception starts at
                    // three tabs.
                    tabs += "\t";
                    sWriter.WriteLine("{0}--------------------------------------------------", tabs);
                    sWriter.WriteLine("{0}\tInner exception", tabs);
                    sWriter.WriteLine("{0}--------------------------------------------------", tabs);
                    sWriter.WriteLine("{0}{1}", tabs, innerEx.Message);
                    if (_logStackTrace)
                        sWriter.WriteLine("{0}{1}", tabs, innerEx.StackTrace);

                    innerEx = innerEx.InnerException;
                }
            }
            catch
            {
                System.Diagnostics.Debug.WriteLine("Exception on AppLogger::LogException");
            }
            finally
            {
                if (sWriter != null)
                    sWriter.Close();
                if (fileStrm != null)
                    fileStrm.Close();
            }
        }
        #endregion
    }
}
