/*
 * Hosts a FastRPC server through which a client connects the controller driver, exchanges tag
 * values and stops the process. Main applies options, creates the driver and a server keyed by the
 * instance GUID, registers four handlers and polls every 100 ms, calling driver.Update while
 * connected, until the server stops or forceShutdown is set. The static driver, debug flag and
 * forceShutdown are shared between the loop and the handlers. On exit the driver is disconnected
 * and the server disposed.
 */
using System;
using System.Linq;
using System.Threading;
using System.Runtime.InteropServices;
using FastRPC;

namespace RG.fio_allenbradley
{
    class Program
    {
        private static Server server = null;
        private static bool debug = false;
        /// <summary>
        /// Set only when Server.Stop throws inside Shutdown, so the loop can still end.
        /// </summary>
        private static bool forceShutdown = false;

        private static ABDriver driver = null;
        /// <summary>
        /// Passed to driver.Connect, not used for the loop sleep.
        /// </summary>
        private static int updateRate = 16;

        static void Main(string[] args)
        {
            // Default instance GUID. "-iid:value" replaces it, and new Guid throws if the text is
            // not a valid GUID.
            string iid = "{AFBCA8EB-07BD-4A77-A7C9-3EE906979E83}";

            var parser = new CommandLineParser();
            // Any text after the colon is ignored.
            parser.Add("-debug", _ => {
                ConsoleWindow.Show();
                debug = true;
            });
            parser.Add("-iid", id => { iid = id; });
            parser.Add("-rate", rate => { 
                // A non-numeric value, or a bare "-rate" whose value is null, keeps the default of
                // 16.
                if (Int32.TryParse(rate, out int _rate))
                {
                    updateRate = _rate;
                }
            });
            parser.Execute(args);

            if (debug)
            {
                Console.WriteLine("FACTORY I/O External Driver: Allen-Bradley");
                Console.WriteLine(String.Format("  IID: {0}", iid));
                Console.WriteLine(String.Format("  Update Rate: {0}", updateRate));
            }

            driver = new ABDriver(debug);

            //Create RPC Server and Register Methods
            server = new Server(new Guid(iid));
            server.RegisterMethod("Connect", Connect);
            server.RegisterMethod("Disconnect", Disconnect);
            server.RegisterMethod("ReadWrite", ReadWrite);
            server.RegisterMethod("Shutdown", Shutdown);
            server.Start();

            string error;
            while (server.Running)
            {
                Thread.Sleep(100);

                if (forceShutdown) { break; }

                if (driver.IsConnected)
                {
                    // Update failures are printed only in debug mode and never end the loop.
                    if (!driver.Update(out error) && debug)
                    {
                        Console.WriteLine(error);
                    }
                }
            }

            // Runs whether or not a connection was made, and its result is ignored.
            driver.Disconnect(out error);
            driver = null;

            //Dispose of Server
            server.Dispose();
            server = null;
        }

        //Connect to the controller
        static Message Connect(Server sender, Message message)
        {
            // Missing fields clear ok. If both driver and ip are missing, the later check wins and
            // the error reads "Missing IP address". The path field is optional.
            bool ok = true;

            string error = string.Empty;

            //Retrieve Driver Type
            string driverType = null;
            if (message.Contains("driver"))
            {
                driverType = message.GetString("driver");
            }
            else 
            { 
                ok = false;
                error = "Missing driver type";
            }

            //Retrieve IP-Address
            string ip = null;
            if (message.Contains("ip"))
            {
                ip = message.GetString("ip");
            }
            else 
            { 
                ok = false;
                error = "Missing IP address";
            }

            //Retrieve Path to Fio File (needed for CIP only)
            string path = null;
            if (message.Contains("path"))
            {
                path = message.GetString("path");
            }

            if (debug)
            {
                if (ok)
                {
                    Console.WriteLine(String.Format("Connect: type: {0} | ip: {1} | path: {2}", driverType, ip, path == null ? "null" : path));
                }
                else
                {
                    Console.WriteLine("Connect: " + error);
                }
            }

            //Connect
            var ret = ok && driver.Connect(driverType, ip, path, updateRate, out error);

            //Return Response
            var retMessage = new Message("Connect");
            // Because && short-circuits, a missing field skips driver.Connect, so error keeps the
            // missing-field text.
            retMessage.SetBool("ok", ret);
            if (!ret) { retMessage.SetString("error", error); }
            if (debug) { Console.WriteLine(ret ? "Connected" : error); }
            return retMessage;
        }

        //Disconnect from the controller
        static Message Disconnect(Server sender, Message message)
        {
            if (debug) { Console.WriteLine("Disconnect"); }

            //Disconnect
            var ret = driver.Disconnect(out string error);

            //Return Response
            var retMessage = new Message("Disconnect");
            retMessage.SetBool("ok", ret);
            if (!ret) { retMessage.SetString("error", error); }
            if (debug) { Console.WriteLine(ret ? "Disconnected" : error); }
            return retMessage;
        }

        //Read or Write the tags
        static Message ReadWrite(Server sender, Message message)
        {
            var ret = new Message("ReadWrite");
            // Reject the exchange before touching any tag group when there is no connection.
            if (!driver.IsConnected)
            {
                if (debug) { Console.WriteLine("Driver is disconnected"); }
                ret.SetBool("ok", false);
                ret.SetString("error", "Driver is disconnected");
                return ret;
            }

            string error = string.Empty;
            // The groups run in order: read bool, int and float, then write bool, int and float.
            // && stops at the first failure, so later groups are skipped and error holds that
            // group's message. Groups absent from the request pass without calling the driver.
            var result =
                CheckMessageAndRead<bool>("r/b/", ret.SetBoolArray, message, ret, out error) &&
                CheckMessageAndRead<int>("r/i/", ret.SetIntArray, message, ret, out error) &&
                CheckMessageAndRead<float>("r/r/", ret.SetFloatArray, message, ret, out error) &&
                CheckMessageAndWrite<bool>("w/b/", message.GetBoolArray, message, ret, out error) &&
                CheckMessageAndWrite<int>("w/i/", message.GetIntArray, message, ret, out error) &&
                CheckMessageAndWrite<float>("w/r/", message.GetFloatArray, message, ret, out error);

            ret.SetBool("ok", result);
            if (!result) 
            {
                if (debug) { Console.WriteLine(error); }
                ret.SetString("error", error); 
            }

            return ret;
        }

        //Read the selected tags
        private static bool CheckMessageAndRead<T>(string msgPrefix, Action<string, T[]> setValues, Message message, Message response, out string errorMessage)
        {
            errorMessage = string.Empty;
            // A group is active only when its count key exists. For "r/i/", that key is
            // "r/i/count", and offset and prefix come from "r/i/offset" and "r/i/prefix". Replies
            // go under "r/i/values", "r/i/results" and "r/i/infos".
            if (message.Contains(msgPrefix + "count"))
            {
                try
                {
                    driver.Read<T>(message.GetInt(msgPrefix + "offset"), message.GetInt(msgPrefix + "count"), message.GetString(msgPrefix + "prefix"), out T[] values, out bool[] results, out string[] info);
                    setValues(msgPrefix + "values", values);
                    response.SetBoolArray(msgPrefix + "results", results);
                    response.SetStringArray(msgPrefix + "infos", info);
                }
                catch (Exception e)
                {
                    // Any exception from the getters, the driver or the setters fails the group,
                    // and its message becomes the error text.
                    errorMessage = e.Message;
                    return false;
                }
            }
            return true;
        }

        //Write the selected tags
        private static bool CheckMessageAndWrite<T>(string msgPrefix, Func<string, T[]> getValues, Message message, Message response, out string errorMessage)
        {
            errorMessage = string.Empty;
            if (message.Contains(msgPrefix + "count"))
            {
                try
                {
                    // Values come from the request's "<prefix>values". The response carries only
                    // per-tag results and infos for writes.
                    driver.Write<T>(message.GetInt(msgPrefix + "offset"), message.GetInt(msgPrefix + "count"), message.GetString(msgPrefix + "prefix"), getValues(msgPrefix + "values"), out bool[] results, out string[] info);
                    response.SetBoolArray(msgPrefix + "results", results);
                    response.SetStringArray(msgPrefix + "infos", info);
                }
                catch (Exception e)
                {
                    errorMessage = e.Message;
                    return false;
                }
            }
            return true;
        }

        //Shutdown the driver application
        static Message Shutdown(Server sender, Message message)
        {
            if (debug) { Console.WriteLine("Shutdown"); }

            var ret = new Message("Shutdown");
            try
            {
                // A successful Stop ends the main loop through server.Running. If Stop throws,
                // forceShutdown makes the loop break on its next pass.
                sender.Stop();
                ret.SetBool("ok", true);
            }
            catch (Exception e)
            {
                ret.SetBool("ok", false);
                ret.SetString("error", e.Message);
                if (debug) { Console.WriteLine(ret.GetString("error")); }
                forceShutdown = true;
            }
            return ret;
        }
    }
}
