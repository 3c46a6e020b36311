/// <summary>
/// The exception that is thrown when a value is not of the expected type.
/// </summary>
internal sealed class TypeMismatchException : PelvoLix.Zaldezo.Exceptions.ZaldezoException
{
    /// <summary>
    /// Initializes a new instance of the <see cref="TypeMismatchException"/> class.
    /// </summary>
    internal TypeMismatchException()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="TypeMismatchException"/> class.
    /// </summary>
    /// <param name="message">
    /// <para>The message that describes the error.</para>
    /// </param>
    internal TypeMismatchException(string message)
        : base(message)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="TypeMismatchException"/> class.
    /// </summary>
    /// <param name="message">
    /// <para>The error message that explains the reason for the exception.</para>
    /// </param>
    /// <param name="exception">
    /// <para>The exception that is the cause of the current exception.
    /// If the <paramref name="exception"/> parameter is not <see langword="null"/>, the current exception
    /// is raised in a catch block that handles the inner exception.</para>
    /// </param>
    internal TypeMismatchException(string message, System.Exception exception)
        : base(message, exception)
    {
    }
}
