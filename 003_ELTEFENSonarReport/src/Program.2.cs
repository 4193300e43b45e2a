using Spectre.Console.Cli;

namespace ELTEFEN.SonarReport;

class Program
{
    static void Main(string[] args)
    {
        var app = new CommandApp<GenerateCommand>();
        app.Run(args);
    }
}
