internal static partial class StringLookup
{
    /// <summary>
    /// The kinds of caller that the type initializer of <see cref="StringLookup"/> tells apart;
    /// the flags it finds are combined into callerKind.
    /// </summary>
    [System.Flags]
    internal enum CallerKind
    {
        Reflection = 1,
        NoCaller = 2,
        ForeignAssembly = 4,
        OwnAssembly = 8,
    }
}
