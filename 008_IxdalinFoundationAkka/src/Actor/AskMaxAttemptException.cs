using System;

namespace Ixdalin.Foundation.Akka.Actor
{
    /// <summary>
    /// Class AskMaxAttemptException.
    /// Implements the <see cref="System.Exception" />
    /// </summary>
    /// <seealso cref="System.Exception" />
    [Serializable]
    public class AskMaxAttemptException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AskMaxAttemptException"/> class.
        /// </summary>
        public AskMaxAttemptException()
            : base()
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="AskMaxAttemptException"/> class.
        /// </summary>
        /// <param name="maxAttempts">The max attempts.</param>
        public AskMaxAttemptException(int maxAttempts)
            : base($"abort after {maxAttempts} attempts")
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="AskMaxAttemptException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        public AskMaxAttemptException(string message)
            : base(message)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="AskMaxAttemptException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="inner">The inner.</param>
        public AskMaxAttemptException(string message, Exception inner)
            : base(message, inner)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="AskMaxAttemptException"/> class.
        /// </summary>
        /// <param name="info">The <see cref="System.Runtime.Serialization.SerializationInfo"/> that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The <see cref="System.Runtime.Serialization.StreamingContext"/> that contains contextual information about the source or destination.</param>
        protected AskMaxAttemptException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        { }
    }
}
