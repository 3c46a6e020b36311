/// <summary>
/// The exception that is thrown when some expected data is missing.
/// </summary>
internal sealed class MissingDataException : PelvoLix.Zaldezo.Exceptions.ZaldezoException
{
    /// <summary>
    /// Initializes a new instance of the <see cref="MissingDataException"/> class.
    /// </summary>
    internal MissingDataException()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="MissingDataException"/> class.
    /// </summary>
    /// <param name="message">
    /// <para>The message that describes the error.</para>
    /// </param>
    internal MissingDataException(string message)
        : base(message)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="MissingDataException"/> class.
    /// </summary>
    /// <param name="message">
    /// <para>The error message that explains the reason for the exception.</para>
    /// </param>
    /// <param name="exception">
    /// <para>The exception that is the cause of the current exception.
    /// If the <paramref name="exception"/> parameter is not <see langword="null"/>, the current exception
    /// is raised in a catch block that handles the inner exception.</para>
    /// </param>
    internal MissingDataException(string message, System.Exception exception)
        : base(message, exception)
    {
    }
}
