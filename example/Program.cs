using System;

/// <summary>
/// The start: loads scene 0 ("Game") or the one given, then reads one command a line until quit or
/// the end of input.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        Host.Boot(args.Length > 0 ? int.Parse(args[0]) : 0);
        string line;
        while (!Host.Quit && (line = Console.ReadLine()) != null)
        {
            try
            {
                Console.Write(Host.Execute(line));
            }
            catch (Exception e) when (e is ArgumentException || e is FormatException || e is IndexOutOfRangeException)
            {
                Console.WriteLine(e.Message);
            }
        }
    }
}
