using System;

namespace go1984Silverlight.ViewModels
{
    public enum LogLevel
    {
        None,
        Trace,
        Debug,
        Detail,
        Information,
        Info = Information,
        Warning,
        Warn = Warning,
        Error,
        Critical,
    }

    /// <summary>
    /// A line of the program's log.
    /// </summary>
    public class LogEntry
    {
        public LogEntry(NodeBase.NodeBase node, LogLevel level, string message)
        {
            Node = node;
            Level = level;
            Message = message;
            Time = DateTime.Now;
        }

        public NodeBase.NodeBase Node { get; private set; }

        public LogLevel Level { get; private set; }

        public string Message { get; private set; }

        public DateTime Time { get; private set; }

        public object Source
        {
            get { return Node == null ? null : Node.Text; }
        }

        public override string ToString()
        {
            return Time.ToString("HH:mm:ss.fff") + " " + Level + " " + Source + ": " + Message;
        }
    }
}
