using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using MyLib2018;
using Xunit;

public class IxOxTests : ModuleTests
{
    public IxOxTests() : base(typeof(CIxOxCfg))
    {
        CIxOxCfg._radioIP = "127.0.0.1";
        CIxOxCfg.dlyTimems = 0;
        CIxOxCfg.DisplayMsg = Display;
        CIxOxCfg.ShowdgvDeviceList = mac => List(CIxOxCfg._dicCDviceInfo);
        CIxOxCfg.controlsEnable = CIxOxCfg.ResetControls = flag => { };
        CIxOxCfg.readAllTimeSwFlag = 0;
        CIxOxCfg.CreateRecThread();
    }

    /// <summary>
    /// Keys in the order their SetGet callbacks are expected to be handed values during one full
    /// read.
    /// </summary>
    protected override string[] Chain => ("DHCP GATEWAY MASK IP DYNPORT PORT MODEL DNSEN DIPANDDOMAINNAME DPORT LINKSTAT KPKEEP TCPREG USRREG "
        + "NAME WID HEART THEARTDT GANGCON OCMOD UART UARTMOD TIME").Split(' ');
    protected override UdpClient Udp => CIxOxCfg.udp;
    protected override void Search() { CIxOxCfg.ClearDicCDviceInfo(); CIxOxCfg.RadioAT(); }
    protected override void Read(string mac) => CIxOxCfg.SendGetCmd(mac, "127.0.0.1", "AT+DHCP=?\r\n", enExeStatus.GETDHCPASK);
    protected override void Write(string mac)
    {
        CIxOxCfg._currSelectMac = mac;
        CIxOxCfg.SendSetCmd(mac, "127.0.0.1", enExeStatus.SETDHCPASK, "DHCP", CIxOxCfg.SetGetDHCP);
    }
    protected override void Manual(string mac, string atCmd) { CIxOxCfg._currSelectMac = mac; CIxOxCfg.ManualSendAtCmd(atCmd); }
    protected override string GetStringVal(string recCmd) => CIxOxCfg.GetStringVal(recCmd);

    [Fact]
    public void An_answer_under_DEFAULTASK_reads_all_parameters_again()
    {
        CIxOxCfg._currSelectMac = First;
        CIxOxCfg.SendGetCmd(First, "127.0.0.1", "AT+DEFAULT\r\n", enExeStatus.DEFAULTASK);
        Assert.Equal("DHCP=0", ShownUntil("TIME")[0]);
    }

    [Fact]
    public void Time_switches_are_set_through_the_callback_and_read_one_or_all()
    {
        CIxOxCfg._currSelectMac = First;
        string handed = null;
        CIxOxCfg.SendSetCmd(First, "127.0.0.1", enExeStatus.SETTIMESWASK, "TIMESW", val => { handed = val; return "1,1,0800-1700"; }, "on");
        Assert.True(Wait.Until(() => MessagesNow().Any(m => m.EndsWith(",OK\r\n"))));
        Assert.Equal("on", handed);

        CIxOxCfg.ReadTimeSw();   // flag 0: switch 1 only
        Assert.Equal(new[] { "TIMESW=1,1,0800-1700" }, ShownUntil("TIMESW"));
        CIxOxCfg.ReadTimeSw("any");
        Assert.Equal(new[] { "TIMESW2=1,3,TIMESW" }, ShownUntil("TIMESW2"));

        // Of kind 1, only switch 1 holds a written value; every other switch answers with the key
        // name.
        IEnumerable<string> kind1 = new[] { "TIMESW=1,1,0800-1700" }.Concat(Enumerable.Range(2, 15).Select(n => "TIMESW=" + n + ",1,TIMESW"));
        IEnumerable<string> kind3 = Enumerable.Range(1, 16).Select(n => "TIMESW2=" + n + ",3,TIMESW");
        CIxOxCfg.readAllTimeSwFlag = 1;
        CIxOxCfg.ReadTimeSw();
        Assert.True(Wait.Until(() => ShownNow().Length == 16));
        System.Threading.Thread.Sleep(100); // the 16th answer is handled
        CIxOxCfg.readAllTimeSwFlag = 3;
        CIxOxCfg.ReadTimeSw();
        // Flag 3 is expected to read kind 1 and then kind 3: the 16 lines from flag 1 plus 32 more
        // make 48.
        Assert.True(Wait.Until(() => ShownNow().Length == 48));
        System.Threading.Thread.Sleep(300); // nothing read past the 16th
        Assert.Equal(kind1.Concat(kind1).Concat(kind3), ShownNow());
        Assert.Equal(0, CIxOxCfg.readAllTimeSwFlag);
    }
}
