/*
 * Another GgException subtype that only forwards to the base constructors, so a code given alone
 * gets the message "Internal Error".
 */
using System;

namespace PelviLix.Exception
{
    public class ChangeUserClaimsException : GgException
    {
        public ChangeUserClaimsException(string errorCode, string message) : base(errorCode, message)
        {

        }
        public ChangeUserClaimsException(string errorCode) : base(errorCode)
        {

        }
    }
}
