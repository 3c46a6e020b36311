namespace PelvoLix.Zaldezo.Exceptions
{
    /// <summary>
    /// The exception that is thrown when an object of another type than the one expected is found.
    /// </summary>
    [System.Serializable]
    public sealed class UnexpectedObjectException : ZaldezoException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UnexpectedObjectException"/> class.
        /// </summary>
        public UnexpectedObjectException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UnexpectedObjectException"/> class.
        /// </summary>
        /// <param name="message">
        /// <para>The message that describes the error.</para>
        /// </param>
        public UnexpectedObjectException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UnexpectedObjectException"/> class.
        /// </summary>
        /// <param name="message">
        /// <para>The error message that explains the reason for the exception.</para>
        /// </param>
        /// <param name="exception">
        /// <para>The exception that is the cause of the current exception.</para>
        /// </param>
        public UnexpectedObjectException(string message, System.Exception exception)
            : base(message, exception)
        {
        }
    }
}
