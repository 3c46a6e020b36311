namespace PelvoLix.Zaldezo.Exceptions
{
    /// <summary>
    /// The exception that is thrown when a drawing file's data fails a check or cannot be parsed.
    /// </summary>
    [System.Serializable]
    public sealed class FileCorruptException : ZaldezoException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FileCorruptException"/> class.
        /// </summary>
        public FileCorruptException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FileCorruptException"/> class.
        /// </summary>
        /// <param name="message">
        /// <para>The message that describes the error.</para>
        /// </param>
        public FileCorruptException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FileCorruptException"/> class.
        /// </summary>
        /// <param name="message">
        /// <para>The error message that explains the reason for the exception.</para>
        /// </param>
        /// <param name="exception">
        /// <para>The exception that is the cause of the current exception.</para>
        /// </param>
        public FileCorruptException(string message, System.Exception exception)
            : base(message, exception)
        {
        }
    }
}
