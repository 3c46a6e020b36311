/// <summary>
/// The exception that is thrown when an object of an unknown type is encountered.
/// </summary>
internal sealed class UnknownObjectTypeException : PelvoLix.Zaldezo.Exceptions.ZaldezoException
{
    /// <summary>
    /// The value associated with the unknown object type.
    /// </summary>
    private ulong value;

    /// <summary>
    /// Initializes a new instance of the <see cref="UnknownObjectTypeException"/> class.
    /// </summary>
    internal UnknownObjectTypeException()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="UnknownObjectTypeException"/> class.
    /// </summary>
    /// <param name="message">
    /// <para>The message that describes the error.</para>
    /// </param>
    internal UnknownObjectTypeException(string message)
        : base(message)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="UnknownObjectTypeException"/> class.
    /// </summary>
    /// <param name="message">
    /// <para>The error message that explains the reason for the exception.</para>
    /// </param>
    /// <param name="exception">
    /// <para>The exception that is the cause of the current exception.
    /// If the <paramref name="exception"/> parameter is not <see langword="null"/>, the current exception
    /// is raised in a catch block that handles the inner exception.</para>
    /// </param>
    internal UnknownObjectTypeException(string message, System.Exception exception)
        : base(message, exception)
    {
    }

    /// <summary>
    /// Returns the value associated with the unknown object type.
    /// </summary>
    /// <returns><para>The value associated with the unknown object type.</para></returns>
    public ulong GetValue()
    {
        // No constructor assigns this field, so it stays 0 until SetValue is called, and a caller
        // cannot tell an unset value from a real 0.
        return value;
    }

    /// <summary>
    /// Sets the value associated with the unknown object type.
    /// </summary>
    /// <param name="value">
    /// <para>The value associated with the unknown object type.</para>
    /// </param>
    public void SetValue(ulong value)
    {
        // Any ulong is accepted and a later call replaces the earlier one. The value is kept apart
        // from the message, which no constructor builds from it, so a handler must read it through
        // GetValue.
        this.value = value;
    }
}
