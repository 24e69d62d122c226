/*
 * Run the Allen-Bradley driver executable as its own process and drive it through FastRPC calls,
 * checking the replies and, in the -debug runs, what it prints. Most tests get a process from
 * Start and reach it through the DriverProcess's Client. DebugOutput starts mono itself with
 * -debug and adds no -iid argument, so the caller must pass one whose GUID matches the one it
 * connects with. Msg builds requests from key/value pairs and Call sends them with a 10-second
 * limit. ReadValid repeats reads whose values come from the driver's update loop until their
 * results hold.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using FastRPC;
using Xunit;

namespace Tests
{
    /// <summary>RGfioallenbradley: the real driver .exe under mono, called over FastRPC as the host does.</summary>
    public class AllenBradleyTests
    {
        /// <summary>
        /// Start passes this bare name, while DebugOutput resolves it against the test's base
        /// directory.
        /// </summary>
        const string Exe = "RGfioallenbradley.exe";

        static DriverProcess Start(params string[] args)
        {
            // Each call makes a new GUID, passed to DriverProcess and, in braces, as the first
            // -iid argument ahead of the caller's own.
            var id = Guid.NewGuid();
            return new DriverProcess(Exe, id, new[] { "-iid:{" + id + "}" }.Concat(args).ToArray());
        }

        /// <summary>A message from key/value pairs; a value's type picks the setter.</summary>
        static Message Msg(string name, params object[] kv)
        {
            var m = new Message(name);
            // Keys sit at even indexes with their values after them, so an odd count throws
            // IndexOutOfRangeException at the last key.
            for (int i = 0; i < kv.Length; i += 2)
            {
                var key = (string)kv[i];
                // Only these five value types are set. A null or any other type matches no case
                // and leaves the key out of the message, which the slc505 row of
                // ReadWrite_WritesThenReadsBack relies on to send no prefixes.
                switch (kv[i + 1])
                {
                    case string s: m.SetString(key, s); break;
                    case int n: m.SetInt(key, n); break;
                    case int[] a: m.SetIntArray(key, a); break;
                    case float[] a: m.SetFloatArray(key, a); break;
                    case bool[] a: m.SetBoolArray(key, a); break;
                }
            }
            return m;
        }

        static Message Call(Client c, Message request)
        {
            // Running the call on the thread pool lets a driver that never answers fail the test
            // after 10 seconds instead of blocking it. The task itself keeps running, and an
            // exception from c.Call surfaces from Wait as an AggregateException.
            var call = Task.Run(() => c.Call(request));
            Assert.True(call.Wait(10000), request.Name + " got no reply in time");
            return call.Result;
        }

        static Message Call(Client c, string method, params object[] kv) => Call(c, Msg(method, kv));

        /// <summary>The stand-in's Message has no getter for string arrays; the entries hold them.</summary>
        static string[] Infos(Message m, string prefix) => (string[])m.Entries.First(e => e.Key == prefix + "infos").Value;

        static void AssertFails(Message reply, string error)
        {
            Assert.False(reply.GetBool("ok"));
            // The error text must match exactly, so any change in the driver's wording fails these
            // tests.
            Assert.Equal(error, reply.GetString("error"));
        }

        /// <summary>Repeats a read until every block's results are true, which needs the update loop.</summary>
        static Message ReadValid(Client c, params object[] kv)
        {
            var deadline = DateTime.UtcNow.AddSeconds(10);
            while (true)
            {
                var reply = Call(c, "ReadWrite", kv);
                Assert.True(reply.GetBool("ok"), reply.GetString("error"));
                // A block absent from the reply gives a null array and is dropped, so only the
                // blocks the request named are waited on; a read of r/i/ alone waits just on
                // r/i/results.
                var results = new[] { "r/b/", "r/i/", "r/r/" }.Select(p => reply.GetBoolArray(p + "results")).Where(r => r != null);
                // With no block present, All over nothing is true and the first reply returns.
                // Past the deadline the last reply returns even with false results, leaving the
                // caller's asserts to show what is wrong.
                if (results.All(r => r.All(ok => ok)) || DateTime.UtcNow > deadline)
                    return reply;
                Thread.Sleep(100);
            }
        }

        static string DebugOutput(Guid id, params string[] args) => DebugOutput(id, c => { }, args);

        /// <summary>Runs the .exe with -debug, makes the given calls, then Shutdown on the given GUID and returns what it printed.</summary>
        static string DebugOutput(Guid id, Action<Client> calls, params string[] args)
        {
            // The path is quoted so a base directory with spaces still works. The arguments are
            // joined with single spaces, so none of them may contain a space itself.
            var info = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Exe) + "\" -debug " + string.Join(" ", args))
            { UseShellExecute = false, RedirectStandardOutput = true };
            using (var p = Process.Start(info))
            {
                // Reading stdout asynchronously from the start keeps the pipe drained, so the
                // child doesn't stall on a full buffer while the test waits for it to exit.
                var output = p.StandardOutput.ReadToEndAsync();
                try
                {
                    // This connects with the caller's GUID, which must be the one given in args as
                    // -iid.
                    using (var c = new Client(id, 20000))
                    {
                        calls(c);
                        // Shutdown is what makes the process end; WaitForExit then gives it 10
                        // seconds.
                        Assert.True(Call(c, "Shutdown").GetBool("ok"));
                    }
                    Assert.True(p.WaitForExit(10000));
                }
                finally
                {
                    // If an assertion threw before the child exited, it is killed here so it
                    // doesn't outlive the test.
                    if (!p.HasExited) p.Kill();
                }
                // Result is read only after the process has ended, so it holds everything the
                // process printed.
                return output.Result;
            }
        }

        [Fact]
        public void Options_BannerIidRateAndUnknownOption()
        {
            var id = Guid.NewGuid();
            var output = DebugOutput(id, "-iid:{" + id + "}", "-rate:250", "-bogus:1");
            Assert.Contains("External Driver: Allen-Bradley", output);
            Assert.Contains("IID: {" + id + "}", output);
            Assert.Contains("Update Rate: 250", output);
            // The unknown option is expected back with its name and value split around " : ".
            Assert.Contains("Unrecognized command line option: -bogus : 1", output);

            id = Guid.NewGuid();
            // A rate that isn't a number is expected to leave the update rate at 16.
            Assert.Contains("Update Rate: 16", DebugOutput(id, "-iid:{" + id + "}", "-rate:fast"));
        }

        [Fact]
        public void Connect_EachDriverType()
        {
            using (var d = Start())
            {
                // All five driver types connect and disconnect in turn on one process, so each
                // Disconnect must leave the driver ready for another Connect.
                foreach (var driver in new[] { "logix", "micro", "slc505", "mlc", "mlc1100" })
                {
                    Assert.True(Call(d.Client, "Connect", "driver", driver, "ip", "127.0.0.1").GetBool("ok"), driver);
                    Assert.True(Call(d.Client, "Disconnect").GetBool("ok"), driver);
                }
            }
        }

        [Fact]
        public void Connect_Errors()
        {
            using (var d = Start())
            {
                AssertFails(Call(d.Client, "Connect", "ip", "127.0.0.1"), "Missing driver type");
                AssertFails(Call(d.Client, "Connect", "driver", "logix"), "Missing IP address");
                AssertFails(Call(d.Client, "Connect", "driver", "plc5", "ip", "127.0.0.1"), "Invalid driver");
                // 256 is no valid last octet. Only the message prefix is fixed here; what follows
                // it isn't checked.
                var reply = Call(d.Client, "Connect", "driver", "slc505", "ip", "127.0.0.256");
                Assert.False(reply.GetBool("ok"));
                Assert.StartsWith("Connection failed:", reply.GetString("error"));

                Assert.True(Call(d.Client, "Connect", "driver", "logix", "ip", "127.0.0.1").GetBool("ok"));
                // Once connected, a second Connect is refused even with the same driver and
                // address.
                AssertFails(Call(d.Client, "Connect", "driver", "logix", "ip", "127.0.0.1"), "Already connected");
            }
        }

        [Theory]
        [InlineData("logix", "Int", "Real", "Bool")]
        [InlineData("slc505", null, null, null)]
        public void ReadWrite_WritesThenReadsBack(string driver, string ints, string reals, string bools)
        {
            using (var d = Start())
            {
                Assert.True(Call(d.Client, "Connect", "driver", driver, "ip", "127.0.0.1").GetBool("ok"));
                var request = Msg("ReadWrite",
                    "w/i/offset", 0, "w/i/count", 3, "w/i/values", new[] { 7, -8, 9 },
                    "w/r/offset", 2, "w/r/count", 2, "w/r/values", new[] { 1.5f, -2.25f },
                    "w/b/offset", 1, "w/b/count", 3, "w/b/values", new[] { true, false, true });
                // Only logix gets prefixes. For slc505 the null arguments leave every prefix key
                // out, both here and in the read below through Msg.
                if (driver == "logix")
                {
                    request.SetString("w/i/prefix", ints);
                    request.SetString("w/r/prefix", reals);
                    request.SetString("w/b/prefix", bools);
                }
                var written = Call(d.Client, request);
                Assert.True(written.GetBool("ok"), written.GetString("error"));
                // Each written block's results must already be true in the ReadWrite reply itself,
                // while the read below has to wait.
                Assert.All(new[] { "w/i/", "w/r/", "w/b/" }, p => Assert.All(written.GetBoolArray(p + "results"), Assert.True));

                // The read asks for the same ranges the writes used (ints 0..2, reals 2..3, bools
                // 1..3) and polls, because its values come from the update loop.
                var read = ReadValid(d.Client,
                    "r/i/offset", 0, "r/i/count", 3, "r/i/prefix", ints,
                    "r/r/offset", 2, "r/r/count", 2, "r/r/prefix", reals,
                    "r/b/offset", 1, "r/b/count", 3, "r/b/prefix", bools);
                Assert.Equal(new[] { 7, -8, 9 }, read.GetIntArray("r/i/values"));
                Assert.Equal(new[] { 1.5f, -2.25f }, read.GetFloatArray("r/r/values"));
                Assert.Equal(new[] { true, false, true }, read.GetBoolArray("r/b/values"));
                Assert.All(new[] { "r/i/", "r/r/", "r/b/" }, p => Assert.All(read.GetBoolArray(p + "results"), Assert.True));
            }
        }

        [Fact]
        public void ReadWrite_ParameterChangeRebuildsChunk()
        {
            using (var d = Start())
            {
                Assert.True(Call(d.Client, "Connect", "driver", "micro", "ip", "127.0.0.1").GetBool("ok"));
                // Through micro with prefix N this writes 10, 20, 30 and 40 at offsets 0..3. The
                // two reads then split that range at offset 2.
                Call(d.Client, "ReadWrite", "w/i/offset", 0, "w/i/count", 4, "w/i/prefix", "N", "w/i/values", new[] { 10, 20, 30, 40 });
                Assert.Equal(new[] { 10, 20 }, ReadValid(d.Client, "r/i/offset", 0, "r/i/count", 2, "r/i/prefix", "N").GetIntArray("r/i/values"));
                Assert.Equal(new[] { 30, 40 }, ReadValid(d.Client, "r/i/offset", 2, "r/i/count", 2, "r/i/prefix", "N").GetIntArray("r/i/values"));

                // A write with another offset and count builds its own chunk; so does a read with
                // another prefix, whose tags hold nothing yet.
                Call(d.Client, "ReadWrite", "w/i/offset", 1, "w/i/count", 1, "w/i/prefix", "N", "w/i/values", new[] { 99 });
                Assert.Equal(new[] { 0, 0 }, ReadValid(d.Client, "r/i/offset", 0, "r/i/count", 2, "r/i/prefix", "M").GetIntArray("r/i/values"));
                // Offset 1 now reads 99 while 0, 2 and 3 keep the first write, so the one-element
                // write changed only its own address.
                Assert.Equal(new[] { 10, 99, 30, 40 }, ReadValid(d.Client, "r/i/offset", 0, "r/i/count", 4, "r/i/prefix", "N").GetIntArray("r/i/values"));

                // A read block given up for another is not written back over a value just written.
                Call(d.Client, "ReadWrite", "w/i/offset", 0, "w/i/count", 1, "w/i/prefix", "N", "w/i/values", new[] { 5 });
                Assert.Equal(new[] { 5, 99 }, ReadValid(d.Client, "r/i/offset", 0, "r/i/count", 2, "r/i/prefix", "N").GetIntArray("r/i/values"));

                // A write at a read block's addresses gets tags of its own, named and written.
                var reply = Call(d.Client, "ReadWrite", "r/i/offset", 4, "r/i/count", 1, "r/i/prefix", "N", "w/i/offset", 4, "w/i/count", 1, "w/i/prefix", "N", "w/i/values", new[] { 6 });
                // A single request both reads and writes offset 4 under N, and the write's result
                // must be true.
                Assert.True(reply.GetBoolArray("w/i/results")[0]);
            }
        }

        [Fact]
        public void ReadWrite_BadTagsAreNamedInInfos()
        {
            using (var d = Start())
            {
                Assert.True(Call(d.Client, "Connect", "driver", "logix", "ip", "127.0.0.1").GetBool("ok"));
                // Logix uses the prefix as given, so prefix 9x at offset 0 names tag 9x0, and its
                // info line starts with that name and a colon.
                var reply = Call(d.Client, "ReadWrite", "w/i/offset", 0, "w/i/count", 1, "w/i/prefix", "9x", "w/i/values", new[] { 1 });
                Assert.False(reply.GetBoolArray("w/i/results")[0]);
                Assert.StartsWith("9x0: ", Infos(reply, "w/i/")[0]);
                Assert.True(Call(d.Client, "Disconnect").GetBool("ok"));

                // With mlc1100 the same prefix-plus-offset naming gives N0, which that driver
                // rejects as too short.
                Assert.True(Call(d.Client, "Connect", "driver", "mlc1100", "ip", "127.0.0.1").GetBool("ok"));
                reply = Call(d.Client, "ReadWrite", "w/i/offset", 0, "w/i/count", 1, "w/i/prefix", "N", "w/i/values", new[] { 1 });
                Assert.Equal("Tag name N0 is too short", Infos(reply, "w/i/")[0]);

                // An element past 255 is answered by the PLC once the update loop has added the tag.
                var deadline = DateTime.UtcNow.AddSeconds(10);
                do
                {
                    Thread.Sleep(100);
                    // No prefix is sent; the expected text shows that such a read addresses
                    // N7:256.
                    reply = Call(d.Client, "ReadWrite", "r/i/offset", 256, "r/i/count", 1);
                } while (Infos(reply, "r/i/")[0] == "" && DateTime.UtcNow < deadline);
                Assert.False(reply.GetBoolArray("r/i/results")[0]);
                Assert.Equal("Tag N7:256 does not exist", Infos(reply, "r/i/")[0]);
            }
        }

        [Fact]
        public void Update_ReportsAFailedWrite()
        {
            var id = Guid.NewGuid();
            var output = DebugOutput(id, c =>
            {
                Assert.True(Call(c, "Connect", "driver", "logix", "ip", "127.0.0.1").GetBool("ok"));
                Call(c, "ReadWrite", "w/i/offset", 0, "w/i/count", 1, "w/i/prefix", "9x", "w/i/values", new[] { 1 });
                // The pause gives the update loop time to try the bad write and print the failure
                // before Shutdown.
                Thread.Sleep(500);
            }, "-iid:{" + id + "}");
            // The expected line has nothing between its two spaces, so the failure is printed
            // without a tag name.
            Assert.Contains("Tag  does not exist", output);
        }

        [Fact]
        public void Disconnect_ThenReadWriteFails()
        {
            using (var d = Start())
            {
                Assert.True(Call(d.Client, "Connect", "driver", "slc505", "ip", "127.0.0.1").GetBool("ok"));
                Assert.True(Call(d.Client, "Disconnect").GetBool("ok"));
                // After Disconnect, ReadWrite and a second Disconnect each fail with a message of
                // their own.
                AssertFails(Call(d.Client, "ReadWrite", "r/i/offset", 0, "r/i/count", 1), "Driver is disconnected");
                AssertFails(Call(d.Client, "Disconnect"), "Not connected");
            }
        }

        [Fact]
        public void Shutdown_EndsTheProcess()
        {
            using (var d = Start())
            {
                Assert.True(Call(d.Client, "Connect", "driver", "logix", "ip", "127.0.0.1").GetBool("ok"));
                Assert.True(Call(d.Client, "Shutdown").GetBool("ok"));
                // The process must end by itself after Shutdown, with exit code 0.
                Assert.True(d.WaitForExit(10000));
                Assert.Equal(0, d.Process.ExitCode);
            }
        }
    }
}
