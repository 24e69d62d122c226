/*
 * Drives the S7 driver through open, node listing, connect, two writes, a read back and close,
 * checking each step and printing the driver's error text at the first failure. The bytes go to
 * the start of the data block and the real directly after them, so a single read of n + 4 bytes
 * returns both. The "read" form instead tries a 4-byte read from offset 0 with no connection open,
 * with block 1 when none is given.
 */
using System;
using System.Globalization;
using System.Linq;
using RALSARO.ComDrvS7V6_Net;

namespace Examples
{
    /// <summary>
    /// A caller of the S7 driver: opens a TCP connection to the PLC at 127.0.0.1, connects, writes
    /// the bytes and then the real into the DB given, reads them back and prints them, converted.
    /// Input: DB number, real, bytes; or "read [DB]", which reads before any open.
    /// </summary>
    internal static class ComDrvExample
    {
        private const byte DB = 4; // operand code of a data block

        public static int Run(string[] args)
        {
            using (var drv = new ComDrvS7V6("", "", "", true, false))
            {
                ushort error;
                // This path returns 0 only if the driver reports that the read succeeded.
                if (args.FirstOrDefault() == "read")
                {
                    var nr = ushort.Parse(args.ElementAtOrDefault(1) ?? "1");
                    return Check(drv, $"read DB{nr} before open", drv.MPI6_ReadByte(DB, 0, out _, 4, nr, out error), error) ? 0 : 1;
                }
                if (args.Length < 3)
                {
                    Console.Error.WriteLine("usage: Examples.exe comdrv <db> <real> <byte>... | comdrv read [db]");
                    return 2;
                }
                var db = ushort.Parse(args[0]);
                var real = double.Parse(args[1], CultureInfo.InvariantCulture);
                var bytes = args.Skip(2).Select(byte.Parse).ToArray();
                var n = (ushort)bytes.Length;
                // Each || chain stops at the first failed step, so nodes[0] is used only after the
                // node list call has succeeded.
                if (!Check(drv, "open 127.0.0.1", drv.MPI6_OpenTcpIp("127.0.0.1", 0, out error), error)
                    || !Check(drv, "list nodes", drv.MPI6_GetAccessibleNodes(out var nodes, out var count, out error), error)
                    || !Check(drv, $"connect to node {nodes[0]}", drv.MPI6_ConnectToPLC((byte)nodes[0], out error), error))
                    return 1;
                // Example: the bytes 10 20 30 give n = 3. They fill DBB0..2, the real's four bytes
                // go to offset 3, and the read back covers 7 bytes, of which Skip(3) yields the
                // real.
                drv.MPI6_RealToByteBuffer(real, out var realBytes);
                if (!Check(drv, "write bytes", drv.MPI6_WriteByte(DB, 0, bytes, n, db, out error), error)
                    || !Check(drv, "write real", drv.MPI6_WriteByte(DB, n, realBytes, 4, db, out error), error)
                    || !Check(drv, "read back", drv.MPI6_ReadByte(DB, 0, out var back, (ushort)(n + 4), db, out error), error))
                    return 1;
                drv.MPI6_RealFrombByteBuffer(out var realBack, back.Skip(n).ToArray());
                Console.WriteLine($"DB{db}.DBB0..{n - 1}: {string.Join(" ", back.Take(n))} (hex {BitConverter.ToString(back, 0, n)})");
                Console.WriteLine($"DB{db}.DBD{n}: {realBack.ToString(CultureInfo.InvariantCulture)} (hex {BitConverter.ToString(back, n, 4)})");
                return Check(drv, "close", drv.MPI6_CloseCommunication(out error), error) ? 0 : 1;
            }
        }

        private static bool Check(ComDrvS7V6 drv, string what, bool ok, ushort error)
        {
            // On failure the driver is asked for the text that belongs to the error code, and that
            // text is printed with the step's name.
            if (ok) return true;
            drv.MPI6_GetDLLErrorEng(out var text, error);
            Console.WriteLine($"{what} failed: error {error}: {text}");
            return false;
        }
    }
}
