/*
 * Runs the shared ModuleTests jobs against CTCP232, whose read chain differs from the IxOx one,
 * and checks its single time-switch read. The constructor wires the static hooks to the base
 * recorders and starts the receive thread.
 */
using System.Net.Sockets;
using MyLib2018;
using Xunit;

public class Tcp232Tests : ModuleTests
{
    public Tcp232Tests() : base(typeof(CTCP232))
    {
        CTCP232._radioIP = "127.0.0.1";
        CTCP232.dlyTimems = 0;
        CTCP232.DisplayMsg = Display;
        CTCP232.ShowdgvDeviceList = mac => List(CTCP232._dicCDviceInfo);
        CTCP232.controlsEnable = CTCP232.ResetControls = flag => { };
        CTCP232.CreateRecThread();
    }

    /// <summary>
    /// Keys in the order their SetGet callbacks are expected to be handed values in a full read;
    /// this chain has no LINKSTAT.
    /// </summary>
    protected override string[] Chain => ("DHCP GATEWAY MASK IP DYNPORT PORT MODEL DNSEN DIPANDDOMAINNAME DPORT NAME WID RESTIM TCPREG USRREG "
        + "THEARTEN THEARTIM THEARTDT UART PACKBYTE PACKLEN UHEARTEN UHEARTIM UHEARTDT").Split(' ');
    protected override UdpClient Udp => CTCP232.udp;
    protected override void Search() { CTCP232.ClearDicCDviceInfo(); CTCP232.RadioAT(); }
    protected override void Read(string mac) => CTCP232.SendGetCmd(mac, "127.0.0.1", "AT+DHCP=?\r\n", enExeStatus.GETDHCPASK);
    protected override void Write(string mac)
    {
        CTCP232._currSelectMac = mac;
        CTCP232.SendSetCmd(mac, "127.0.0.1", enExeStatus.SETDHCPASK, "DHCP", CTCP232.SetGetDHCP);
    }
    protected override void Manual(string mac, string atCmd) { CTCP232._currSelectMac = mac; CTCP232.ManualSendAtCmd(atCmd); }
    protected override string GetStringVal(string recCmd) => CTCP232.GetStringVal(recCmd);

    [Fact]
    public void ReadTimeSw_hands_switch_1_to_its_callback()
    {
        CTCP232._currSelectMac = First;
        CTCP232.ReadTimeSw();
        Assert.Equal(new[] { "TIMESW=1,1,TIMESW" }, ShownUntil("TIMESW"));
        CTCP232.ReadTimeSw("x");
        Assert.Equal(new[] { "TIMESW2=1,3,TIMESW" }, ShownUntil("TIMESW2"));
    }
}
