namespace PelvoLix.Zaldezo.Exceptions
{
    /// <summary>
    /// The exception that is thrown when an entity cursor moves past the last entity.
    /// </summary>
    [System.Serializable]
    public sealed class EntityDatabaseEOF : ZaldezoException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EntityDatabaseEOF"/> class.
        /// </summary>
        public EntityDatabaseEOF()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EntityDatabaseEOF"/> class.
        /// </summary>
        /// <param name="message">
        /// <para>The message that describes the error.</para>
        /// </param>
        public EntityDatabaseEOF(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EntityDatabaseEOF"/> class.
        /// </summary>
        /// <param name="message">
        /// <para>The error message that explains the reason for the exception.</para>
        /// </param>
        /// <param name="exception">
        /// <para>The exception that is the cause of the current exception.</para>
        /// </param>
        public EntityDatabaseEOF(string message, System.Exception exception)
            : base(message, exception)
        {
        }
    }
}
