/*
 * AtDevice: a stand-in for IxOx and TCP232 network modules (devices), to run MyLib2018 without them.
 * It listens on UDP (127.0.0.1:5000 unless given) and answers the AT commands MyLib2018 sends, as one or
 * more modules, each with its own MAC and its own table of parameters. Each datagram is
 * <target MAC>,<host MAC>,<command>\r\n and each answer <own MAC>,<host MAC>,<answer>\r\n, back to the sender.
 * Usage: AtDevice.exe [address] [port] [module MAC ...]   (two modules by default)
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace AtDevice
{
    class Program
    {
        static void Main(string[] args)
        {
            IPAddress address = IPAddress.Parse(args.Length > 0 ? args[0] : "127.0.0.1");
            int port = args.Length > 1 ? int.Parse(args[1]) : 5000;
            string[] macs = args.Length > 2 ? args.Skip(2).ToArray() : new[] { "00:0A:35:00:00:01", "00:0A:35:00:00:02" };
            Dictionary<string, Dictionary<string, string>> modules = new Dictionary<string, Dictionary<string, string>>();
            for (int i = 0; i < macs.Length; i++) // before any setting a value is its key's name, but these
                modules[macs[i]] = new Dictionary<string, string> { { "DHCP", "0" }, { "DYNPORT", "0" }, { "DNSEN", "0" },
                    { "NAME", "Module" + (i + 1) }, { "LINKSTAT", i == 0 ? "3" : "0" } };

            UdpClient udp = new UdpClient(new IPEndPoint(address, port));
            Console.WriteLine("AtDevice: " + macs.Length + " modules on " + address + ":" + port);
            while (true)
            {
                IPEndPoint sender = null;
                string[] fields = Encoding.Default.GetString(udp.Receive(ref sender)).Split(new[] { ',' }, 3);
                if (fields.Length < 3) continue;
                string target = fields[0].Trim('<', '>'), command = fields[2].TrimEnd('\r', '\n');
                foreach (KeyValuePair<string, Dictionary<string, string>> module in modules)
                {
                    if (target != module.Key && !(target == "00:00:00:00:00:00" && command == "AT")) continue;
                    byte[] answer = Encoding.Default.GetBytes("<" + module.Key + ">," + fields[1] + "," + Answer(module.Value, command) + "\r\n");
                    udp.Send(answer, answer.Length, sender);
                }
            }
        }

        // AT+KEY=? asks a value and AT+KEY=value sets it; AT+TIMESW=n,k? asks switch n of kind k and AT+TIMESW=n,k,rest sets it
        static string Answer(Dictionary<string, string> table, string command)
        {
            int equals = command.IndexOf('=');
            if (!command.StartsWith("AT+") || equals < 0) return "OK";
            string key = command.Substring(3, equals - 3), value = command.Substring(equals + 1);
            if (key == "TIMESW")
            {
                string[] parts = value.TrimEnd('?').Split(new[] { ',' }, 3);
                string sw = parts[0] + "," + (parts.Length > 1 ? parts[1] : "");
                if (value.EndsWith("?")) return "+TIMESW:" + sw + "," + (table.TryGetValue(key + sw, out value) ? value : key);
                table[key + sw] = parts.Length > 2 ? parts[2] : "";
                return "OK";
            }
            if (value == "?") return "+" + key + ":" + (table.TryGetValue(key, out value) ? value : key);
            table[key] = value;
            return "OK";
        }
    }
}
