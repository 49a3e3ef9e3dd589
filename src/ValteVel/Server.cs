/*
 * Runs a local WebSocket endpoint that turns text commands from browser clients into calls on a
 * native device library and sends each result back as text. One shared Server instance is built
 * when the type is first used. Start attaches open, close and message handlers to every connection
 * and shows the tray icon passed in. Each message passes through a single global lock, so only one
 * command runs at a time. __proccessMessage reads the message prefix, checks config files and
 * required DLLs, builds a '#'-joined input string and picks a command number, and baseS1Call
 * routes that number to one of five XLib entry points.
 */
using ValteVel.Configs;
using ValteVel.Services;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using WSServer;

namespace ValteVel
{
    class Server
    {
        /// <summary>
        /// Created once by the static initializer; the constructor is private, so Instance is the
        /// only way to reach the server and its socket list.
        /// </summary>
        static Server instance = new Server();
        public static Server Instance
        {
            get { return Server.instance; }
        }
        
        /// <summary>
        /// Holds the currently open client connections; only its Count is read, to keep the tray
        /// tooltip current as clients come and go.
        /// </summary>
        List<IWebSocketConnection> allSockets;
        private WSServer.WebSocketServer server;
        /// <summary>
        /// Static lock object shared by every connection, so commands from different browsers never
        /// run against the device library at the same time.
        /// </summary>
        private static object crsect = new object();

        private Server()
        {
            this.allSockets = new List<IWebSocketConnection>();                               // WEBSOCKET SERVER
            this.server = new WebSocketServer("ws://127.0.0.1:8181", true);       //this machine's browser only
            this.server.ListenerSocket.NoDelay = true;                      //websocket speed optimisation
            // Lets the listener come back up by itself after a listen error instead of staying
            // down until the program restarts.
            this.server.RestartAfterListenError = true;
            
        }

        /// <summary>
        /// Must be called once after Instance is obtained; the icon is captured by the handlers and
        /// updated from them for the life of the server.
        /// </summary>
        public void Start(ProcessIcon pi)
        {
            WSServerLog.Level = LogLevel.Debug;
            // The lambda runs once per incoming connection and wires that connection's own open,
            // close and message callbacks.
            this.server.Start(socket => 
            {
                socket.OnOpen = () =>                       //when a client connects
                {
                     allSockets.Add(socket);    
                     // The tooltip shows the number of connected clients, so it is refreshed after
                     // every add and remove.
                     pi.SetTip(allSockets.Count);
                     pi.Alert(1000, "New client connected", string.Format("Port : {0} IP: {1}", socket.ConnectionInfo.ClientPort, socket.ConnectionInfo.ClientIpAddress)); 
                };
                socket.OnClose = () =>                      //when a client disconnects (browser closed)
                {
                    allSockets.Remove(socket);
                    pi.SetTip(allSockets.Count);
                    pi.Alert(1000, "A client disconnected", string.Format("Port : {0} IP: {1}", socket.ConnectionInfo.ClientPort, socket.ConnectionInfo.ClientIpAddress));
                };
                socket.OnMessage = message => proccessMessage(socket, message);           //when server gets a message, process it.
            });
            pi.Display();
            pi.Alert(1000, "Server started", " ");
        }


        /// <summary>
        /// Runs one device command and reports success through the return value; output stays null
        /// on failure. Commands 4, 5 and 7 get their text back through a StringBuilder out
        /// parameter, while every other command writes into a pinned 2024-byte buffer. For example,
        /// cmd 6 calls DoPOSTransaction and cmd 1 or 2 calls S1call.
        /// </summary>
        public static unsafe bool baseS1Call(int cmd, string input, out string output)
        {
            // The size here must match the 2024 length passed to the native calls below, since
            // that length is how much space they are told they may fill.
            sbyte[] buffer = new sbyte[2024];
            output = null;
            bool succeeded;
            if (cmd == 4 || cmd == 5 || cmd == 7)
            {
                // This pre-filled builder is replaced through the out parameter, so its 300 spaces
                // do not limit the returned text.
                StringBuilder stringBuilder = new StringBuilder(new string(' ', 300));
                if (cmd == 4)
                {
                    succeeded = XLib.DoTransaction(cmd, input, out stringBuilder);
                }
                else if (cmd == 7)
                {
                    succeeded = XLib.S1OposCall(cmd, input, out stringBuilder);
                }
                else
                {
                    succeeded = XLib.DoEpayTransaction(cmd, input, out stringBuilder);
                }
                if (succeeded)
                {
                    output = stringBuilder.ToString();
                    return true;
                }
            }
            else
            {
                // Pinning keeps the garbage collector from moving the array while native code
                // writes through the raw pointer.
                fixed (sbyte* ptr = buffer)
                {
                    if (cmd == 6)
                    {
                        succeeded = XLib.DoPOSTransaction(input, 2024, (IntPtr)ptr);
                    }
                    else
                    {
                        succeeded = XLib.S1call(cmd, input, 2024, (IntPtr)ptr);
                    }
                    if (succeeded)
                    {
                        // The string constructor for sbyte* reads bytes up to the first zero byte,
                        // so the native side's terminator decides how long the result is.
                        output = new string(ptr);
                        return true;
                    }
                    return false;
                }
            }
            // Reached only when command 4, 5 or 7 failed, so this always returns false and output
            // is still null.
            return succeeded;
        }
        
        
        /// <summary>
        /// The finally block releases the lock even when handling throws, so one bad message cannot
        /// block every later one.
        /// </summary>
        private static void proccessMessage(IWebSocketConnection socket, string message)
        {
            try
            {
                Monitor.Enter(crsect);
                __proccessMessage(socket, message);
            }
            finally
            {
                Monitor.Exit(crsect);
            }
            
        }

        //all messages received from any browser pass from here. this function EXECUTES DATA OR RUNS COMMANDS
        private static void __proccessMessage(IWebSocketConnection socket, string message)
        {
            // cmd selects the native entry point, and checkTransaction decides whether baseS1Call
            // runs at all; printtext leaves it false and answers by itself.
            int cmd = 0;
            bool checkTransaction = false;
            
            string serverinput = "";
            string serveroutput = "";
            bool signb = false;
            string fileToDel = "";

            //**   for POS transactions only   **
            string activepos = "";
            string ipAddress = "";
            string port = "";
            string com = "";
            string baud = "";
            string timeout = "";
            string type = "";

            string clientId = "";
            string secretId = "";
            string terminalid = "";
            

            // Prefixes are matched case-insensitively in this order, and the first match wins;
            // "ZReport" becomes cmd 1 with an empty input string.
            if (message.ToLower().StartsWith("zreport"))
            {
                cmd = 1;
                checkTransaction = true;
            }
            else if (message.ToLower().StartsWith("signb"))
            {
                cmd = 2;
                checkTransaction = true;
                signb = true;
                string[] stringSeparators = new string[]
                {
                    "#@$1#"
                };
                // For "signb#@$1#abc#@$1#DATA" the parts are "signb", "abc" and "DATA". The data
                // goes to a temp file, and the native call receives "abc#@$1#" followed by that
                // file's path.
                string[] parts = message.Split(stringSeparators, StringSplitOptions.None);
                // A new GUID per request keeps concurrent or repeated sign requests from sharing a
                // file; the final finally block deletes it.
                fileToDel = Path.GetTempPath() + "so" + Guid.NewGuid().ToString() + ".txt";
                File.WriteAllText(fileToDel, parts[2]);
                serverinput = parts[1] + stringSeparators[0] + fileToDel;
            }
            else if (message.ToLower().StartsWith("printtext"))
            {
                cmd = 3;
                string[] stringSeparators = new string[]
                {
                    "#@$1#"
                };

                // A missing Printer.cfg yields an empty array, which leads to the error branch
                // below instead of an exception.
                string[] file = File.Exists(Path.GetDirectoryName(Application.ExecutablePath) + "\\\\Printer.cfg") ? File.ReadAllLines(Path.GetDirectoryName(Application.ExecutablePath) + "\\\\Printer.cfg") : new string[0];
                if (file.Length > 0)
                {
                    // Uses only the first line and the text after its first '='; a line
                    // "Printer=Office" gives "Office".
                    string printer = file[0].Split('=')[1];
                    string[] parts = message.Split(stringSeparators, StringSplitOptions.None);
                    PrintText pt = new PrintText();
                    pt.doPrint(printer, parts[2]);
                    // Because checkTransaction is false for printing, this JSON is sent unchanged
                    // by the final send step.
                    serveroutput = "{\"success\":true}";
                }
                else
                {
                    serveroutput = "{\"success\":false,\"error\":\"Please select printer at Caltatra hub settings\"}";
                    socket.Send(serveroutput);
                    return;
                }

                
            }
            else if (message.ToLower().StartsWith("postrans"))
            {
                checkTransaction = true;
                string[] stringSeparators = new string[]
                {
                    "#"
                };

                // "postrans#1#10.50" gives service "1" and amount "10.50". A void (service "3")
                // also needs a fourth field in parts[3].
                string[] parts = message.Split(stringSeparators, StringSplitOptions.None);
                string service = parts[1];
                string amount = parts[2];
                Configs.POS pos = new Configs.POS();
                // The presence of this ini file takes precedence over the POS config, so when it
                // exists the POS settings are never read.
                if (File.Exists(Path.GetDirectoryName(Application.ExecutablePath) + @"\\euronet.ini"))    //EFTPOS #euronet.ini
                {
                    cmd = 5;
                    try
                    {
                        if (File.Exists(Path.GetDirectoryName(Application.ExecutablePath) + @"\\S1Epay.dll") && File.Exists(Path.GetDirectoryName(Application.ExecutablePath) + @"\\SerialInterface.dll"))
                        {
                            // Service codes are mapped to different leading codes for this
                            // library. An unknown service leaves serverinput empty, and the call
                            // still goes ahead with it.
                            switch (service)
                            {
                                case "1":
                                    serverinput = string.Format("{0}#{1}", "1", amount);
                                    break;
                                case "2":
                                    serverinput = string.Format("{0}#{1}", "9", amount);
                                    break;
                                case "3":
                                    serverinput = string.Format("{0}#{1}#{2}", "4", amount, parts[3]);
                                    break;
                                default:
                                    break;
                            }
                        }
                        else
                        {
                            displayError(socket, "Missing Epay dll");
                            return;
                        }
                    }
                    catch (Exception ex)
                    {
                        displayError(socket, ex.Message);
                        return;
                    }  
                }
                else if (File.Exists(pos.FilePath))
                {
                    
                        // Empty config values default to "1" for both machine type and connection
                        // type.
                        activepos = string.IsNullOrEmpty(pos.TypeMachine) ? "1" : pos.TypeMachine;
                        type = string.IsNullOrEmpty(pos.Type) ? "1" : pos.Type;

                        // Machine type 5 needs client, secret and terminal values, and the secret
                        // is stored encrypted and decrypted here. The other machine types need ip
                        // and port when the connection type is "1", or com, baud and timeout
                        // otherwise.
                        if (activepos == "5")
                        {
                            clientId = pos.ClientID;
                            secretId = ValteVel.Services.POS.DecryptPassword(pos.SecretID);
                            terminalid = pos.TerminalID;

                            if (string.IsNullOrEmpty(clientId) || string.IsNullOrEmpty(secretId) || string.IsNullOrEmpty(terminalid))
                            {
                                displayError(socket, "Please configure POS settings");
                                return;
                            }
                        }
                        else if (type == "1")
                        {
                            ipAddress = pos.IpAddress;
                            port = pos.Port;

                            if (string.IsNullOrEmpty(ipAddress) || string.IsNullOrEmpty(port))
                            {
                                displayError(socket, "Please configure POS settings");
                                return;
                            }
                        }
                        else
                        {
                            com = pos.Com;
                            baud = pos.Baud;
                            timeout = pos.Timeout;

                            if (string.IsNullOrEmpty(com) || string.IsNullOrEmpty(baud) || string.IsNullOrEmpty(timeout))
                            {
                                displayError(socket, "Please configure POS settings");
                                return;
                            }
                        }
                        


                        // Machine type 1 sends ip, port, service and amount. A void adds "03" and
                        // the reference from parts[3].
                        if (activepos == "1")    //CARDLINK
                        {
                            cmd = 4;
                            try
                            {
                                if (File.Exists(Path.GetDirectoryName(Application.ExecutablePath) + @"\\S1Cardlink.dll") && File.Exists(Path.GetDirectoryName(Application.ExecutablePath) + @"\\Cardlink.dll"))
                                {
                                    switch (service)
                                    {
                                        case "1":
                                        case "2":
                                            serverinput = String.Format("{0}#{1}#{2}#{3}", ipAddress, port, service, amount);
                                            break;
                                        case "3":
                                            serverinput = String.Format("{0}#{1}#{2}#{3}#{4}#{5}", ipAddress, port, service, amount, "03", parts[3]);
                                            break;
                                        default:
                                            break;
                                    }
                                }
                                else
                                {
                                    displayError(socket, "Missing Cardlink dll");
                                    return;
                                }
                            }
                            catch (Exception ex)
                            {
                                displayError(socket, ex.Message);
                                return;
                            }
                        }
                        else if (activepos == "3" || activepos == "4" || activepos == "5")
                        {
                            // Machine types 3, 4 and 5 all use cmd 6. Their input starts with the
                            // name from GetPosTransaction, followed by either credentials, network
                            // details or serial details.
                            cmd = 6;
                            try
                            {
                                if (File.Exists(Path.GetDirectoryName(Application.ExecutablePath) + @"\\XPOS.dll"))
                                {
                                    // For type 5, a sale of "10.50" produces the prefix string,
                                    // clientId, secretId, terminalid, then "sale" and "10.50", all
                                    // joined by '#'.
                                    if (activepos == "5")
                                    {
                                        switch (service)
                                        {
                                            case "1":
                                                serverinput = String.Format("{0}#{1}#{2}#{3}#{4}#{5}", GetPosTransaction(activepos), clientId, secretId, terminalid, "sale", amount);
                                                break;
                                            case "2":
                                                serverinput = String.Format("{0}#{1}#{2}#{3}#{4}#{5}", GetPosTransaction(activepos), clientId, secretId, terminalid, "refund", amount);
                                                break;
                                            case "3":
                                                serverinput = String.Format("{0}#{1}#{2}#{3}#{4}#{5}#{6}", GetPosTransaction(activepos), clientId, secretId, terminalid, "void", amount, parts[3]);      //Void proccess
                                                break;
                                            default:
                                                break;
                                        }
                                    }
                                    else if (type == "1")
                                    {
                                        switch (service)
                                        {
                                            case "1":
                                                serverinput = String.Format("{0}#{1}#{2}#{3}#{4}#{5}", GetPosTransaction(activepos), type, ipAddress, port, "sale", amount);
                                                break;
                                            case "2":
                                                serverinput = String.Format("{0}#{1}#{2}#{3}#{4}#{5}", GetPosTransaction(activepos), type, ipAddress, port, "refund", amount);
                                                break;
                                            case "3":
                                                serverinput = String.Format("{0}#{1}#{2}#{3}#{4}#{5}#{6}", GetPosTransaction(activepos), type, ipAddress, port, "void", amount, parts[3]);      //Void proccess
                                                break;
                                            default:
                                                break;
                                        }
                                    }
                                    else
                                    {
                                        switch (service)
                                        {
                                            case "1":
                                                serverinput = String.Format("{0}#{1}#{2}#{3}#{4}#{5}#{6}", GetPosTransaction(activepos), type, com, baud, timeout, "sale", amount);
                                                break;
                                            case "2":
                                                serverinput = String.Format("{0}#{1}#{2}#{3}#{4}#{5}#{6}", GetPosTransaction(activepos), type, com, baud, timeout, "refund", amount);
                                                break;
                                            case "3":
                                                serverinput = String.Format("{0}#{1}#{2}#{3}#{4}#{5}#{6}#{7}", GetPosTransaction(activepos), type, com, baud, timeout, "void", amount, parts[3]);      //Void proccess
                                                break;
                                            default:
                                                break;
                                        }
                                    }
                                }
                                else
                                {
                                    displayError(socket, "Missing XPOS dll");
                                    return;
                                }
                            }
                            catch (Exception ex)
                            {
                                displayError(socket, ex.Message);
                                return;
                            }
                        }
                        else
                        {
                            displayError(socket, "Please configure POS settings");
                            return;
                        }
                }
                else
                {
                    displayError(socket, "Please configure POS settings");
                    return;
                }
            }
            else if (message.ToLower().StartsWith("oposcall"))
            {
                // "oposcall#scale#X" becomes "Scale", the configured scale name and "X", joined by
                // '#'. Any device name other than scale or drawer leaves serverinput empty.
                cmd = 7;
                checkTransaction = true;
                string[] stringSeparators = new string[]
                {
                    "#"
                };
                string[] parts = message.Split(stringSeparators, StringSplitOptions.None);

                try
                {
                    if (File.Exists(Path.GetDirectoryName(Application.ExecutablePath) + @"\\S1OposConnector.dll"))
                    {
                        if (parts[1] == "scale")
                        {
                            ScaleDev scaleDev = new ScaleDev();
                            // The device must be both saved in its config file and non-empty
                            // before the call is built.
                            if (File.Exists(scaleDev.FilePath) && !string.IsNullOrEmpty(scaleDev.Scale))
                            {
                                serverinput = String.Format("{0}#{1}#{2}", "Scale", scaleDev.Scale, parts[2]);
                            }
                            else
                            {
                                displayError(socket, "Please select scale device at Caltatra hub settings");
                                return;
                            }
                        }
                        else if (parts[1] == "drawer")
                        {
                            DrawerDev drawerDev = new DrawerDev();
                            if (File.Exists(drawerDev.FilePath) && !string.IsNullOrEmpty(drawerDev.Drawer))
                            {
                                serverinput = String.Format("{0}#{1}#{2}", "CashDrawer", drawerDev.Drawer, parts[2]);
                            }
                            else
                            {
                                displayError(socket, "Please select drawer device at Caltatra hub settings");
                                return;
                            }
                        }
                    }
                    else
                    {
                        displayError(socket, "Missing S1OposConnector dll");
                        return;
                    }
                }
                catch (Exception ex)
                {
                    displayError(socket, ex.Message);
                    return;
                }
            }
            else
            {
                // The whole raw message is echoed in the error; displayError escapes it so the
                // JSON stays valid.
                displayError(socket, "Unknown command: '" + message + "'");
                return;
            }

            // The finally block runs on every path that reaches this point, so the signb temp file
            // is removed whether the device call succeeds, fails or throws.
            try
            {
                // The && short-circuits, so for printtext baseS1Call is skipped and the
                // already-built serveroutput is sent. On success the device output is sent as is,
                // without wrapping.
                if (checkTransaction && !baseS1Call(cmd, serverinput, out serveroutput))
                {
                    displayError(socket, "Device call failed");
                }
                else
                {
                    socket.Send(serveroutput);
                }
            }
            finally
            {
                //temporary file is only created for signb commands
                if (fileToDel!= "" && File.Exists(fileToDel))
                    File.Delete(fileToDel);
            }
        }


        private static String GetPosTransaction(string activepos)
        {
            // Called only for machine types 3, 4 and 5. "3" selects the first name, "4" the
            // second, and any other value, which here can only be "5", selects the third.
            return activepos == "3" ? "mellontrans" : (activepos == "4" ? "edpstrans" : "vivatrans");
        }

        private static void displayError(IWebSocketConnection socket, String message)
        {
            socket.Send("{\"success\":false,\"error\":\"" + Regex.Replace(message, "[\"\\\\\\x00-\\x1f]", c => string.Format("\\u{0:x4}", (int)c.Value[0])) + "\"}");     //quotes, backslashes and control characters escaped for JSON
        }
    }
}
