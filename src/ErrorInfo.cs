using System;

namespace VelteTo
{
    /// <summary>
    /// An error to show and log: a message for the user and an optional detail, such as the text of
    /// the exception behind it. It is thrown and caught as an exception.
    /// </summary>
    public class ErrorInfo : Exception
    {
        private string detailedMessage;

        public ErrorInfo(string message)
            : this(message, string.Empty)
        {
        }

        public ErrorInfo(string message, string detailedMessage)
            : base(message ?? string.Empty)
        {
            this.detailedMessage = detailedMessage;
        }

        public string DetailedMessage
        {
            get
            {
                if (detailedMessage == null)
                    return "";
                return detailedMessage;
            }
        }

        /// <summary>
        /// Fills the {0} of a resource string with the argument.
        /// </summary>
        public static ErrorInfo CreateMessage(string format, string arg)
        {
            return new ErrorInfo(string.Format(format, arg));
        }

        public static ErrorInfo CreateMessageWithDetail(string format, string arg, string detailedMessage)
        {
            return new ErrorInfo(string.Format(format, arg), detailedMessage);
        }
    }
}
