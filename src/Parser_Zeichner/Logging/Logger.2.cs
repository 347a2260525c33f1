/*
 * Appends timestamped lines to a log file beside the application's executable through one shared
 * instance. Each Log call opens, appends and closes the file. A write failure goes to the console
 * instead of being thrown, so logging never interrupts the caller.
 */
using System;
using System.IO;

namespace Parser_Zeichner.Logging
{
    public sealed class Logger
    {
        // thread-safe singleton; private fields
        private static readonly Logger _instance = new Logger();
        private static readonly object _lock = new object();
        private string _logFilePath;

        public string LogFilePath => _logFilePath;

        private Logger()
        {
            _logFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Code_Visualisierer.log");
        }

        public static Logger Instance
        {
            get
            {
                lock (_lock)
                {
                    return _instance;
                }
            }
        }

        public void Log(string message)
        {
            try
            {
                string logMessage = $"{DateTime.Now}: {message}";
                File.AppendAllText(_logFilePath, logMessage + Environment.NewLine);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Logging Error: " + ex.Message);
            }
        }
    }
}
