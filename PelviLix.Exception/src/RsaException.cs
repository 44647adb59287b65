/*
 * A GgException subtype whose two constructors forward to the base, which supplies "Internal
 * Error" when no message is given.
 */
using System;

namespace PelviLix.Exception
{
    public class RsaException : GgException
    {
        public RsaException(string errorCode, string message) : base(errorCode, message)
        {

        }
        public RsaException(string errorCode) : base(errorCode)
        {

        }
    }
}
