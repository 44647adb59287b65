/*
 * A GgException subtype that adds no state: both constructors hand the code, and the message if
 * supplied, unchanged to the base.
 */
using System;

namespace PelviLix.Exception
{
    public class GetUserClaimsException : GgException
    {
        public GetUserClaimsException(string errorCode, string message) : base(errorCode, message)
        {

        }
        public GetUserClaimsException(string errorCode) : base(errorCode)
        {

        }
    }
}
