/*
 * A GgException subtype whose constructors forward the error code, and any message, to the base;
 * without a message the base uses "Internal Error".
 */
using System;

namespace PelviLix.Exception
{
    public class AuthenticateException : GgException
    {
        public AuthenticateException(string errorCode, string message) : base(errorCode, message)
        {

        }
        public AuthenticateException(string errorCode) : base(errorCode)
        {

        }
    }
}
