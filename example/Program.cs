using System;

/// <summary>
/// Starts the game, then reads one line at a time: `Method [number]` clicks that method of the
/// live component that has it, `type TEXT` fills the code field. Ends with the input or when the
/// game quits. The optional argument is the data server's base URL.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        var session = Session.Start(args.Length > 0 ? args[0] : null);
        Console.Write(session.Report);
        string line;
        while (!session.Quit && (line = Console.ReadLine()) != null)
        {
            if (Console.IsInputRedirected)
            {
                Console.WriteLine("> " + line);
            }
            Console.Write(session.Run(line));
        }
    }
}
