using ELTEFEN.SbomReport;
using Spectre.Console.Cli;

internal class Program
{
    static void Main(string[] args)
    {
        CommandApp<GenerateCommand>? commands = new();
        commands.Run(args);
    }
}
