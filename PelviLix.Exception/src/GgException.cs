/*
 * Base exception that stores a string error code alongside the message, with constructors chaining
 * down to fill missing values.
 */
using System;

namespace PelviLix.Exception
{
    public class GgException : System.Exception
    {
        public string ErrorCode { get; set; }

        /// <summary>
        /// The parameterless form ends up with code "999" and message "Internal Error".
        /// </summary>
        public GgException() : this("999")
        {
        }

        public GgException(string errorCode, string message) : base(message)
        {
            ErrorCode = errorCode;
        }

        public GgException(string errorCode) : this(errorCode, "Internal Error")
        {

        }
    }
}
