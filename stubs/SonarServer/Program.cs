// Stand-in for a SonarQube server, for trying and testing the programs here, where no such server
// can be had. Not part of the product. Usage:
//   dotnet run --project stubs/SonarServer -- --data FILE [--token TOKEN] --urls http://127.0.0.1:9000
SonarServer.SonarStub.Create(args).Run();
