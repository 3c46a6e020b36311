namespace PelvoLix.Zaldezo.Exceptions
{
    /// <summary>
    /// The exception that is thrown when a list holds no item for the key asked for.
    /// </summary>
    [System.Serializable]
    public sealed class KeyNotFoundException : ZaldezoException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="KeyNotFoundException"/> class.
        /// </summary>
        public KeyNotFoundException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="KeyNotFoundException"/> class.
        /// </summary>
        /// <param name="message">
        /// <para>The message that describes the error.</para>
        /// </param>
        public KeyNotFoundException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="KeyNotFoundException"/> class.
        /// </summary>
        /// <param name="message">
        /// <para>The error message that explains the reason for the exception.</para>
        /// </param>
        /// <param name="exception">
        /// <para>The exception that is the cause of the current exception.</para>
        /// </param>
        public KeyNotFoundException(string message, System.Exception exception)
            : base(message, exception)
        {
        }
    }
}
