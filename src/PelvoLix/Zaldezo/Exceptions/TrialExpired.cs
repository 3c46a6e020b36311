namespace PelvoLix.Zaldezo.Exceptions
{
    /// <summary>
    /// The exception that is thrown when the trial period of the library has ended.
    /// </summary>
    [System.Serializable]
    public sealed class TrialExpired : ZaldezoException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TrialExpired"/> class.
        /// </summary>
        public TrialExpired()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TrialExpired"/> class.
        /// </summary>
        /// <param name="message">
        /// <para>The message that describes the error.</para>
        /// </param>
        public TrialExpired(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TrialExpired"/> class.
        /// </summary>
        /// <param name="message">
        /// <para>The error message that explains the reason for the exception.</para>
        /// </param>
        /// <param name="exception">
        /// <para>The exception that is the cause of the current exception.</para>
        /// </param>
        public TrialExpired(string message, System.Exception exception)
            : base(message, exception)
        {
        }
    }
}
