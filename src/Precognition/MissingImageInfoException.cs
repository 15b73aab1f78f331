/*
 * Exception type that only passes a message and optional inner exception to Exception, adding no
 * data of its own.
 */
using System;

namespace Precognition
{
    [Serializable]
    public class MissingImageInfoException : Exception
    {
        public MissingImageInfoException() { }
        public MissingImageInfoException(string message) : base(message) { }
        public MissingImageInfoException(string message, Exception inner) : base(message, inner) { }
        /// <summary>
        /// Used by runtime serialization to rebuild the exception from stored data.
        /// </summary>
        protected MissingImageInfoException(
          System.Runtime.Serialization.SerializationInfo info,
          System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }
}
