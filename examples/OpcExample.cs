/*
 * Each id=value argument becomes an entry of one UpdateIORequest, and the same ids become the
 * children of an "IO" node under the root of the host's item tree. The host is served in process
 * and called over a loopback channel. The URL that discovery returns feeds both Connect calls, and
 * each reply is printed as JSON.
 */
using System;
using System.Globalization;
using System.Linq;
using FactoryIO.RPC;
using Google.Protobuf;
using Grpc.Core;

namespace Examples
{
    /// <summary>
    /// Serves <see cref="OpcHost"/> on 127.0.0.1 and makes the five calls through the generated
    /// client, with the items and values given as id=value (true/false, an integer or a float).
    /// </summary>
    internal static class OpcExample
    {
        /// <summary>
        /// Formatting default values keeps fields such as ok=false in the printed JSON instead of
        /// leaving them out.
        /// </summary>
        private static readonly JsonFormatter Json = new JsonFormatter(new JsonFormatter.Settings(formatDefaultValues: true));

        public static int Run(string[] args)
        {
            var update = new UpdateIORequest();
            foreach (var arg in args)
            {
                // A limit of 2 leaves any later '=' in the value, so "a=b=c" gives the value
                // "b=c", which fails to parse; an argument with no '=' gives one part.
                var pair = arg.Split(new[] { '=' }, 2);
                if (pair.Length != 2 || !Parse(pair[1], out var value)) return Usage();
                // A repeated id keeps its last value.
                update.Values[pair[0]] = value;
            }
            if (update.Values.Count == 0) return Usage();
            // For the arguments a=true b=3 the tree maps "" to IO, and IO to a and b.
            var host = new OpcHost(
                new[]
                {
                    new ServerEntry { Name = "Line 1", Url = "opc.tcp://127.0.0.1:4840" },
                    new ServerEntry { Name = "Line 2", Url = "opc.tcp://plant-b:4840" },
                },
                new[] { ("", "IO", "IO") }.Concat(update.Values.Keys.Select(id => ("IO", id, id))));
            // Port 0 lets the system choose a free port, which is read back from BoundPort once
            // the server has started.
            var server = new Server { Services = { OpcClient.BindService(host) }, Ports = { new ServerPort("127.0.0.1", 0, ServerCredentials.Insecure) } };
            server.Start();
            var channel = new Channel("127.0.0.1", server.Ports.Single().BoundPort, ChannelCredentials.Insecure);
            try
            {
                var client = new OpcClient.OpcClientClient(channel);
                var found = client.DiscoverServers(new DiscoverServersRequest { Host = "127.0.0.1" });
                Console.WriteLine($"DiscoverServers: {Json.Format(found)}");
                var url = found.Servers.First().Url;
                Console.WriteLine($"Connect: {Json.Format(client.Connect(new ConnectRequest { ServerUrl = url, Logging = true }))}");
                // The session from the first Connect still exists, so this reply has ok false and
                // an error naming that URL.
                Console.WriteLine($"Connect again: {Json.Format(client.Connect(new ConnectRequest { ServerUrl = url }))}");
                // An empty filter's NodeId is "", the root, whose one child IO comes back with
                // HasChildren true.
                Console.WriteLine($"Browse root: {Json.Format(client.Browse(new ItemFilter()))}");
                Console.WriteLine($"Browse IO: {Json.Format(client.Browse(new ItemFilter { NodeId = "IO" }))}");
                Console.WriteLine($"UpdateIO: {Json.Format(client.UpdateIO(update))}");
                Console.WriteLine($"Disconnect: {Json.Format(client.Disconnect(new Empty()))}");
                return 0;
            }
            finally
            {
                channel.ShutdownAsync().Wait();
                server.ShutdownAsync().Wait();
            }
        }

        private static int Usage()
        {
            Console.Error.WriteLine("usage: Examples.exe opc id=value [id=value...]   (value: true, false, an integer or a float)");
            return 2;
        }

        private static bool Parse(string text, out ItemValue value)
        {
            value = new ItemValue();
            // Bool is tried before int, and int before float, so "1" becomes Int, "1.5" becomes
            // Float, and "1,5" fails because the Float style allows no thousands separator.
            if (bool.TryParse(text, out var b)) value.Bool = b;
            else if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var i)) value.Int = i;
            else if (float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var f)) value.Float = f;
            return value.ValueCase != ItemValue.ValueOneofCase.None;
        }
    }
}
