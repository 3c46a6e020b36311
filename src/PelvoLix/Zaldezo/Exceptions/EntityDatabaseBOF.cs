namespace PelvoLix.Zaldezo.Exceptions
{
    /// <summary>
    /// The exception that is thrown when an entity cursor moves before the first entity.
    /// </summary>
    [System.Serializable]
    public sealed class EntityDatabaseBOF : ZaldezoException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EntityDatabaseBOF"/> class.
        /// </summary>
        public EntityDatabaseBOF()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EntityDatabaseBOF"/> class.
        /// </summary>
        /// <param name="message">
        /// <para>The message that describes the error.</para>
        /// </param>
        public EntityDatabaseBOF(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EntityDatabaseBOF"/> class.
        /// </summary>
        /// <param name="message">
        /// <para>The error message that explains the reason for the exception.</para>
        /// </param>
        /// <param name="exception">
        /// <para>The exception that is the cause of the current exception.</para>
        /// </param>
        public EntityDatabaseBOF(string message, System.Exception exception)
            : base(message, exception)
        {
        }
    }
}
