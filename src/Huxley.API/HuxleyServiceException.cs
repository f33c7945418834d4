/*
 * Exception that carries an ExceptionCodes value beside its message; Code is set only by the
 * constructor.
 */
using System;

namespace VALNEVIK.Huxley.API
{
    public class HuxleyServiceException : Exception
    {
        public HuxleyServiceException(ExceptionCodes code, string message) : base(message)
        {
            Code = code;
        }

        public ExceptionCodes Code { get; private set; }
    }
}
