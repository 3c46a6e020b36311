/// <summary>
/// Class without members or state, holding only a constructor.
/// </summary>
internal sealed class EmptyHelper
{

public EmptyHelper()
{
}

} // end of class
