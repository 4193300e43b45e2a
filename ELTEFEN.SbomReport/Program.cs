/*
 * Starts the CLI with GenerateCommand as its single default command.
 */
using Spectre.Console.Cli;
using ELTEFEN.SbomReport;

class Program
{
    static int Main(string[] args)
    {
        var app = new CommandApp<GenerateCommand>();
        return app.Run(args);
    }
}
