using UglyToad.PdfPig;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ELTEFEN.Tests;

/// <summary>A fresh output folder for one test, and the text of the PDFs written there.</summary>
internal sealed class OutputFolder : IDisposable
{
    public string Path { get; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "eltefen-" + Guid.NewGuid().ToString("N"));

    /// <summary>The -o value that writes each PDF into this folder.</summary>
    public string Pattern => System.IO.Path.Combine(Path, "{0}.pdf");

    public string[] Files => Directory.Exists(Path) ? Directory.GetFiles(Path, "*.pdf").Order().ToArray() : [];

    public void Dispose()
    {
        if (Directory.Exists(Path))
            Directory.Delete(Path, true);
    }

    /// <summary>Runs a command from this folder, as a user runs it with `-o NAME.pdf` there.</summary>
    public async Task<int> RunHere(Func<Task<int>> command)
    {
        Directory.CreateDirectory(Path);
        var current = Directory.GetCurrentDirectory();
        Directory.SetCurrentDirectory(Path);
        try
        {
            return await command();
        }
        finally
        {
            Directory.SetCurrentDirectory(current);
        }
    }

    public static string Data(string name) => System.IO.Path.Combine(AppContext.BaseDirectory, "Data", name);

    /// <summary>Each page's words joined by single spaces.</summary>
    public static string[] Pages(string file)
    {
        using var document = PdfDocument.Open(file);
        return document.GetPages().Select(p => string.Join(' ', p.GetWords().Select(w => w.Text))).ToArray();
    }

    public static string Text(string file) => string.Join('\n', Pages(file));
}

/// <summary>The SonarQube stand-in of stubs/SonarServer, started on a free port of 127.0.0.1.</summary>
internal sealed class SonarStandIn : IAsyncDisposable
{
    private readonly Microsoft.AspNetCore.Builder.WebApplication _app;

    private SonarStandIn(Microsoft.AspNetCore.Builder.WebApplication app) => _app = app;

    public Uri Uri => new(_app.Urls.First());

    public static async Task<SonarStandIn> StartAsync(string dataFile, string? token = null)
    {
        string[] args = ["--data", dataFile, "--urls", "http://127.0.0.1:0", "--Logging:LogLevel:Default=Warning"];
        var app = SonarServer.SonarStub.Create(token is null ? args : [.. args, "--token", token]);
        await app.StartAsync();
        return new SonarStandIn(app);
    }

    public async ValueTask DisposeAsync() => await _app.DisposeAsync();
}

internal static class ConsoleOutput
{
    /// <summary>Runs a command and returns its exit code with what it wrote to the console.</summary>
    public static async Task<(int Code, string Text)> Of(Func<Task<int>> command)
    {
        var console = Console.Out;
        var written = new StringWriter();
        Console.SetOut(written);
        try
        {
            return (await command(), written.ToString().Trim());
        }
        finally
        {
            Console.SetOut(console);
        }
    }

    /// <summary>Runs the program that holds T through its Main, as a user starts it.</summary>
    public static Task<(int Code, string Text)> OfMain<T>(params string[] args)
        => Of(() => Task.FromResult((int)typeof(T).Assembly.EntryPoint!.Invoke(null, [args])!));
}
