// The library's example: a caller's part. It finds the IxOx modules that answer on _radioIP (the first
// argument, 127.0.0.1 by default) and reads all parameters of the first one.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using MyLib2018;

class Program
{
    /// <summary>
    /// Every SetGet delegate below reads and writes this one object, and the listing at the end
    /// prints its public fields through reflection.
    /// </summary>
    static readonly CKPParam p = CIxOxCfg.cKPParamGet;
    /// <summary>
    /// Filled by the delegates that Other builds; the listing prints these entries after the fields
    /// of p.
    /// </summary>
    static readonly Dictionary<string, string> others = new Dictionary<string, string>(); // parameters CKPParam has no field for
    /// <summary>
    /// found is set by ShowdgvDeviceList and read is set when a time value arrives; Main blocks on
    /// each one in turn.
    /// </summary>
    static readonly ManualResetEvent found = new ManualResetEvent(false), read = new ManualResetEvent(false);

    // Given a value: keep it (set); given null: give the one kept (get)
    static CIxOxCfg.SetGetDelegate Param(Func<string> get, Action<string> set)
    {
        // A non-null value is stored and handed back, so Param(get,set)("1") stores "1" and
        // returns "1", while a null argument returns get() unchanged.
        return val => { if (val == null) return get(); set(val); return val; };
    }

    static CIxOxCfg.SetGetDelegate Other(string key)
    {
        // A key that was never set reads as "" instead of throwing.
        return Param(() => others.ContainsKey(key) ? others[key] : "", v => others[key] = v);
    }

    static void Main(string[] args)
    {
        CReadNetCard.GetNetworkInterfaceMessage();
        NetCardInfo card = CReadNetCard._nciList.FirstOrDefault(c => c.adapter.GetPhysicalAddress.Length == 12);
        // If no adapter matches, the description is left as it was.
        if (card != null) CIxOxCfg.csni.Description = card.adapter.Description;
        CIxOxCfg._radioIP = args.Length > 0 ? args[0] : "127.0.0.1";

        CIxOxCfg.DisplayMsg = msg => Console.WriteLine(msg.Trim());
        CIxOxCfg.ShowdgvDeviceList = mac =>
        {
            // Lists every known module each time the callback runs, not only the one whose MAC was
            // passed in.
            foreach (CDeviceInfo d in CIxOxCfg._dicCDviceInfo.Values)
                Console.WriteLine("module " + d.MAC + "  " + d.IP + "  " + d.DeviceName + "  " + d.LinkStat);
            found.Set();
        };
        CIxOxCfg.controlsEnable = flag => { };
        CIxOxCfg.ResetControls = flag => { };
        CIxOxCfg.SetGetDHCP = Param(() => p.dhcpEnable, v => p.dhcpEnable = v);
        CIxOxCfg.SetGetGateWay = Param(() => p.gateWay, v => p.gateWay = v);
        CIxOxCfg.SetGetMask = Param(() => p.mask, v => p.mask = v);
        CIxOxCfg.SetGetIP = Param(() => p.ip, v => p.ip = v);
        CIxOxCfg.SetGetDynPort = Param(() => p.dynPort, v => p.dynPort = v);
        CIxOxCfg.SetGetPort = Param(() => p.port, v => p.port = v);
        CIxOxCfg.SetGetModel = Param(() => p.model, v => p.model = v);
        CIxOxCfg.SetGetDNSEN = Param(() => p.dnsen, v => p.dnsen = v);
        // Whether a value goes to p.dip or to p.doMainName depends on p.dnsen at the moment of the
        // call, so the flag's current value decides the field.
        CIxOxCfg.SetGetDIPandDomainName = Param(() => p.dnsen == "0" ? p.dip : p.doMainName, v => { if (p.dnsen == "0") p.dip = v; else p.doMainName = v; });
        CIxOxCfg.SetGetDPort = Param(() => p.dport, v => p.dport = v);
        CIxOxCfg.SetGetLinkStat = Param(() => p.LinkStat, v => p.LinkStat = v);
        CIxOxCfg.SetGetKpkeep = Param(() => p.kpKeep, v => p.kpKeep = v);
        CIxOxCfg.SetGetTcpreg = Param(() => p.tcpReg, v => p.tcpReg = v);
        CIxOxCfg.SetGetUsrreg = Param(() => p.usrReg, v => p.usrReg = v);
        CIxOxCfg.SetGetName = Param(() => p.name, v => p.name = v);
        CIxOxCfg.SetGetHeart = Param(() => p.heart, v => p.heart = v);
        CIxOxCfg.SetGetTHearTDT = Param(() => p.thearTDT, v => p.thearTDT = v);
        CIxOxCfg.SetGetGangCon = Param(() => p.GangCon, v => p.GangCon = v);
        CIxOxCfg.SetGetWID = Other("WID");
        CIxOxCfg.SetGetOCMOD = Other("OCMOD");
        CIxOxCfg.SetGetUART = Other("UART");
        CIxOxCfg.SetGetUARTMod = Other("UARTMOD");
        // Main treats the arrival of a time value as the end of the read, and signalling read here
        // lets the listing start.
        CIxOxCfg.SetGetTime = Param(() => p.time, v => { p.time = v; read.Set(); });

        CIxOxCfg.CreateRecThread();
        CIxOxCfg.RadioAT();
        // After 3 seconds with no ShowdgvDeviceList call, Main gives up.
        if (!found.WaitOne(3000)) { Console.WriteLine("no module answered"); return; }

        // The module is whichever one the dictionary enumerates first.
        CDeviceInfo first = CIxOxCfg._dicCDviceInfo.Values.First();
        CIxOxCfg._currSelectMac = first.MAC;
        CIxOxCfg.SendGetCmd(first.MAC, first.IP, "AT+DHCP=?\r\n", enExeStatus.GETDHCPASK);
        // The wait allows 10 seconds for the time value to arrive.
        if (!read.WaitOne(10000)) { Console.WriteLine("the module stopped answering"); return; }

        Console.WriteLine("parameters of " + first.MAC + ":");
        foreach (var f in typeof(CKPParam).GetFields()) Console.WriteLine("  " + f.Name + " = " + f.GetValue(p));
        foreach (var o in others) Console.WriteLine("  " + o.Key + " = " + o.Value);
    }
}
