using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using quareTo.Launcher;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace quareTo.Tests
{
    /// <summary>
    /// The server replacement on one loopback port for the whole run (the app reads QUARETO_SERVER once),
    /// and devices started against it, one at a time.
    /// </summary>
    public static class TestPhone
    {
        public static readonly string Server;
        static WebApplication server;

        static TestPhone()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Server = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Environment.SetEnvironmentVariable("QUARETO_SERVER", Server);
        }

        /// <summary>(Re)starts the server with its data file, the named settings replaced.</summary>
        public static void StartServer(params (string Name, string Value)[] settings)
        {
            StopServer();
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")),
                null, new System.Text.Json.JsonDocumentOptions { CommentHandling = System.Text.Json.JsonCommentHandling.Skip });
            foreach (var (name, value) in settings)
            {
                data["ApplicationSettings"]["parameters"].AsArray()
                    .First(p => (string)p["parameter_name"] == name)["parameter_value"] = value;
            }
            var file = Path.Combine(Path.GetTempPath(), "quareTo-data-" + Guid.NewGuid().ToString("N") + ".json");
            File.WriteAllText(file, data.ToJsonString());
            server = global::Server.ServerHost.Start(Server, file);
        }

        public static void StopServer()
        {
            server?.StopAsync().Wait();
            server = null;
        }

        public static string NewDataFolder() => Path.Combine(Path.GetTempPath(), "quareTo-test-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Starts the app as a fresh process would: the app's per-session statics start over.
        /// </summary>
        public static Device Start(string dataFolder = null, DeviceSettings settings = null)
        {
            Authentication.SessionCache.PopupShown = false;
            Classes.Util.UpdateManager.CheckedForUpdate = false;
            return new Device(dataFolder ?? NewDataFolder(), settings);
        }
    }
}
