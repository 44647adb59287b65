/*
 * A GgException subtype with pass-through constructors; calling it with only a code leaves the
 * base's "Internal Error" message.
 */
using System;

namespace PelviLix.Exception
{
    public class PasswordExecption : GgException
    {
        public PasswordExecption(string errorCode, string message) : base(errorCode, message)
        {

        }
        public PasswordExecption(string errorCode) : base(errorCode)
        {

        }
    }
}
