using System;

namespace GameHost
{
    /// <summary>
    /// The start: boots the game and reads the player's commands from standard input, one a line.
    /// </summary>
    static class Program
    {
        static int Main()
        {
            var session = Session.Start();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Trim() == "quit") break;
                try
                {
                    var output = session.Run(line);
                    if (output.Length > 0) Console.WriteLine(output.TrimEnd('\n'));
                }
                catch (Exception exception)
                {
                    Console.WriteLine("error: " + exception.Message);
                }
            }
            return 0;
        }
    }
}
