/// <summary>
/// Pairs a registered app with its name, trimmed and upper-cased by the current culture, which
/// NameComparer3 sorts on. A null name throws.
/// </summary>
internal sealed class RegisteredAppEntry
{
    string name;
    PelvoLix.Zaldezo.RegisteredApp app;
    public  RegisteredAppEntry(string name, PelvoLix.Zaldezo.RegisteredApp record)
    {
        this.name = name.Trim().ToUpper();
        app = record;
    }

    public string GetNormalizedName()
    {
        return name;
    }

    public PelvoLix.Zaldezo.RegisteredApp GetApp()
    {
        return app;
    }
}
