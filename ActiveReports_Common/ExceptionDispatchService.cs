/*
 * Collects exceptions with a severity as they are raised and later reports them all in one message
 * box. Callers call Capture any number of times, then Show. Show joins one line per exception
 * after the header. It uses the error icon if any entry is an Error and the warning icon
 * otherwise. It then empties the list, so the next Show reports only what was captured after it.
 * MessageBoxService is a thin wrapper over MessageBox with an OK button only.
 */
namespace ActiveReports_Common
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Forms;

    public enum Severity
    {
        Error,
        Warn,
    }

    public interface IExceptionDispatchService
    {
        void Capture(Exception exception, Severity severity);

        bool Show(string header, string caption);
    }

    public class MessageBoxService
    {
        public DialogResult Show(string text, string caption, MessageBoxIcon icon)
        {
            return MessageBox.Show(text, caption, MessageBoxButtons.OK, icon);
        }
    }

    /// <summary>
    /// Records exceptions and shows them together.
    /// </summary>
    public class ExceptionDispatchService : IExceptionDispatchService
    {
        private readonly MessageBoxService messageBoxService;
        private readonly List<KeyValuePair<Severity, Exception>> captured = new List<KeyValuePair<Severity, Exception>>();

        public ExceptionDispatchService(MessageBoxService messageBoxService)
        {
            this.messageBoxService = messageBoxService;
        }

        public void Capture(Exception exception, Severity severity)
        {
            captured.Add(new KeyValuePair<Severity, Exception>(severity, exception));
        }

        /// <summary>
        /// Shows what was recorded after the header and clears it. Returns whether there was any.
        /// </summary>
        public bool Show(string header, string caption)
        {
            if (captured.Count == 0)
            {
                return false;
            }

            // The header is joined with no separator, so any line break after it must be part of
            // the header: header "Errors:\n" with a Warn "x" and then an Error "y" gives
            // "Errors:\nWarn: x\nError: y".
            string text = header + string.Join("\n", captured.Select(c => c.Key + ": " + c.Value.Message));
            MessageBoxIcon icon = captured.Any(c => c.Key == Severity.Error) ? MessageBoxIcon.Error : MessageBoxIcon.Warning;
            captured.Clear();
            messageBoxService.Show(text, caption, icon);
            return true;
        }
    }
}
