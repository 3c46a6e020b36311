namespace PelvoLix.Zaldezo.Exceptions
{
    /// <summary>
    /// The exception that is thrown when a list holds more than one item for a key that must be unique.
    /// </summary>
    [System.Serializable]
    public sealed class DuplicateKeysFound : ZaldezoException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DuplicateKeysFound"/> class.
        /// </summary>
        public DuplicateKeysFound()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DuplicateKeysFound"/> class.
        /// </summary>
        /// <param name="message">
        /// <para>The message that describes the error.</para>
        /// </param>
        public DuplicateKeysFound(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DuplicateKeysFound"/> class.
        /// </summary>
        /// <param name="message">
        /// <para>The error message that explains the reason for the exception.</para>
        /// </param>
        /// <param name="exception">
        /// <para>The exception that is the cause of the current exception.</para>
        /// </param>
        public DuplicateKeysFound(string message, System.Exception exception)
            : base(message, exception)
        {
        }
    }
}
