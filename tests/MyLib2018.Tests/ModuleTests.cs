/*
 * Holds the tests that IxOx and TCP232 share, each run once per subclass against a fresh AtDevice
 * process. Each SetGet* field of the tested class gets a callback that returns the value to send
 * when handed null and records "KEY=value" when handed a value. DisplayMsg and ShowdgvDeviceList
 * feed Messages and Listed. The library answers on its own receive thread, so tests poll these
 * through Wait.Until, and ShownUntil clears Shown so that each step checks only its own lines.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using MyLib2018;
using Xunit;

// The jobs that IxOx and TCP232 modules share, run for each class against the module stand-in (stubs/AtDevice)
public abstract class ModuleTests : IDisposable
{
    protected const string First = "00:0A:35:00:00:01", Second = "00:0A:35:00:00:02";
    readonly Process device;
    readonly Type cls;
    readonly List<string> Shown = new List<string>(); // "KEY=value" as each SetGet* callback was given it
    readonly List<string> Messages = new List<string>(); // what DisplayMsg was given
    readonly Dictionary<string, string> Values = new Dictionary<string, string>(); // what the callbacks give to send
    List<string> Listed; // the modules as ShowdgvDeviceList found them

    // Starts the stand-in and hands in a SetGet* callback for each of the class's fields
    protected ModuleTests(Type cls)
    {
        this.cls = cls;
        device = Process.Start(new ProcessStartInfo("mono", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AtDevice.exe"))
        { UseShellExecute = false, RedirectStandardOutput = true });
        device.StandardOutput.ReadLine(); // listening
        foreach (FieldInfo f in cls.GetFields().Where(f => f.Name.StartsWith("SetGet")))
        {
            // The key is the field name after "SetGet", upper-cased: a field SetGetDhcp gives
            // DHCP.
            string key = f.Name.Substring(6).ToUpper();
            Func<string, string> callback = val =>
            {
                // One lock guards both Shown and Values, since the receive thread calls these
                // callbacks while the test reads them.
                lock (Shown)
                {
                    // Handed null, it returns the value set for sending, or "" if there is none; a
                    // value it is handed is kept, so a later null call returns it.
                    if (val == null) return Values.TryGetValue(key, out val) ? val : "";
                    Shown.Add(key + "=" + val);
                    return Values[key] = val;
                }
            };
            // The target is null because the fields are static; CreateDelegate recasts the closure
            // to the field's own delegate type, which must take and return a string.
            f.SetValue(null, Delegate.CreateDelegate(f.FieldType, callback.Target, callback.Method));
        }
    }

    public void Dispose()
    {
        device.Kill();
        device.WaitForExit();
    }

    protected void Display(string msg) { lock (Messages) Messages.Add(msg); }

    protected void List(Dictionary<string, CDeviceInfo> devices)
    {
        // The list is sorted so that the order in which the modules answered does not matter;
        // setting Listed is what the tests wait on.
        Listed = devices.Values.Select(d => d.MAC + " " + d.IP + " " + d.DeviceName + " " + d.LinkStat).OrderBy(s => s).ToList();
    }

    protected string[] ShownNow() { lock (Shown) return Shown.ToArray(); }

    protected string[] MessagesNow() { lock (Messages) return Messages.ToArray(); }

    // Waits until the callback of the chain's last key has been given a value, then takes what was shown
    protected string[] ShownUntil(string lastKey)
    {
        // Fails with the key's name if no such line appears within Wait.Until's default ten
        // seconds.
        Assert.True(Wait.Until(() => ShownNow().Any(s => s.StartsWith(lastKey + "="))), "no " + lastKey + " shown");
        string[] shown = ShownNow();
        lock (Shown) Shown.Clear();
        return shown;
    }

    // A command straight to the module stand-in, as another host would send it
    protected static void Tell(string mac, string command)
    {
        using (UdpClient udp = new UdpClient("127.0.0.1", 5000))
        {
            byte[] datagram = MyConvert.StringToByteArray("<" + mac + ">,<00:00:00:00:00:00>," + command + "\r\n");
            udp.Send(datagram, datagram.Length);
            System.Net.IPEndPoint from = null;
            udp.Receive(ref from); // stored once it answers
        }
    }

    protected abstract string[] Chain { get; }  // the keys of the read chain, in order
    protected abstract UdpClient Udp { get; }
    protected abstract void Search();
    protected abstract void Read(string mac);
    protected abstract void Write(string mac);
    protected abstract void Manual(string mac, string atCmd);
    protected abstract string GetStringVal(string recCmd);

    static string Default(string key, int module)
    {
        switch (key)
        {
            case "DHCP": case "DYNPORT": case "DNSEN": return "0";
            case "LINKSTAT": return module == 1 ? "3" : "0";
            case "NAME": return "Module" + module;
            case "DIPANDDOMAINNAME": return "DIP";
            default: return key;
        }
    }

    [Fact]
    public void Search_lists_every_module_with_its_name_and_link_state_once_all_answered()
    {
        // A datagram too short for a full answer is sent to the library's own socket first; the
        // search is still expected to list both modules.
        byte[] tooShort = MyConvert.StringToByteArray("<00:0A:35>,OK\r\n");
        Udp.Send(tooShort, tooShort.Length, "127.0.0.1", ((System.Net.IPEndPoint)Udp.Client.LocalEndPoint).Port);
        Search();
        Assert.True(Wait.Until(() => Listed != null));
        Assert.Equal(new[] { First + " 127.0.0.1 Module1 在线", Second + " 127.0.0.1 Module2 离线" }, Listed);
    }

    [Fact]
    public void The_receive_thread_goes_on_when_a_callback_throws()
    {
        bool thrown = false; // as a window's control throws when touched from another thread
        Action<bool> fail = flag => { thrown = true; throw new InvalidOperationException(); };
        FieldInfo enable = cls.GetField("controlsEnable");
        enable.SetValue(null, Delegate.CreateDelegate(enable.FieldType, fail.Target, fail.Method));
        Read(First);
        Assert.True(Wait.Until(() => thrown));
        Search();
        Assert.True(Wait.Until(() => Listed != null));
    }

    [Fact]
    public void Read_all_gives_each_callback_its_modules_value_and_asks_DOMAINNAME_when_DNSEN_is_not_0()
    {
        Read(First);
        Assert.Equal(Chain.Select(k => k + "=" + Default(k, 1)), ShownUntil(Chain.Last()));
        Assert.Contains("AT+DIP=?\r\n", MessagesNow());

        Tell(Second, "AT+DNSEN=1");
        Read(Second);
        Assert.Equal(Chain.Select(k => k + "=" + (k == "DNSEN" ? "1" : k == "DIPANDDOMAINNAME" ? "DOMAINNAME" : Default(k, 2))),
            ShownUntil(Chain.Last()));
        Assert.Contains("AT+DOMAINNAME=?\r\n", MessagesNow());
    }

    [Fact]
    public void Write_all_sends_what_the_callbacks_give_then_reads_it_back()
    {
        // DHCP 0 and DYNPORT 0: every value is sent
        foreach (string key in Chain) Values[key] = "A" + key;
        Values["DHCP"] = Values["DYNPORT"] = Values["DNSEN"] = "0";
        Dictionary<string, string> sent = new Dictionary<string, string>(Values);
        Write(Second);
        // The read-back is expected to have no DHCP line and to keep LINKSTAT at Second's 0, not
        // the written value.
        string[] readBack = Chain.Skip(1).Select(k => k + "=" + (k == "LINKSTAT" ? "0" : sent[k])).ToArray();
        Assert.Equal(readBack, ShownUntil(Chain.Last()));

        // DHCP 1 skips GATEWAY, MASK and IP; DYNPORT not 0 skips PORT: the module keeps those
        foreach (string key in Chain) Values[key] = "B" + key;
        Values["DHCP"] = "1";
        Values["DYNPORT"] = "7";
        Values["DNSEN"] = "0";
        Write(Second);
        string[] kept = { "GATEWAY", "MASK", "IP", "PORT" };
        readBack = Chain.Skip(1).Select(k => k + "=" + (k == "LINKSTAT" ? "0" : kept.Contains(k) ? sent[k] : Values[k])).ToArray();
        Assert.Equal(readBack, ShownUntil(Chain.Last()));
        // Messages still hold the first write's commands, which carry A values, so any B value
        // here would come from the second write.
        Assert.DoesNotContain(MessagesNow(), m => m.StartsWith("AT+GATEWAY=B") || m.StartsWith("AT+PORT=B"));
    }

    [Fact]
    public void ManualSendAtCmd_shows_the_modules_answer()
    {
        Manual(Second, "AT+NAME=?\r\n");
        Assert.True(Wait.Until(() => MessagesNow().Any(m => m.EndsWith(",+NAME:Module2\r\n"))));
        Assert.Equal("AT+NAME=?\r\n", MessagesNow()[0]);
    }

    [Fact]
    public void GetStringVal_takes_the_value_between_the_key_and_CR()
    {
        Assert.Equal("192.168.1.7", GetStringVal("<" + First + ">,<00:00:00:00:00:00>,+IP:192.168.1.7\r\n"));
        // A bare OK, a missing ':' after the key, or a missing CR are each expected to give an
        // empty string.
        Assert.Equal("", GetStringVal("<" + First + ">,<00:00:00:00:00:00>,OK\r\n"));
        Assert.Equal("", GetStringVal("<" + First + ">,<00:00:00:00:00:00>,+IP192.168.1.7\r\n"));
        Assert.Equal("", GetStringVal("<" + First + ">,<00:00:00:00:00:00>,+IP:192.168.1.7"));
    }
}
