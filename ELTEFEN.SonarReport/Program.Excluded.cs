/*
 * Runs GenerateCommand as the app's single command and returns its exit code.
 */
using Spectre.Console.Cli;

namespace ELTEFEN.SonarReport;

class Program
{
    static int Main(string[] args)
    {
        var app = new CommandApp<GenerateCommand>();
        return app.Run(args);
    }
}
