/*
 * A GgException subtype adding nothing of its own; its constructors pass the error code and
 * optional message to the base.
 */
using System;

namespace PelviLix.Exception
{
    public class ResetPasswordException : GgException
    {
        public ResetPasswordException(string errorCode, string message) : base(errorCode, message)
        {

        }
        public ResetPasswordException(string errorCode) : base(errorCode)
        {

        }
    }
}
