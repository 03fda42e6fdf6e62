// Stand-in for the game's REST server: `dotnet run --project stubs/Server [--urls http://127.0.0.1:PORT]` serves until Ctrl+C.
namespace StandIn.Server
{
    internal static class ServerMain
    {
        static void Main(string[] args)
        {
            using var server = StandInServer.Start(args);
            server.WaitForShutdown();
        }
    }
}
