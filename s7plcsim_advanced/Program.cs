/*
 * Exposes an S7-PLCSIM Advanced instance over a FastRPC server so a client can attach to it,
 * exchange I/O data and then detach. Main registers three handlers and keeps the process alive.
 * Connect fills the static instance and I/O area fields that ReadWrite needs, and Disconnect
 * clears them and stops the server, so ReadWrite works only between a successful Connect and a
 * Disconnect. Each handler answers with a message of its own name carrying an "ok" flag and, on
 * failure, an "error" text.
 */
using System;
using System.Threading;
using System.Runtime.InteropServices;
using FastRPC;

using Siemens.Simatic.Simulation.Runtime;

namespace s7plcsim_advanced
{
    class Program
    {
        private static Server _server;
        /// <summary>
        /// Shared by all handlers; null until Connect succeeds and set back to null by Disconnect.
        /// </summary>
        private static IInstance _instance;
        private static IIOArea _inputs;
        private static IIOArea _outputs;

        static void Main(string[] args)
        {
            _server = new Server(new Guid("{B802542A-DC4C-4B24-A413-C3F1A18D7821}"));
            _server.RegisterMethod("Connect", Connect);
            _server.RegisterMethod("Disconnect", Disconnect);
            _server.RegisterMethod("ReadWrite", ReadWrite);
            // Main keeps polling Running every 6 ms and returns only once it is false.
            _server.Start();
            while (_server.Running) Thread.Sleep(6);
        }

        private static Message Connect(Server sender, Message message)
        {
            Message response = new Message("Connect");
            bool ok = false;
            string instance = message.GetString("id");
            try
            {
                // The id string selects which instance to attach to; the tag list is refreshed
                // before the I/O areas are cached.
                _instance = SimulationRuntimeManager.CreateInterface(instance);
                _instance.UpdateTagList();
                _inputs = _instance.InputArea;
                _outputs = _instance.OutputArea;
                ok = true;
            }
            catch (SimulationInitializationException err) when (err.RuntimeErrorCode == ERuntimeErrorCode.RuntimeNotAvailable)
            {
                // A missing runtime gets a fixed explanatory text, while any other failure passes
                // on the exception's message.
                response.SetString("error", "It seems that S7-PLCSIM Advanced is not installed (RuntimeNotAvailable).");
            }
            catch (Exception err)
            {
                response.SetString("error", err.Message);
            }
            response.SetBool("ok", ok);
            return response;
        }

        private static Message Disconnect(Server sender, Message message)
        {
            Message response = new Message("Disconnect");
            bool ok = false;
            try
            {
                _instance = null;
                _inputs = null;
                _outputs = null;
                // The references are cleared before the server stops, so no later ReadWrite call
                // can use the old instance.
                _server.Stop();
                ok = true;
            }
            catch (Exception err)
            {
                response.SetString("error", err.Message);
            }
            response.SetBool("ok", ok);
            return response;
        }

        private static Message ReadWrite(Server sender, Message message)
        {
            Message response = new Message("ReadWrite");
            bool ok = false;
            // Without a prior Connect there are no I/O areas, so the call fails at once.
            if (_instance == null)
            {
                response.SetBool("ok", false);
                response.SetString("error", "Unable to reference S7-PLCSIM Advanced.");
                return response;
            }
            try
            {
                bool int16 = message.GetBool("dtw");
                // When true the flag selects the 2-byte (Int16) size; otherwise each value takes 4
                // bytes (Int32). Reads and writes both use this same size.
                uint size = (uint)(int16 ? 2 : 4);
                // The three "bo" values give the input start byte, the output start byte and a bit
                // count; the "w" values do the same for words, with the count in values rather
                // than bytes.
                uint boi = (uint)message.GetInt("bio");
                uint boo = (uint)message.GetInt("boo");
                int boc = message.GetInt("boc");
                uint woi = (uint)message.GetInt("wio");
                uint woo = (uint)message.GetInt("woo");
                uint woc = (uint)message.GetInt("woc");

                bool[] b = message.GetBoolArray("b");
                int[] w = message.GetIntArray("w");

                // Outputs are read before inputs are written, so the returned values come from
                // before this call's writes. Bit i lies in byte boo + i / 8 at bit i % 8; with boo
                // = 4, bit 10 is byte 5, bit 2. A negative count throws and is reported as an
                // error.
                bool[] ob = new bool[boc];
                for (uint boIdx = 0; boIdx < ob.Length; boIdx++)
                {
                    uint byteIndex = boIdx / 8;
                    byte bitIndex = (byte)(boIdx % 8);
                    ob[boIdx] = _outputs.ReadBit(byteIndex + boo, bitIndex);
                }
                response.SetBoolArray("b", ob);

                int[] ow = new int[woc];
                for (uint wIdx = 0; wIdx < ow.Length; wIdx++)
                {
                    // Word i starts at byte woo + i * size; with size 2 and woo = 10, words 0 to 2
                    // read bytes 10, 12 and 14. The bytes are treated as big-endian, so they are
                    // reversed on little-endian hosts before conversion.
                    var bArr = _outputs.ReadBytes(woo + wIdx * size, size);
                    if (BitConverter.IsLittleEndian)
                    {
                        Array.Reverse(bArr);
                    }
                    ow[wIdx] = int16 ? BitConverter.ToInt16(bArr, 0) : BitConverter.ToInt32(bArr, 0);
                }
                response.SetIntArray("w", ow);

                // A null array skips writing; bits use the same byte and bit mapping as the output
                // reads, offset by boi.
                if (b != null)
                {
                    for (uint boIdx = 0; boIdx < b.Length; boIdx++)
                    {
                        uint byteIndex = boIdx / 8;
                        byte bitIndex = (byte)(boIdx % 8);
                        _inputs.WriteBit(byteIndex + boi, bitIndex, b[boIdx]);
                    }
                }

                if (w != null)
                {
                    for (uint wIdx = 0; wIdx < w.Length; wIdx++)
                    {
                        // In 2-byte mode the value is cast to Int16, which keeps only its low 16
                        // bits, so 70000 is written as 4464.
                        byte[] bArr = int16 ? BitConverter.GetBytes((Int16)w[wIdx]) : BitConverter.GetBytes(w[wIdx]);
                        if (BitConverter.IsLittleEndian)
                        {
                            Array.Reverse(bArr);
                        }
                        _inputs.WriteBytes(woi + wIdx * size, bArr);
                    }
                }
                ok = true;
            }
            catch (Exception err)
            {
                // Output arrays already placed in the response stay there, but ok is reported as
                // false.
                response.SetString("error", err.Message);
            }
            response.SetBool("ok", ok);
            return response;
        }
    }
}
