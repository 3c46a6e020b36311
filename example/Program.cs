using System;
using PelvoLix.Zaldezo;

/// <summary>
/// Reads the DWG file named on the command line and prints what Drawing gives.
/// </summary>
internal static class Program
{
    private static int Main(string[] args)
    {
        if (args.Length != 1)
        {
            Console.Error.WriteLine("usage: Example <file.dwg>");
            return 2;
        }
        try
        {
            var drawing = new Drawing();
            drawing.Read(args[0]);
            Console.WriteLine("Version: " + drawing.FormatVersion + " (maintenance " + drawing.FormatMaintVersion + ")");
            Console.WriteLine("Code page: " + drawing.CodePage);
            Console.WriteLine("Layers: " + drawing.Layers.Count);
            foreach (Layer layer in drawing.Layers)
            {
                Console.WriteLine("  " + layer.Name);
            }
            Console.WriteLine("Linetypes: " + drawing.Linetypes.Count);
            Console.WriteLine("Text styles: " + drawing.TextStyles.Count);
            Console.WriteLine("Blocks: " + drawing.Blocks.Count);
            return 0;
        }
        catch (Exception exception)
        {
            Console.Error.WriteLine(exception.GetType().FullName + ": " + exception.Message);
            return 1;
        }
    }
}
