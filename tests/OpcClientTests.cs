/*
 * Runs the generated OpcClient service over a real gRPC channel on the loopback interface, once
 * backed by the OpcHost example and once by a service that overrides nothing. It also checks the
 * ItemValue message's one-of behaviour without any server. Serve owns the server and channel for
 * one test and shuts both down whatever the calls do.
 */
using System;
using System.Linq;
using Examples;
using FactoryIO.RPC;
using Google.Protobuf;
using Grpc.Core;
using Xunit;

namespace Tests
{
    public class OpcClientTests
    {
        private sealed class NothingImplemented : OpcClient.OpcClientBase { }

        private static void Serve(OpcClient.OpcClientBase impl, Action<OpcClient.OpcClientClient> calls)
        {
            // Port 0 lets the OS pick a free port, and the bound one is read back below, so tests
            // can run side by side.
            var server = new Server { Services = { OpcClient.BindService(impl) }, Ports = { new ServerPort("127.0.0.1", 0, ServerCredentials.Insecure) } };
            server.Start();
            var channel = new Channel("127.0.0.1", server.Ports.Single().BoundPort, ChannelCredentials.Insecure);
            try { calls(new OpcClient.OpcClientClient(channel)); }
            finally { channel.ShutdownAsync().Wait(); server.ShutdownAsync().Wait(); }
        }

        [Fact]
        public void FiveCallsReachTheHost()
        {
            // In each triple the parent id comes first ("" for the root), then the item's id,
            // giving IO at the root with Motor and Speed under it.
            var host = new OpcHost(
                new[] { new ServerEntry { Name = "A", Url = "opc.tcp://127.0.0.1:4840" }, new ServerEntry { Name = "B", Url = "opc.tcp://plant-b:4840" } },
                new[] { ("", "IO", "IO"), ("IO", "Motor", "Motor"), ("IO", "Speed", "Speed") });
            Serve(host, client =>
            {
                // Only B's URL has the host plant-b.
                var found = client.DiscoverServers(new DiscoverServersRequest { Host = "plant-b" });
                Assert.Equal("B", found.Servers.Single().Name);

                var connect = new ConnectRequest { ServerUrl = found.Servers[0].Url, Logging = true };
                Assert.True(client.Connect(connect).Ok);
                // A second Connect while connected is refused with an error; after Disconnect the
                // same request succeeds again.
                var again = client.Connect(connect);
                Assert.False(again.Ok);
                Assert.NotEmpty(again.Error);

                Assert.True(client.Browse(new ItemFilter()).Items.Single().HasChildren);
                Assert.Equal(new[] { "Motor", "Speed" }, client.Browse(new ItemFilter { NodeId = "IO" }).Items.Select(i => i.Id));

                var update = new UpdateIORequest { Values = { ["Motor"] = new ItemValue { Bool = false }, ["Speed"] = new ItemValue { Float = 1.5f } } };
                // UpdateIO answers with the same values it was sent.
                Assert.Equal(update.Values, client.UpdateIO(update).Values);

                Assert.True(client.Disconnect(new Empty()).Ok);
                Assert.True(client.Connect(connect).Ok);
            });
        }

        [Fact]
        public void MethodLeftToTheBaseClassIsUnimplemented()
        {
            // Browse is not overridden, so the base class answers with Unimplemented.
            Serve(new NothingImplemented(), client =>
                Assert.Equal(StatusCode.Unimplemented, Assert.Throws<RpcException>(() => client.Browse(new ItemFilter())).StatusCode));
        }

        [Fact]
        public void ItemValueHoldsOneCaseAndRoundTrips()
        {
            foreach (var value in new[] { new ItemValue { Bool = false }, new ItemValue { Int = -3 }, new ItemValue { Float = 2.5f } })
                Assert.Equal(value, ItemValue.Parser.ParseFrom(value.ToByteArray()));
            // Setting Bool to false still selects the Bool case, so the message differs from an
            // empty one.
            Assert.NotEqual(new ItemValue(), new ItemValue { Bool = false });

            var replaced = new ItemValue { Int = 7 };
            // Setting another case clears the previous one: Int reads 0 once Float is set.
            replaced.Float = 0.5f;
            Assert.Equal(ItemValue.ValueOneofCase.Float, replaced.ValueCase);
            Assert.Equal(0, replaced.Int);
        }
    }
}
