using System;

namespace CommonLib
{
    /// <summary>
    /// Wraps an unexpected exception; making one logs the inner exception, so a caller may make it
    /// and drop it.
    /// </summary>
    public class UnknownException : Exception
    {
        public UnknownException(Exception inner)
            : base(inner.Message, inner)
        {
            ApplicationLogger.Log(inner);
        }
    }
}
