using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using RALSARO.ComDrvS7V6_Net;
using Xunit;

namespace Tests
{
    /// <summary>
    /// RALSARO.ComDrvS7V6Net through ComDrvS7V6 as a caller uses it, over the stand-in driver's in-memory PLC
    /// at 127.0.0.1. The PLC is one for all handles, so each test keeps to its own DBs and areas.
    /// </summary>
    public class ComDrvS7V6Tests
    {
        private const string Ip = "127.0.0.1";
        /// <summary>
        /// Area codes passed as the first argument of the data calls, plus the block type that the
        /// block and file calls take for DBs.
        /// </summary>
        private const byte E = 1, A = 2, M = 3, DB = 4, DbBlock = 0x02;

        private static ComDrvS7V6 Open(bool english = true, bool exceptions = false)
        {
            // Empty strings for the three leading arguments skip activation, so construction
            // succeeds. english picks the language of error texts, and exceptions makes failures
            // throw ComDrvS7Exception instead of returning false.
            var drv = new ComDrvS7V6("", "", "", english, exceptions);
            Assert.True(drv.MPI6_OpenTcpIp(Ip, 0, out _));
            return drv;
        }

        /// <summary>
        /// A GUID file name in the temp folder keeps each test's .wld files apart.
        /// </summary>
        private static string TempFile() => Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".wld");

        [Fact]
        public void Activation_IsRefused_AndSkippedForEmptyValues()
        {
            using (var drv = new ComDrvS7V6("", "", "", true, true))
            {
                // In exception mode every refused activation throws, both for name, city and key
                // and for a serial alone.
                Assert.Throws<ComDrvS7Exception>(() => drv.MPI6_Activate("Customer", "City", "KEY-1"));
                Assert.Throws<ComDrvS7Exception>(() => drv.MPI6_ActivateSerialOnly("SERIAL-1"));
            }
            using (var drv = new ComDrvS7V6("", true, false))
            {
                // The two-argument form with an empty serial also skips activation; without
                // exception mode the same refusals come back as false.
                Assert.False(drv.MPI6_Activate("Customer", "City", "KEY-1"));
                Assert.False(drv.MPI6_ActivateSerialOnly("SERIAL-1"));
            }
            // Non-empty values make the constructor activate itself, so the refusal throws during
            // construction.
            Assert.Throws<ComDrvS7Exception>(() => new ComDrvS7V6("Customer", "City", "KEY-1", true, true));
            Assert.Throws<ComDrvS7Exception>(() => new ComDrvS7V6("SERIAL-1", true, true));
        }

        [Fact]
        public void EachOpenFamily_OpensOnce_AndCloses()
        {
            // The sixteen open calls, one per connection kind, are each used in turn on one
            // instance.
            var opens = new Func<ComDrvS7V6, bool>[]
            {
                d => d.MPI6_OpenRS232(1, 19200, 0, 31, out _, out _),
                d => d.MPI6_OpenNetLink(Ip, 0, 31, out _),
                d => d.MPI6_Open_NetLinkPro_TCP_AutoBaud(Ip, 0, 31, out _),
                d => d.MPI6_Open_NetLinkPro_TCP_SelectBaud(Ip, 0, 31, true, ComDrvS7V6Wrapper.VorgabeBaudrate.MPIA_BAUD_12000, out _),
                d => d.MPI6_OpenTcpIp(Ip, 0, out _),
                d => d.MPI6_OpenTcpIp_S71200(Ip, out _),
                d => d.MPI6_OpenTcpIp_S71200Ext(Ip, "0", out _),
                d => d.MPI6_OpenTcpIp_S71500(Ip, out _),
                d => d.MPI6_OpenTcpIp_S71500Ext(Ip, "0", out _),
                d => d.MPI6_OpenTcpIp_S71500Ext_2(Ip, 102, "0", out _),
                d => d.MPI6_Open_SimaticNet(out _),
                d => d.MPI6_OpenTcpIpExt(Ip, 0, 0, out _),
                d => d.MPI6_OpenTcpIpExt_2(Ip, 2, 0, 102, out _),
                d => d.MPI6_OpenTcpIpExt_3(Ip, 2, 0, 102, "0", out _),
                d => d.MPI6_OpenTcpIp_Logo(Ip, out _),
                d => d.MPI6_OpenTcpIp_LogoExt(Ip, "0", out _),
            };
            using (var drv = new ComDrvS7V6("", "", "", true, false))
            {
                ushort error;
                // Before any open, data calls fail with code 733.
                Assert.False(drv.MPI6_ReadByte(M, 0, out _, 1, 0, out error));
                Assert.Equal(733, error);
                foreach (var open in opens)
                {
                    Assert.True(open(drv));
                    Assert.True(drv.MPI6_ReadByte(M, 0, out _, 1, 0, out _));
                    // While a connection is open, a second open is refused with 734, after each of
                    // the sixteen opens alike.
                    Assert.False(drv.MPI6_OpenTcpIp(Ip, 0, out error));
                    Assert.Equal(734, error);
                    Assert.True(drv.MPI6_CloseCommunication(out error));
                    // Closing brings back 733, so the next open in the loop starts from the closed
                    // state.
                    Assert.False(drv.MPI6_ReadByte(M, 0, out _, 1, 0, out error));
                    Assert.Equal(733, error);
                }
                // Closing with nothing open still succeeds and leaves error 0.
                Assert.True(drv.MPI6_CloseCommunication(out error));
                Assert.Equal(0, error);
            }
            // In exception mode the message is the error text in the instance's language: German
            // for 733 here, English for 734 below.
            using (var german = new ComDrvS7V6("", "", "", false, true))
                Assert.Equal("Kommunikation ist noch nicht eingeleitet",
                    Assert.Throws<ComDrvS7Exception>(() => german.MPI6_ReadByte(M, 0, out _, 1, 0, out _)).Message);
            using (var english = Open(true, true))
                Assert.Equal("Communication is already established",
                    Assert.Throws<ComDrvS7Exception>(() => english.MPI6_OpenTcpIp(Ip, 0, out _)).Message);
        }

        [Fact]
        public void Connects_Directly_Routed_AndSerially_WithDelay()
        {
            using (var drv = Open())
            {
                Assert.True(drv.MPI6_GetAccessibleNodes(out var nodes, out var count, out _));
                Assert.Equal(1, count);
                // The single accessible node is the one every connect below uses.
                var node = (byte)nodes[0];
                Assert.True(drv.MPI6_ConnectToPLC(node, out _));
                // Routing data is set before the routed connect; without it ConnectToPLCRouting
                // fails, as FailedOpenAndConnect shows.
                Assert.True(drv.MPI6_SetRoutingData(2, 0, node, Ip, 0, 0, 1, out _));
                Assert.True(drv.MPI6_ConnectToPLCRouting(node, out _));
                Assert.True(drv.MPI6_ConnectToPLCRs232Ext(node, 2, 0, out _));
                Assert.True(drv.MPI6_SetReadWriteDelayInMs(30, out _));
                var watch = Stopwatch.StartNew();
                Assert.True(drv.MPI6_ReadByte(M, 0, out _, 1, 0, out _));
                // With a 30 ms delay set, the read must take at least 25 ms; the bound is kept
                // below the 30 set.
                Assert.True(watch.ElapsedMilliseconds >= 25);
            }
        }

        [Fact]
        public void ReadsBytesWordsDwordsTimersAndCounters()
        {
            using (var drv = Open())
            {
                // Four bytes at M 100 read as the words 0x1234 and 0x5678 and as the single dword
                // 0x12345678, so multi-byte values are laid out high byte first.
                Assert.True(drv.MPI6_WriteByte(M, 100, new byte[] { 0x12, 0x34, 0x56, 0x78 }, 4, 0, out _));
                Assert.True(drv.MPI6_ReadByte(M, 100, out var bytes, 4, 0, out _));
                Assert.Equal(new byte[] { 0x12, 0x34, 0x56, 0x78 }, bytes);
                Assert.True(drv.MPI6_ReadWord(M, 100, out var words, 2, 0, out _));
                Assert.Equal(new ushort[] { 0x1234, 0x5678 }, words);
                Assert.True(drv.MPI6_ReadDword(M, 100, out var dwords, 1, 0, out _));
                Assert.Equal(0x12345678u, dwords[0]);
                // Timers and counters take a number instead of an area and read back exactly what
                // was written.
                Assert.True(drv.MPI6_WriteTimer(10, new ushort[] { 0x2150, 0x1300 }, 2, out _));
                Assert.True(drv.MPI6_ReadTimer(10, out var timers, 2, out _));
                Assert.Equal(new ushort[] { 0x2150, 0x1300 }, timers);
                Assert.True(drv.MPI6_WriteCounter(20, new ushort[] { 999 }, 1, out _));
                Assert.True(drv.MPI6_ReadCounter(20, out var counters, 1, out _));
                Assert.Equal(999, counters[0]);
            }
        }

        [Fact]
        public void WritesBitsWordsAndDwords_HighByteFirst()
        {
            using (var drv = Open())
            {
                // Everything here goes to DB 20. The word 0xA1B2 lands as bytes A1 B2 at 0, and
                // the dword 0x01020304 as 01 02 03 04 at 2.
                Assert.True(drv.MPI6_WriteWord(DB, 0, new ushort[] { 0xA1B2 }, 1, 20, out _));
                Assert.True(drv.MPI6_WriteDword(DB, 2, new uint[] { 0x01020304 }, 1, 20, out _));
                // At byte 6, setting bit 7, setting bit 0 and clearing bit 7 leaves 0x01, so each
                // bit write changes only its own bit.
                Assert.True(drv.MPI6_WriteBit_2(DB, 6, 7, 1, 20, out _));
                Assert.True(drv.MPI6_WriteBit_2(DB, 6, 0, 1, 20, out _));
                Assert.True(drv.MPI6_WriteBit_2(DB, 6, 7, 0, 20, out _));
                // The out value 0x0200 has bit 9 set, and the expected bytes 02 00 at 8 and 9 show
                // that word stored high byte first.
                Assert.True(drv.MPI6_WriteBitOperand(8, 9, 20, 'D', out var written, out _));
                Assert.Equal(0x0200, written);
                Assert.True(drv.MPI6_ReadByte(DB, 0, out var bytes, 10, 20, out _));
                Assert.Equal(new byte[] { 0xA1, 0xB2, 1, 2, 3, 4, 0x01, 0, 0x02, 0 }, bytes);
            }
        }

        [Fact]
        public void MixedWriteAndRead_BothForms()
        {
            using (var drv = Open())
            {
                // Each entry pairs a type, address, DB number and length in bytes: 0xBEEF as two
                // bytes at DB 30 offset 0, 77 at address 5 under type 100, and 0xDEADBEEF as four
                // bytes at M 200.
                uint[] types = { DB, 100, M }, addresses = { 0, 5, 200 }, dbs = { 30, 0, 0 }, lengths = { 2, 2, 4 };
                Assert.True(drv.MPI6_MixWrite_2(types, addresses, dbs, lengths, new uint[] { 0xBEEF, 77, 0xDEADBEEF }, 3, out _));
                Assert.True(drv.MPI6_MixRead_2(types, addresses, dbs, lengths, out var data, 3, out _));
                Assert.Equal(new uint[] { 0xBEEF, 77, 0xDEADBEEF }, data);

                ushort[] t = { A, DB }, a = { 10, 2 }, d = { 0, 30 }, l = { 3, 2 };
                // The byte-array form takes one buffer cut up by the lengths: bytes 1, 2 and 3 go
                // to A 10..12, and 4 and 5 go to DB 30 offsets 2..3.
                Assert.True(drv.MPI6_MixWrite_ByteArray(t, a, d, l, 2, new byte[] { 1, 2, 3, 4, 5 }, out _));
                Assert.True(drv.MPI6_MixRead_ByteArray(t, a, d, l, 2, out var bytes, out _));
                Assert.Equal(new byte[] { 1, 2, 3, 4, 5 }, bytes);
                // DB 30 now reads BE EF 04 05, which is the dword 0xBEEF0405. The first form wrote
                // 0xBEEF high byte first, and the second wrote beside it without touching it.
                Assert.True(drv.MPI6_ReadDword(DB, 0, out var dword, 1, 30, out _));
                Assert.Equal(0xBEEF0405u, dword[0]);
            }
        }

        [Fact]
        public void TellsAboutThePlc()
        {
            using (var drv = Open())
            {
                Assert.True(drv.MPI6_IsPLCInRunMode(out var run, out _));
                Assert.True(run);
                Assert.True(drv.MPI6_CanPlcSendIdentData(out var canSend, out _));
                Assert.True(canSend);
                Assert.True(drv.MPI6_GetPlcIdentData(out var name, out var module, out _, out _, out var serial, out _, out _));
                Assert.NotEmpty(name);
                Assert.NotEmpty(module);
                Assert.NotEmpty(serial);
                Assert.True(drv.MPI6_GetOrderNrPlc(out var order, out _));
                Assert.NotEmpty(order);
                Assert.True(drv.MPI6_GetPlcErrorLED(out var sf, out _, out var bus1, out _, out var bus2, out _, out _));
                // All three error LED values are expected to be 2.
                Assert.Equal(new byte[] { 2, 2, 2 }, new[] { sf, bus1, bus2 });
                Assert.True(drv.MPI6_GetLevelOfProtection(out _, out _, out var level, out _, out _));
                Assert.InRange(level, 0, 3);
                Assert.True(drv.MPI6_GetSystemValues(out var inputs, out _, out var bitMemory, out var timers, out _, out _, out _, out _));
                // The test takes the system values as area sizes, so the last valid byte or timer,
                // at size minus one, must be readable.
                Assert.True(drv.MPI6_ReadByte(E, (ushort)(inputs - 1), out _, 1, 0, out _));
                Assert.True(drv.MPI6_ReadByte(M, (ushort)(bitMemory - 1), out _, 1, 0, out _));
                Assert.True(drv.MPI6_ReadTimer((ushort)(timers - 1), out _, 1, out _));
                Assert.True(drv.MPI6_GetVersionComDrvS7(out var version));
                Assert.Contains("stand-in", version);
            }
        }

        [Fact]
        public void DataBlocks_AndBlocks_WldFiles_BackupAndRestore()
        {
            string one = TempFile(), all = TempFile(), backup = TempFile();
            using (var drv = Open())
            {
                // DB 40 gets eight bytes and DB 41 three. The expected length of 8 below shows
                // that a DB is as long as what was written into it.
                Assert.True(drv.MPI6_WriteByte(DB, 0, new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 }, 8, 40, out _));
                Assert.True(drv.MPI6_WriteByte(DB, 0, new byte[] { 9, 9, 9 }, 3, 41, out _));
                Assert.True(drv.MPI6_GetCountDB(out var count, out _));
                Assert.True(drv.MPI6_GetDBInPlc(out var numbers, out var listed, out _));
                // The list holds as many entries as GetCountDB reports, and listed also marks how
                // much of numbers is filled.
                Assert.Equal(count, listed);
                Assert.Contains((ushort)40, numbers.Take(listed));
                Assert.True(drv.MPI6_GetLengthDB(40, out var length, out _));
                Assert.Equal(8, length);

                Assert.True(drv.MPI6_ReadDBFromPlcAndWriteToWld(one, 40, out _));
                Assert.True(drv.MPI6_GetDBNrInWldFile(one, out var inFile, out var inFileCount, 100, out _));
                Assert.Equal(new ushort[] { 40 }, inFile.Take(inFileCount));
                // Once DB 40 is deleted its length query fails, so the load below must recreate it
                // from the file.
                Assert.True(drv.MPI6_EXT_DeleteBlockPlc(DbBlock, 40, out _));
                Assert.False(drv.MPI6_GetLengthDB(40, out _, out _));
                // With 0 this loads only into a missing DB; BlocksAndFiles shows that 0 fails on
                // an existing DB where 1 succeeds.
                Assert.True(drv.MPI6_WriteDBFromWldToPlc(one, 40, 0, out _));
                Assert.True(drv.MPI6_ReadByte(DB, 0, out var back, 8, 40, out _));
                Assert.Equal(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 }, back);

                Assert.True(drv.MPI6_EXT_GetBlocksInPlc(DbBlock, out var blocks, out var blockCount, out _));
                Assert.Contains((ushort)41, blocks.Take(blockCount));
                byte[] types = null;
                ushort[] loaded = null;
                // Null arrays with a count of 0 load every block and hand back the types and
                // numbers, with success holding one entry per block.
                Assert.True(drv.MPI6_EXT_LoadBlocksFromPlc(all, ref types, ref loaded, 0, out var success, 1, out _));
                // The position of DB 41 in loaded picks out its type and success entries, which
                // must be DbBlock and 1.
                var i = Array.IndexOf(loaded, (ushort)41);
                Assert.Equal(new byte[] { DbBlock, 1 }, new[] { types[i], success[i] });
                // A block list of the caller's own loads just those blocks.
                types = new[] { DbBlock };
                loaded = new ushort[] { 41 };
                // The file one already exists; with the last argument 1 it is replaced by DB 41
                // alone, as the next query shows. With 2 the same call fails on an existing file.
                Assert.True(drv.MPI6_EXT_LoadBlocksFromPlc(one, ref types, ref loaded, 1, out success, 1, out _));
                Assert.Equal(1, success[0]);
                Assert.True(drv.MPI6_GetDBNrInWldFile(one, out inFile, out inFileCount, 100, out _));
                Assert.Equal(new ushort[] { 41 }, inFile.Take(inFileCount));

                Assert.True(drv.MPI6_EXT_BackupPlc(backup, out _, out var warnings, out _));
                Assert.Equal(0, warnings);
                Assert.True(drv.MPI6_EXT_DeleteBlockPlc(DbBlock, 41, out _));
                // Restoring after deleting DB 41 gives an empty bst and sends as many blocks as
                // the DB count taken at the start, which holds again since DB 40 was put back.
                Assert.True(drv.MPI6_EXT_RestorePlc(backup, out var bst, out var sent, out _));
                Assert.Equal("", bst);
                Assert.Equal(count, sent);
                // DB 41 is back with its three bytes.
                Assert.True(drv.MPI6_ReadByte(DB, 0, out back, 3, 41, out _));
                Assert.Equal(new byte[] { 9, 9, 9 }, back);

                Assert.True(drv.MPI6_EXT_CompressPlc(out _));
                Assert.True(drv.MPI6_EXT_DeleteHardwareCfgInPlc(out _));
            }
            foreach (var file in new[] { one, all, backup }) File.Delete(file);
        }

        [Fact]
        public void StopsAndRestarts_AndCopiesRamToRom()
        {
            using (var drv = Open())
            {
                // All four restart calls are checked the same way: each follows a stop and must
                // bring the PLC back to run.
                var restarts = new Func<bool>[]
                {
                    () => drv.MPI6_PLCHotRestart(out _), () => drv.MPI6_PLCWarmRestart(out _),
                    () => drv.MPI6_CPUWiederanlauf(out _), () => drv.MPI6_CPUNeustart(out _),
                };
                foreach (var restart in restarts)
                {
                    Assert.True(drv.MPI6_SetPLCToStop(out _));
                    Assert.True(drv.MPI6_IsPLCInRunMode(out var run, out _));
                    Assert.False(run);
                    Assert.True(restart());
                    Assert.True(drv.MPI6_IsPLCInRunMode(out run, out _));
                    Assert.True(run);
                }
                Assert.True(drv.MPI6_CopyRamToRom(out _));
            }
        }

        [Fact]
        public void WritesAndReadsTheClock()
        {
            using (var drv = Open())
            {
                // 2024-02-29 13:45:30.000, a Thursday (5), as S7 DATE_AND_TIME in BCD
                Assert.True(drv.MPI6_WritePlcClock(new byte[] { 0x24, 0x02, 0x29, 0x13, 0x45, 0x30, 0x00, 0x05 }, out _));
                Assert.True(drv.MPI6_ReadPlcClock(out var clock, out var text, out _));
                Assert.Equal(new byte[] { 0x24, 0x02, 0x29, 0x13, 0x45, 0x30 }, clock.Take(6));
                // Only the low nibble of byte 7, the weekday, is compared. Byte 6 and the upper
                // nibble of byte 7 are left out of the check.
                Assert.Equal(5, clock[7] & 0x0F);
                // The text form gives the date as year-month-day, followed by hours, minutes and
                // seconds.
                Assert.StartsWith("2024-02-29 13:45:30", text);
            }
        }

        [Fact]
        public void NeedsNoPassword_AndTakesOne()
        {
            using (var drv = Open())
            {
                Assert.True(drv.MPI6_IsPasswordRequired(out var required, 0, out _));
                Assert.False(required);
                // No password is required, yet any password sent is reported as correct.
                Assert.True(drv.MPI6_SendPasswordToPlc("secret", out var correct, out _));
                Assert.True(correct);
            }
        }

        [Fact]
        public void ConvertsInS7Order_AndBcd()
        {
            using (var drv = new ComDrvS7V6("", true, false))
            {
                // 3.5 as a 32-bit float is 0x40600000, stored most significant byte first, so the
                // buffer begins 40 60 00 00.
                Assert.True(drv.MPI6_RealToByteBuffer(3.5, out var b));
                Assert.Equal(new byte[] { 0x40, 0x60, 0, 0 }, b.Take(4));
                Assert.True(drv.MPI6_RealFrombByteBuffer(out var real, b));
                Assert.Equal(3.5, real);
                // -1.25 is 0xBFA00000, so the word buffer holds 0xBFA0 followed by 0.
                Assert.True(drv.MPI6_RealToWordBuffer(-1.25, out var w));
                Assert.Equal(new ushort[] { 0xBFA0, 0 }, w.Take(2));
                Assert.True(drv.MPI6_RealFromWordBuffer(out real, w));
                Assert.Equal(-1.25, real);
                // A 16-bit -2 is 0xFFFE, giving the bytes FF FE.
                Assert.True(drv.MPI6_IntToByteBuffer(-2, out b));
                Assert.Equal(new byte[] { 0xFF, 0xFE }, b.Take(2));
                Assert.True(drv.MPI6_IntFromByteBuffer(out var i, b));
                Assert.Equal(-2, i);
                // The word 0x8000 is read as a signed 16-bit value, -32768.
                Assert.True(drv.MPI6_IntFromWordBuffer(out i, new ushort[] { 0x8000 }));
                Assert.Equal(short.MinValue, i);
                Assert.True(drv.MPI6_DIntToByteBuffer(0x12345678, out b));
                Assert.Equal(new byte[] { 0x12, 0x34, 0x56, 0x78 }, b.Take(4));
                Assert.True(drv.MPI6_DIntFromByteBuffer(out i, b));
                Assert.Equal(0x12345678, i);
                // -100000 as a 32-bit value is 0xFFFE7960, split into the high word 0xFFFE and the
                // low word 0x7960.
                Assert.True(drv.MPI6_DIntToWordBuffer(-100000, out w));
                Assert.Equal(new ushort[] { 0xFFFE, 0x7960 }, w.Take(2));
                Assert.True(drv.MPI6_DIntFromWordBuffer(out i, w));
                Assert.Equal(-100000, i);
                // BCD holds one decimal digit per nibble: 42 becomes 0x42, and 0x97 reads back as
                // 97.
                Assert.True(drv.MPI6_DecimalToBcd(42, out var bcd));
                Assert.Equal(0x42, bcd);
                Assert.True(drv.MPI6_BcdToDecimal(0x97, out var dec));
                Assert.Equal(97, dec);
            }
        }

        [Fact]
        public void GivesErrorTexts_AndThrowsThemInExceptionMode()
        {
            using (var drv = new ComDrvS7V6("", false, false))
            {
                // Code 733 has both a German and an English text, and the two must differ.
                Assert.True(drv.MPI6_GetDLLError(out var german, 733));
                Assert.True(drv.MPI6_GetDLLErrorEng(out var english, 733));
                Assert.NotEqual(german, english);
                Assert.Contains("Kommunikation", german);
                Assert.Contains("communication", english);
                // Without exception mode, an unknown code such as 9999 gives false.
                Assert.False(drv.MPI6_GetDLLErrorEng(out _, 9999));
            }
            using (var drv = Open(true, true))
            {
                // DB 65000 is used nowhere else, so the read fails. In exception mode the
                // exception carries the code and, for this English instance, its English text.
                var e = Assert.Throws<ComDrvS7Exception>(() => drv.MPI6_ReadByte(DB, 0, out _, 1, 65000, out _));
                Assert.NotEqual(0, e.ErrorCode);
                drv.MPI6_GetDLLErrorEng(out var text, e.ErrorCode);
                Assert.Equal(text, e.Message);
                // For an unknown code the exception message falls back to "Error Code" followed by
                // the number.
                Assert.Equal("Error Code 9999", Assert.Throws<ComDrvS7Exception>(() => drv.MPI6_GetDLLErrorEng(out _, 9999)).Message);
                // 0x1F has a nibble above 9, so it is not a BCD value; this failure throws with
                // ErrorCode 0.
                Assert.Equal(0, Assert.Throws<ComDrvS7Exception>(() => drv.MPI6_BcdToDecimal(0x1F, out _)).ErrorCode);
            }
        }

        [Fact]
        public void OpensAndClosesTheTraceFile()
        {
            using (var drv = new ComDrvS7V6("", true, false))
            {
                // Opening the trace file returns 0 before communication is open and 1 after.
                Assert.Equal(0, drv.MPI6_TraceFileOeffnen());
                Assert.True(drv.MPI6_OpenTcpIp(Ip, 0, out _));
                Assert.Equal(1, drv.MPI6_TraceFileOeffnen());
                Assert.True(drv.MPI6_ReadByte(M, 0, out _, 1, 0, out _));
                // Closing returns 1 while a trace is open and 0 once none is.
                Assert.Equal(1, drv.MPI6_TraceFileSchliessen());
                Assert.Equal(0, drv.MPI6_TraceFileSchliessen());
            }
        }

        [Fact]
        public void DataAccess_FailsForMissingDb_PastAnAreasEnd_AndUnknownArea()
        {
            using (var drv = Open())
            {
                // DB 65001 doesn't exist, yet the failed read still hands back a four-byte buffer
                // of zeros.
                Assert.False(drv.MPI6_ReadByte(DB, 0, out var buffer, 4, 65001, out var missing));
                Assert.Equal(new byte[4], buffer);
                Assert.True(drv.MPI6_WriteByte(DB, 0, new byte[2], 2, 50, out _));
                // DB 50 is two bytes long, so a word at offset 1 needs byte 2 and runs past its
                // end.
                Assert.False(drv.MPI6_ReadWord(DB, 1, out _, 1, 50, out var pastDb));
                Assert.True(drv.MPI6_GetSystemValues(out _, out _, out var bitMemory, out _, out _, out _, out _, out _));
                // A dword starting two bytes before the end of the M area reaches two bytes past
                // it.
                Assert.False(drv.MPI6_WriteDword(M, (ushort)(bitMemory - 2), new uint[1], 1, 0, out var pastArea));
                // Area 9 is not a known area, so the bit write fails.
                Assert.False(drv.MPI6_WriteBit_2(9, 0, 0, 1, 0, out var unknown));
                Assert.DoesNotContain((ushort)0, new[] { missing, pastDb, pastArea, unknown });
                // Running past a DB and running past an area give the same code, while a missing
                // DB, a read past the end and an unknown area give three different codes.
                Assert.Equal(pastDb, pastArea);
                Assert.Equal(3, new[] { missing, pastDb, unknown }.Distinct().Count());
            }
        }

        [Fact]
        public void FailedOpenAndConnect_LeaveCodes_AndTheInstanceUsable()
        {
            using (var drv = new ComDrvS7V6("", true, false))
            {
                // An unparsable address fails the open with a non-zero code and leaves the
                // instance closed, so reads still give 733 and a later open works.
                Assert.False(drv.MPI6_OpenTcpIp("not an address", 0, out var error));
                Assert.NotEqual(0, error);
                Assert.False(drv.MPI6_ReadByte(M, 0, out _, 1, 0, out error));
                Assert.Equal(733, error);
                Assert.True(drv.MPI6_OpenTcpIp(Ip, 0, out _));
                // A routed connect without prior SetRoutingData and a connect to node 99, which is
                // not the accessible node, fail with different codes.
                Assert.False(drv.MPI6_ConnectToPLCRouting(2, out var noRouting));
                Assert.False(drv.MPI6_ConnectToPLC(99, out var noNode));
                Assert.NotEqual(0, noRouting);
                Assert.NotEqual(0, noNode);
                Assert.NotEqual(noRouting, noNode);
            }
        }

        [Fact]
        public void BlocksAndFiles_FailForOtherTypes_ExistingDbs_MissingFiles_AndBadClock()
        {
            var file = TempFile();
            using (var drv = Open())
            {
                Assert.True(drv.MPI6_WriteByte(DB, 0, new byte[] { 1 }, 1, 60, out _));
                Assert.True(drv.MPI6_ReadDBFromPlcAndWriteToWld(file, 60, out _));
                // DB 60 still exists, so loading it with 0 fails, while 1 writes over it.
                Assert.False(drv.MPI6_WriteDBFromWldToPlc(file, 60, 0, out var exists));
                Assert.True(drv.MPI6_WriteDBFromWldToPlc(file, 60, 1, out _));
                byte[] types = null;
                ushort[] numbers = null;
                // The file exists from the save above, and with the last argument 2 the load
                // refuses to write over it.
                Assert.False(drv.MPI6_EXT_LoadBlocksFromPlc(file, ref types, ref numbers, 0, out _, 2, out var fileExists));
                // A block type other than DbBlock can't be deleted here.
                Assert.False(drv.MPI6_EXT_DeleteBlockPlc(0x01, 60, out var otherType));
                Assert.False(drv.MPI6_GetDBNrInWldFile(file + ".missing", out _, out _, 10, out var noFile));
                // 0x13 is not a valid month, so the clock write fails.
                Assert.False(drv.MPI6_WritePlcClock(new byte[] { 0x24, 0x13, 0x01, 0, 0, 0, 0, 1 }, out var badClock));
                // The five failures each give their own non-zero code.
                Assert.Equal(5, new[] { exists, fileExists, otherType, noFile, badClock }.Distinct().Count());
                Assert.DoesNotContain((ushort)0, new[] { exists, fileExists, otherType, noFile, badClock });
            }
            File.Delete(file);
        }
    }
}
