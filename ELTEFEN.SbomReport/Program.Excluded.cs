/*
 * Runs GenerateCommand as the app's default command and returns its exit code.
 */
using ELTEFEN.SbomReport;
using Spectre.Console.Cli;

internal class Program
{
    static int Main(string[] args)
    {
        CommandApp<GenerateCommand>? commands = new();
        return commands.Run(args);
    }
}
