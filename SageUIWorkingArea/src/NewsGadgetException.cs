/*
 * An exception type whose constructors pass the message and inner exception straight to Exception.
 */
using System;

namespace Sage.UI.WorkingArea
{
    class NewsGadgetException : Exception
    {
                
        public NewsGadgetException(string message) : base(message)
        {}

        public NewsGadgetException(string message, Exception innerException) : base(message, innerException)
        {}
    }
}
