/*
 * Entry point: parses the arguments into GenerateSettings and runs GenerateCommand as the only
 * command.
 */
using Spectre.Console.Cli;

static class Program
{
    static int Main(string[] args)
    {
        var app = new CommandApp<ELTEFEN.SonarReport.GenerateCommand>();
        return app.Run(args);
    }
}
