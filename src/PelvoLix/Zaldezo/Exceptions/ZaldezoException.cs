namespace PelvoLix.Zaldezo.Exceptions
{
    /// <summary>
    /// The base of the exceptions that the library throws.
    /// </summary>
    [System.Serializable]
    public class ZaldezoException : System.Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ZaldezoException"/> class.
        /// </summary>
        public ZaldezoException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ZaldezoException"/> class.
        /// </summary>
        /// <param name="message">
        /// <para>The message that describes the error.</para>
        /// </param>
        public ZaldezoException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ZaldezoException"/> class.
        /// </summary>
        /// <param name="message">
        /// <para>The error message that explains the reason for the exception.</para>
        /// </param>
        /// <param name="exception">
        /// <para>The exception that is the cause of the current exception.</para>
        /// </param>
        public ZaldezoException(string message, System.Exception exception)
            : base(message, exception)
        {
        }
    }
}
