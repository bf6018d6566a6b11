/*
 * Exception type that carries a message and an optional inner exception, and supports binary
 * serialization.
 */
using System;
using System.Runtime.Serialization;

namespace Telerik.Windows.Controls.Core
{
    [Serializable]
    public class RequiredElementNotPresentException : Exception
    {
        public RequiredElementNotPresentException(string message)
            : base(message)
        {
        }

        public RequiredElementNotPresentException()
        {
        }

        /// <summary>
        /// Rebuilds the exception from SerializationInfo during deserialization.
        /// </summary>
        protected RequiredElementNotPresentException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public RequiredElementNotPresentException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
