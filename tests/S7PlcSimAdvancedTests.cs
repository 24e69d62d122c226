/*
 * Starts the s7plcsim_advanced.exe driver as a child process for each test and sends it request
 * messages through its client, checking the replies field by field. Each reply carries "ok" and,
 * on failure, "error". A Connect naming the instance must come before any ReadWrite works, and
 * Disconnect ends the process. The using blocks dispose the DriverProcess at the end of each test.
 */
using System;
using System.Threading.Tasks;
using FastRPC;
using Xunit;

namespace Tests
{
    /// <summary>s7plcsim_advanced: the real s7plcsim_advanced.exe under mono, called as the host calls it.</summary>
    public class S7PlcSimAdvancedTests
    {
        private static readonly Guid Id = new Guid("{B802542A-DC4C-4B24-A413-C3F1A18D7821}");

        /// <summary>
        /// Each test gets its own process, so no driver state passes between tests.
        /// </summary>
        private static DriverProcess Start() => new DriverProcess("s7plcsim_advanced.exe", Id);

        private static Message Call(DriverProcess driver, string method, Action<Message> fill = null)
        {
            var request = new Message(method);
            fill?.Invoke(request);
            // The blocking call runs on a task, so a driver that never replies fails the test
            // after 10 s instead of hanging the run.
            var call = Task.Run(() => driver.Client.Call(request));
            Assert.True(call.Wait(10000), method + " got no reply within 10 s");
            return call.Result;
        }

        /// <summary>
        /// PLC_1 is the instance name the driver attaches to; without an id, Connect fails.
        /// </summary>
        private static Message Connect(DriverProcess driver) => Call(driver, "Connect", m => m.SetString("id", "PLC_1"));

        [Fact]
        public void ConnectAttachesToTheNamedInstance_AndFailsWithoutAName()
        {
            using (var driver = Start())
            {
                var missing = Call(driver, "Connect");
                Assert.False(missing.GetBool("ok"));
                // The missing id is reported as an empty name.
                Assert.Equal("No simulation instance is named ''.", missing.GetString("error"));

                var named = Connect(driver);
                Assert.True(named.GetBool("ok"));
                Assert.False(named.Contains("error"));
            }
        }

        [Fact]
        public void ReadWriteReadsBackBitsAndValuesInBothSizesMostSignificantByteFirst()
        {
            using (var driver = Start())
            {
                Assert.True(Connect(driver).GetBool("ok"));
                // 16-bit: writes bits 4.0..4.2 and two Int16 at byte 10; the outputs still hold
                // the state from before this call.
                var first = Call(driver, "ReadWrite", m =>
                {
                    // With dtw set, the values in w are 16-bit; the second call, without it, moves
                    // 32-bit values. boc and woc give the counts.
                    m.SetBool("dtw", true);
                    m.SetInt("bio", 4); m.SetInt("boo", 4); m.SetInt("boc", 3);
                    m.SetBoolArray("b", new[] { true, false, true });
                    m.SetInt("wio", 10); m.SetInt("woo", 10); m.SetInt("woc", 2);
                    m.SetIntArray("w", new[] { -2, 300 });
                });
                Assert.True(first.GetBool("ok"));
                // The outputs read back as false and zero, since nothing was written before this
                // call.
                Assert.Equal(new[] { false, false, false }, first.GetBoolArray("b"));
                Assert.Equal(new[] { 0, 0 }, first.GetIntArray("w"));

                // 32-bit: the two Int16 come back as one Int32 (FF FE 01 2C), and an Int32 is
                // written at byte 100.
                var second = Call(driver, "ReadWrite", m =>
                {
                    // Only output bits and one value are read, and one value is written at byte
                    // 100.
                    m.SetInt("boo", 4); m.SetInt("boc", 3);
                    m.SetInt("woo", 10); m.SetInt("woc", 1);
                    m.SetInt("wio", 100); m.SetIntArray("w", new[] { -7000000 });
                });
                Assert.True(second.GetBool("ok"));
                Assert.Equal(new[] { true, false, true }, second.GetBoolArray("b"));
                // In big-endian Int16, -2 is FF FE and 300 is 01 2C, so the four bytes read as one
                // Int32 give 0xFFFE012C.
                Assert.Equal(new[] { unchecked((int)0xFFFE012C) }, second.GetIntArray("w"));

                var third = Call(driver, "ReadWrite", m => { m.SetInt("woo", 100); m.SetInt("woc", 1); });
                Assert.True(third.GetBool("ok"));
                // The value written at byte 100 by the previous call reads back here.
                Assert.Equal(new[] { -7000000 }, third.GetIntArray("w"));
            }
        }

        [Fact]
        public void DisconnectRepliesOkAndEndsTheProcess()
        {
            using (var driver = Start())
            {
                Assert.True(Connect(driver).GetBool("ok"));
                Assert.True(Call(driver, "Disconnect").GetBool("ok"));
                // After replying, the process exits on its own with exit code 0.
                Assert.True(driver.WaitForExit(), "the driver is still running after Disconnect");
                Assert.Equal(0, driver.Process.ExitCode);
            }
        }

        [Fact]
        public void ReadWriteFailsBeforeConnect()
        {
            using (var driver = Start())
            {
                var reply = Call(driver, "ReadWrite", m => { m.SetInt("woc", 1); });
                Assert.False(reply.GetBool("ok"));
                Assert.Equal("Unable to reference S7-PLCSIM Advanced.", reply.GetString("error"));
                // No values are returned when the call fails.
                Assert.False(reply.Contains("w"));
            }
        }

        [Fact]
        public void ReadWritePastTheImageFails_ForOutputBitsOutputValuesAndInputValues()
        {
            using (var driver = Start())
            {
                Assert.True(Connect(driver).GetBool("ok"));
                // Each case reaches beyond byte 1023: nine bits from byte 1023 spill into byte
                // 1024, a 32-bit value at 1022 needs bytes up to 1025, and a 16-bit value at 1024
                // starts past the end.
                var cases = new Action<Message>[]
                {
                    m => { m.SetInt("boo", 1023); m.SetInt("boc", 9); },
                    m => { m.SetInt("woo", 1022); m.SetInt("woc", 1); },
                    m => { m.SetBool("dtw", true); m.SetInt("wio", 1024); m.SetIntArray("w", new[] { 1 }); },
                };
                foreach (var fill in cases)
                {
                    var reply = Call(driver, "ReadWrite", fill);
                    Assert.False(reply.GetBool("ok"));
                    Assert.Contains("past the 1024-byte", reply.GetString("error"));
                }
                // The driver keeps serving after the failures.
                Assert.True(Call(driver, "ReadWrite").GetBool("ok"));
            }
        }
    }
}
