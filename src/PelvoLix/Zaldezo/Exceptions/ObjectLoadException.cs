namespace PelvoLix.Zaldezo.Exceptions
{
    /// <summary>
    /// The exception that is thrown when an object of the drawing cannot be loaded.
    /// </summary>
    [System.Serializable]
    public sealed class ObjectLoadException : ZaldezoException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ObjectLoadException"/> class.
        /// </summary>
        public ObjectLoadException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ObjectLoadException"/> class.
        /// </summary>
        /// <param name="message">
        /// <para>The message that describes the error.</para>
        /// </param>
        public ObjectLoadException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ObjectLoadException"/> class.
        /// </summary>
        /// <param name="message">
        /// <para>The error message that explains the reason for the exception.</para>
        /// </param>
        /// <param name="exception">
        /// <para>The exception that is the cause of the current exception.</para>
        /// </param>
        public ObjectLoadException(string message, System.Exception exception)
            : base(message, exception)
        {
        }
    }
}
