namespace PelvoLix.Zaldezo.Exceptions
{
    /// <summary>
    /// The exception that is thrown when a drawing that has already been read is read again.
    /// </summary>
    [System.Serializable]
    public sealed class DrawingAlreadyInitializedException : ZaldezoException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DrawingAlreadyInitializedException"/> class.
        /// </summary>
        public DrawingAlreadyInitializedException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DrawingAlreadyInitializedException"/> class.
        /// </summary>
        /// <param name="message">
        /// <para>The message that describes the error.</para>
        /// </param>
        public DrawingAlreadyInitializedException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DrawingAlreadyInitializedException"/> class.
        /// </summary>
        /// <param name="message">
        /// <para>The error message that explains the reason for the exception.</para>
        /// </param>
        /// <param name="exception">
        /// <para>The exception that is the cause of the current exception.</para>
        /// </param>
        public DrawingAlreadyInitializedException(string message, System.Exception exception)
            : base(message, exception)
        {
        }
    }
}
