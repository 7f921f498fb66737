/**********************************************************
 * Name:		CIxOxCfg
 * Type:		Class
 * Description:
 *		1.读取数据
 *		2.发送数据
 */

using System;
using System.Threading;
using System.Collections.Generic;

namespace MyLib2018
{
	/// <summary>
	/// All members are static and shared between the UI thread and the receive thread. Commands go
	/// out from one UDP socket to port 5000 of _radioIP as "&lt;target MAC&gt;,&lt;local
	/// MAC&gt;,AT..." datagrams. exeStatus records which reply is expected: SendGetCmd, SendSetCmd
	/// and RadioAT set it before sending, and ProssData reads it to handle the reply and send the
	/// next command.
	/// </summary>
	public class CIxOxCfg
	{
		public static int dlyTimems = 250;
		public static int readDkyTimems = 100;

		/// <summary>
		/// Port 0 lets the OS pick a free local port. This one socket sends every command and is
		/// read by ClientRecThread, so replies addressed to that port reach the loop.
		/// </summary>
		public static System.Net.Sockets.UdpClient udp = new System.Net.Sockets.UdpClient(0);
		/// <summary>
		/// Target MAC for the set chain, the time-switch reads and manual sends. The read chain in
		/// ProssData uses the MAC parsed from each reply instead.
		/// </summary>
		public static string _currSelectMac = "";
		/// <summary>
		/// Destination of every command, always on port 5000. It starts as the limited broadcast
		/// address.
		/// </summary>
		public static string _radioIP = "255.255.255.255";
		public static Thread _clientRecThread = null; //5000端口数据接收线程
		/// <summary>
		/// Picks, by Description, the local adapter whose MAC GetLocalMAC puts into the second
		/// &lt;...&gt; field.
		/// </summary>
		public static CSimpleNetInfo csni = new CSimpleNetInfo();
		/// <summary>
		/// The value left by the last send decides how the next reply is treated. RADIO routes
		/// replies to the discovery handlers instead of ProssData.
		/// </summary>
		public static enExeStatus exeStatus = enExeStatus.FREE;
		public static enSoftSystemType softSystemType = enSoftSystemType.UpgradeFirmware433Soft;

		/// <summary>
		/// Filled during discovery by AskRadioAT. The key is the 17-character MAC cut from each
		/// reply, so a device that answers twice is stored once.
		/// </summary>
		public static Dictionary<string, CDeviceInfo> _dicCDviceInfo = new Dictionary<string, CDeviceInfo>();  //Key为Mac地址字符串 
		public static List<CDeviceInfo> listDevice = new List<CDeviceInfo>(); //广播搜到的IxOxCfg设备列表

		/// <summary>
		/// When false, the read chain stops after DPORT, and the set chain jumps from DPORT to
		/// reading settings back from GATEWAY.
		/// </summary>
		public static bool extFlag = true;
		public static bool queryOneFlag = false;
		/// <summary>
		/// Only its name field is written here, by AskGetDeviceName outside RADIO mode.
		/// </summary>
		public static CKPParam cKPParamGet = new CKPParam();
		public static CKPParam cKPParamSet = new CKPParam();

		public static int readAllTimeSwFlag = 0; //0：不读取全部时间开关，1：读取列出为全天开，2：读取列出为全天关， 3：读取列出为计时.

		/// <summary>
		/// 1-based channel whose reply is awaited. ReadTimeSw resets it to 1, and ProssData
		/// advances it up to 16.
		/// </summary>
		public static int timeSwCh = 0; //时间开关当前读取到的序号

		#region  UDP客户端循环接收数据
		/// <summary>
		/// Called by AskGetLinkStat with a MAC once every discovered device has a link state.
		/// </summary>
		public static Showdgv ShowdgvDeviceList = null;
		public static Showdgv DisplayMsg = null; //所有下发命令以及所有返回命令在窗口中显示
		/// <summary>
		/// Each SetGet callback works both ways. Called with null, it returns the UI's current
		/// value for a set command; called with a parsed reply value, it shows that value.
		/// </summary>
		public static SetGetDelegate SetGetGateWay = null;
		public static SetGetDelegate SetGetMask = null;
		public static SetGetDelegate SetGetIP = null;
		public static SetGetDelegate SetGetPort = null;
		public static SetGetDelegate SetGetDHCP = null;
		public static SetGetDelegate SetGetDynPort = null;
		public static SetGetDelegate SetGetModel = null;
		public static SetGetDelegate SetGetDNSEN = null;
		public static SetGetDelegate SetGetDIPandDomainName = null;
		public static SetGetDelegate SetGetDPort = null;
		public static SetGetDelegate SetGetGangCon = null;
		public static SetGetDelegate SetGetKpkeep = null;
		public static SetGetDelegate SetGetLinkStat = null;
		public static SetGetDelegate SetGetName = null;
		public static SetGetDelegate SetGetTcpreg = null;
		public static SetGetDelegate SetGetUsrreg = null;
		public static SetGetDelegate GetTimeSW = null;
		public static SetGetDelegate SetTimeSW = null;
		public static SetGetDelegate GetTimeSW2 = null;
		public static SetGetDelegate SetTimeSW2 = null;
		public static SetGetDelegate SetGetHeart = null;
		public static SetGetDelegate SetGetTHearTDT = null;
		public static SetGetDelegate SetGetTime = null;
		public static SetGetDelegate SetGetOCMOD = null;
		public static SetGetDelegate SetGetUART = null;
		public static SetGetDelegate SetGetUARTMod = null;
		public static SetGetDelegate SetGetWID = null;
		public static SetGetDelegate SetGetTimeSw = null;
		public static SetGetDelegate SetGetTimeSw2 = null;
		public static QueryDelegate QueryTimeSw = null;
		public static QueryDelegate QueryTimeSw2 = null;

		/// <summary>
		/// Both are called without a null check when a DHCP read reply arrives, so they must be
		/// assigned first. Otherwise the exception is swallowed by the receive loop and the read
		/// chain halts.
		/// </summary>
		public static ControlDelegate controlsEnable = null;
		public static ControlDelegate ResetControls = null;

		#region 委托
		public delegate void QueryDelegate();
		public delegate string SetGetDelegate(string val = null); //窗口界面赋值回调函数
		public delegate void ControlDelegate(bool flag = false);


		/// <summary>
		/// 显示或清空 设备列表控件
		/// </summary>
		/// <param name="mac">为null时表示清空控件</param>
		public delegate void Showdgv(string mac);
		#endregion

		/// <summary>
		/// Finds the adapter whose Description matches sni and puts a colon after every two
		/// characters of its address text, e.g. 001A2B3C4D5E becomes 00:1A:2B:3C:4D:5E. The text
		/// needs at least 12 characters. If no adapter matches, the default text is returned.
		/// </summary>
		public static string GetLocalMAC(CSimpleNetInfo sni)
		{
			string localmac = "00:00:00:00:00:00";
			foreach (NetCardInfo nci in CReadNetCard._nciList)
			{
				if (sni.Description == nci.adapter.Description)
				{
					string addr = nci.adapter.GetPhysicalAddress;
					localmac = addr.Substring(0, 2) + ":" + addr.Substring(2, 2) + ":" + addr.Substring(4, 2) + ":" + addr.Substring(6, 2) + ":" + addr.Substring(8, 2) + ":" + addr.Substring(10, 2);
					break;
				}
			}
			return localmac;
		}
		public static void ClearDicCDviceInfo()
		{
			if (_dicCDviceInfo.Count > 0)
			{
				_dicCDviceInfo.Clear();
			}
		}
		/// <summary>
		/// Takes the text after the first ':' that follows the first '+', up to the next '\r'.
		/// Starting at '+' skips the colons inside the two MAC fields. Example:
		/// "&lt;m&gt;,&lt;l&gt;,+TIME:12:30:00\r\n" yields "12:30:00", since later colons stay in
		/// the value. Returns empty if '+', ':' or '\r' is missing.
		/// </summary>
		public static string GetStringVal(string recCmd)
		{
			string val;
			int plusIndex = recCmd.IndexOf('+');
			if (plusIndex < 0) return string.Empty;
			val = recCmd.Substring(plusIndex); //+GATEWAY:DHCP_ON (recCmd数据格式为<xxxxxx>,<xxxxxx>,+GATEWAY:DHCP_ON\r）
			int colonIndex = val.IndexOf(':');
			if (colonIndex < 0) return string.Empty;
			int crIndex = val.IndexOf('\r', colonIndex + 1);
			if (crIndex < 0) return string.Empty;
			val = val.Substring(colonIndex + 1, crIndex - colonIndex - 1); //\r\n
			return val;
		}
		/// <summary>
		/// Starts the receive loop at most once. As a background thread it does not keep the
		/// process alive on exit.
		/// </summary>
		public static void CreateRecThread()
		{
			if (_clientRecThread == null)
			{
				_clientRecThread = new Thread(ClientRecThread);
				_clientRecThread.IsBackground = true;
				_clientRecThread.Start();
			}
		}

		/// <summary>
		/// Blocks on Receive forever, and ep is overwritten with each sender's address. Replies
		/// start with "&lt;MAC&gt;", so characters 1 to 17 are the MAC (six pairs and five colons),
		/// and shorter data is dropped. In RADIO mode an OK reply registers the device and asks for
		/// its name, a NAME reply asks for its link state, and a LINKSTAT reply records it.
		/// </summary>
		public static void ClientRecThread()
		{
			System.Net.IPEndPoint ep = new System.Net.IPEndPoint(System.Net.IPAddress.Any, 0);
			while (true)
			{
				// Any exception, such as a null callback or a malformed reply, is swallowed so the
				// loop keeps receiving. The state machine then stays in its current state.
				try
				{
					string recCmd;
					recCmd = MyConvert.ByteArrayToString(udp.Receive(ref ep));

					if (recCmd == null || recCmd.Length < 18) continue; //不足<MAC地址>长度的数据直接丢弃
					string mac = recCmd.Substring(1, 17);
					if (exeStatus == enExeStatus.RADIO)
					{
						if (recCmd.Contains("OK\r\n"))
						{
							AskRadioAT(recCmd, mac, ep.Address.ToString());
							Thread.Sleep(10);
							GetDeviceName(mac, ep.Address.ToString()); //获取设备命名
						}
						else if (recCmd.Contains("+NAME:"))
						{
							Thread.Sleep(10);
							AskGetDeviceName(recCmd, mac);
						}
						else if (recCmd.Contains("+LINKSTAT:"))
						{
							AskGetLinkStat(recCmd, mac);

						}
					}
					else
					{
						ProssData(mac, ep.Address.ToString(), recCmd);  //根据状态机判断相应命令
					}
				}
				catch (Exception) //接收或处理出错时不退出线程，继续接收
				{
				}
			}
		}
		/// <summary>
		/// Handles one reply by exeStatus, then usually sends the next command, which changes
		/// exeStatus. Reads run DHCP, GATEWAY, MASK, IP, DYNPORT, PORT, MODEL, DNSEN, DIP or
		/// DOMAINNAME, DPORT, then, with extFlag, LINKSTAT through TIME.
		/// </summary>
		public static void ProssData(string mac,string ip,string recCmd)
		{
			switch (exeStatus)
			{
				case enExeStatus.GETDHCPASK:
					// controlsEnable(true) runs only once a DHCP read reply has actually arrived.
					controlsEnable(true);  //刷新成功才设置控件可读
					ResetControls(false);
					AskGetCmd(recCmd, "+DHCP:", SetGetDHCP);
					SendGetCmd(mac, ip, "AT+GATEWAY=?\r\n", enExeStatus.GETGATEWAYASK);
					break;
				case enExeStatus.GETGATEWAYASK:
					AskGetCmd(recCmd, "+GATEWAY:", SetGetGateWay);
					SendGetCmd(mac, ip, "AT+MASK=?\r\n", enExeStatus.GETMASKASK);
					break;
				case enExeStatus.GETMASKASK:
					AskGetCmd(recCmd, "+MASK:", SetGetMask);
					SendGetCmd(mac, ip, "AT+IP=?\r\n", enExeStatus.GETIPASK);
					break;
				case enExeStatus.GETIPASK:
					AskGetCmd(recCmd, "+IP:", SetGetIP);
					SendGetCmd(mac, ip, "AT+DYNPORT=?\r\n", enExeStatus.GETDYNPORTASK);
					break;
				case enExeStatus.GETDYNPORTASK:
					AskGetCmd(recCmd, "+DYNPORT:", SetGetDynPort);
					SendGetCmd(mac, ip, "AT+PORT=?\r\n", enExeStatus.GETPORTASK);
					break;
				case enExeStatus.GETPORTASK:
					AskGetCmd(recCmd, "+PORT:", SetGetPort);
					SendGetCmd(mac, ip, "AT+MODEL=?\r\n", enExeStatus.GETMODELASK);
					break;
				case enExeStatus.GETMODELASK:
					AskGetCmd(recCmd, "+MODEL:", SetGetModel);
					SendGetCmd(mac, ip, "AT+DNSEN=?\r\n", enExeStatus.GETDNSENASK);
					break;
				case enExeStatus.GETDNSENASK:
					AskGetCmd(recCmd, "+DNSEN:", SetGetDNSEN);
					// DNSEN "0" asks for DIP and any other value asks for DOMAINNAME. Both wait in
					// GETDIPASK, where the UI's DNSEN value, just shown, picks which prefix to
					// accept.
					if (SetGetDNSEN(null) == "0") SendGetCmd(mac, ip, "AT+DIP=?\r\n", enExeStatus.GETDIPASK);
					else SendGetCmd(mac, ip, "AT+DOMAINNAME=?\r\n", enExeStatus.GETDIPASK);
					break;
				case enExeStatus.GETDIPASK:
					if (SetGetDNSEN(null) == "0") AskGetCmd(recCmd, "+DIP:", SetGetDIPandDomainName);
					else AskGetCmd(recCmd, "+DOMAINNAME:", SetGetDIPandDomainName);
					SendGetCmd(mac, ip, "AT+DPORT=?\r\n", enExeStatus.GETDPORTASK);
					break;
				case enExeStatus.GETDPORTASK:
					AskGetCmd(recCmd, "+DPORT:", SetGetDPort);
					// Without extFlag no command follows, so the read ends here.
					if (extFlag) SendGetCmd(mac, ip, "AT+LINKSTAT=?\r\n", enExeStatus.GETLINKSTATASK);
					break;
				case enExeStatus.GETLINKSTATASK:
					AskGetCmd(recCmd, "+LINKSTAT:", SetGetLinkStat);
					SendGetCmd(mac, ip, "AT+KPKEEP=?\r\n", enExeStatus.GETKPKEEPASK);
					break;
				case enExeStatus.GETKPKEEPASK:
					AskGetCmd(recCmd, "+KPKEEP:", SetGetKpkeep);
					SendGetCmd(mac, ip, "AT+TCPREG=?\r\n", enExeStatus.GETTCPREGASK);
					break;
				case enExeStatus.GETTCPREGASK:
					AskGetCmd(recCmd, "+TCPREG:", SetGetTcpreg);
					SendGetCmd(mac, ip, "AT+USRREG=?\r\n", enExeStatus.GETUSRREGASK);
					break;
				case enExeStatus.GETUSRREGASK:
					AskGetCmd(recCmd, "+USRREG:", SetGetUsrreg);
					SendGetCmd(mac, ip, "AT+NAME=?\r\n", enExeStatus.GETNAMEASK);
					break;
				case enExeStatus.GETNAMEASK:
					AskGetCmd(recCmd, "+NAME:", SetGetName);
					SendGetCmd(mac, ip, "AT+WID=?\r\n", enExeStatus.GETWIDASK);
					break;
				case enExeStatus.GETWIDASK:
					AskGetCmd(recCmd, "+WID:", SetGetWID);
					SendGetCmd(mac, ip, "AT+HEART=?\r\n", enExeStatus.GETHEARTASK);
					break;
				case enExeStatus.GETHEARTASK:
					AskGetCmd(recCmd, "+HEART:", SetGetHeart);
					SendGetCmd(mac, ip, "AT+THEARTDT=?\r\n", enExeStatus.GETTHEARTDTASK);
					break;
				case enExeStatus.GETTHEARTDTASK:
					AskGetCmd(recCmd, "+THEARTDT:", SetGetTHearTDT);
					SendGetCmd(mac, ip, "AT+GANGCON=?\r\n", enExeStatus.GETGANGCONASK);
					break;
				case enExeStatus.GETGANGCONASK:
					AskGetCmd(recCmd, "+GANGCON:", SetGetGangCon);
					SendGetCmd(mac, ip, "AT+OCMOD=?\r\n", enExeStatus.GETOCMODASK);
					break;
				case enExeStatus.GETOCMODASK:
					AskGetCmd(recCmd, "+OCMOD:", SetGetOCMOD);
					SendGetCmd(mac, ip, "AT+UART=?\r\n", enExeStatus.GETUARTASK);
					break;
				// With flag 1, replies for channels 1 to 15 each request the next channel, and the
				// request for 16 clears the flag, so reading stops after 16. With flag 3, the
				// reply for 16 pushes timeSwCh to 17, resets it to 1 and switches to ",3?" reads.
				// Any other flag stops after one reply.
				case enExeStatus.GETTIMESWASK:
					AskGetCmd(recCmd, "+TIMESW:", SetGetTimeSw);
					if (readAllTimeSwFlag == 1) //只读取定时关
                    {
						++timeSwCh;
						SendGetCmd(CIxOxCfg._currSelectMac, CIxOxCfg._radioIP, "AT+TIMESW=" + timeSwCh.ToString() + ",1?\r\n", enExeStatus.GETTIMESWASK);
						if (timeSwCh < 16) break;
						readAllTimeSwFlag = 0;
					}
					else if(readAllTimeSwFlag == 3) //只读取计时开关
                    {
						++timeSwCh;
						if(timeSwCh > 16) //定时开读完之后，再读计时开
                        {
							timeSwCh = 1;
							SendGetCmd(CIxOxCfg._currSelectMac, CIxOxCfg._radioIP, "AT+TIMESW=" + timeSwCh.ToString() + ",3?\r\n", enExeStatus.GETTIMESW2ASK);
						}
						else
                        {
							SendGetCmd(CIxOxCfg._currSelectMac, CIxOxCfg._radioIP, "AT+TIMESW=" + timeSwCh.ToString() + ",1?\r\n", enExeStatus.GETTIMESWASK);
						}
					}
					break;
				// Any non-zero flag keeps reading ",3?" channels. The reply for 16 takes timeSwCh
				// to 17 and clears the flag.
				case enExeStatus.GETTIMESW2ASK:
					AskGetCmd(recCmd, "+TIMESW:", SetGetTimeSw2);
					if(readAllTimeSwFlag != 0) //读取计时开关
                    {
						++timeSwCh;
						if (timeSwCh > 16) //计时开读完
						{
							readAllTimeSwFlag = 0;
						}
						else
						{
							SendGetCmd(CIxOxCfg._currSelectMac, CIxOxCfg._radioIP, "AT+TIMESW=" + timeSwCh.ToString() + ",3?\r\n", enExeStatus.GETTIMESW2ASK);
						}
					}
					break;
				case enExeStatus.GETUARTASK:
					AskGetCmd(recCmd, "+UART:", SetGetUART);
					SendGetCmd(mac, ip, "AT+UARTMOD=?\r\n", enExeStatus.GETUARTMODASK);
					break;
				case enExeStatus.GETUARTMODASK:
					if (recCmd.Contains("+USARTMOD:")) AskGetCmd(recCmd, "+USARTMOD:", SetGetUARTMod); //MQTT121的返回需要特殊处理
					else AskGetCmd(recCmd, "+UARTMOD:", SetGetUARTMod);
					SendGetCmd(mac, ip, "AT+TIME=?\r\n", enExeStatus.GETTIMEASK);
					break;
				// TIME is the last read, so nothing more is sent.
				case enExeStatus.GETTIMEASK:
					AskGetCmd(recCmd, "+TIME:", SetGetTime);
					break;
				//下发参数处理
				case enExeStatus.SETDHCPASK:
					// Each set step echoes the acknowledgement, waits dlyTimems (250 ms unless
					// changed) and sends the next setting. DHCP "0" sends GATEWAY, MASK and IP;
					// any other value skips straight to DYNPORT.
					AskSendSetCmd(recCmd);
					Thread.Sleep(dlyTimems);
					if (SetGetDHCP(null) == "0") SendSetCmd(_currSelectMac, _radioIP, enExeStatus.SETGATEWAYASK, "GATEWAY", SetGetGateWay);
					else SendSetCmd(_currSelectMac, _radioIP, enExeStatus.SETDYNPORTASK, "DYNPORT", SetGetDynPort);
					break;
				case enExeStatus.SETGATEWAYASK:
					AskSendSetCmd(recCmd);
					Thread.Sleep(dlyTimems);
					SendSetCmd(_currSelectMac, _radioIP, enExeStatus.SETMASKASK, "MASK", SetGetMask);
					break;
				case enExeStatus.SETMASKASK:
					AskSendSetCmd(recCmd);
					Thread.Sleep(dlyTimems);
					SendSetCmd(_currSelectMac, _radioIP, enExeStatus.SETIPASK, "IP", SetGetIP);
					break;
				case enExeStatus.SETIPASK:
					AskSendSetCmd(recCmd);
					Thread.Sleep(dlyTimems);
					SendSetCmd(_currSelectMac, _radioIP, enExeStatus.SETDYNPORTASK, "DYNPORT", SetGetDynPort);
					break;
				case enExeStatus.SETDYNPORTASK:
					AskSendSetCmd(recCmd);
					Thread.Sleep(dlyTimems);
					// DYNPORT "0" also sends PORT; otherwise PORT is skipped and MODEL follows.
					if (SetGetDynPort(null) == "0") SendSetCmd(_currSelectMac, _radioIP, enExeStatus.SETPORTASK, "PORT", SetGetPort);
					else SendSetCmd(_currSelectMac, _radioIP, enExeStatus.SETMODELASK, "MODEL", SetGetModel);
					break;
				case enExeStatus.SETPORTASK:
					AskSendSetCmd(recCmd);
					Thread.Sleep(dlyTimems);
					SendSetCmd(_currSelectMac, _radioIP, enExeStatus.SETMODELASK, "MODEL", SetGetModel);
					break;
				case enExeStatus.SETMODELASK:
					AskSendSetCmd(recCmd);
					Thread.Sleep(dlyTimems);
					SendSetCmd(_currSelectMac, _radioIP, enExeStatus.SETDNSENASK, "DNSEN", SetGetDNSEN);
					break;
				case enExeStatus.SETDNSENASK:
					AskSendSetCmd(recCmd);
					Thread.Sleep(dlyTimems);
					if (SetGetDNSEN(null) == "0") SendSetCmd(_currSelectMac, _radioIP, enExeStatus.SETDIPASK, "DIP", SetGetDIPandDomainName);
					else SendSetCmd(_currSelectMac, _radioIP, enExeStatus.SETDOMAINNAMEASK, "DOMAINNAME", SetGetDIPandDomainName);
					break;
				case enExeStatus.SETDIPASK:
				case enExeStatus.SETDOMAINNAMEASK:
					AskSendSetCmd(recCmd);
					Thread.Sleep(dlyTimems);
					SendSetCmd(_currSelectMac, _radioIP, enExeStatus.SETDPORTASK, "DPORT", SetGetDPort);
					break;
				case enExeStatus.SETDPORTASK:
					AskSendSetCmd(recCmd);
					// Without extFlag the set ends at DPORT, and settings are read back starting
					// at GATEWAY, not DHCP.
					if (extFlag)
					{
						Thread.Sleep(dlyTimems);
						SendSetCmd(_currSelectMac, _radioIP, enExeStatus.SETKPKEEPASK, "KPKEEP", SetGetKpkeep);
					}
					else
					{
						SendGetCmd(_currSelectMac, _radioIP, "AT+GATEWAY=?\r\n", enExeStatus.GETGATEWAYASK);
					}
					break;
				case enExeStatus.SETKPKEEPASK:
					AskSendSetCmd(recCmd);
					Thread.Sleep(dlyTimems);
					SendSetCmd(_currSelectMac, _radioIP, enExeStatus.SETTCPREGASK, "TCPREG", SetGetTcpreg);
					break;
				case enExeStatus.SETTCPREGASK:
					AskSendSetCmd(recCmd);
					Thread.Sleep(dlyTimems);
					SendSetCmd(_currSelectMac, _radioIP, enExeStatus.SETUSRREGASK, "USRREG", SetGetUsrreg);
					break;
				case enExeStatus.SETUSRREGASK:
					AskSendSetCmd(recCmd);
					Thread.Sleep(dlyTimems);
					SendSetCmd(_currSelectMac, _radioIP, enExeStatus.SETNAMEASK, "NAME", SetGetName);
					break;
				case enExeStatus.SETNAMEASK:
					AskSendSetCmd(recCmd);
					Thread.Sleep(dlyTimems);
					SendSetCmd(_currSelectMac, _radioIP, enExeStatus.SETWIDASK, "WID", SetGetWID);
					break;
				case enExeStatus.SETWIDASK:
					AskSendSetCmd(recCmd);
					Thread.Sleep(dlyTimems);
					SendSetCmd(_currSelectMac, _radioIP, enExeStatus.SETHEARTASK, "HEART", SetGetHeart);
					break;
				case enExeStatus.SETHEARTASK:
					AskSendSetCmd(recCmd);
					Thread.Sleep(dlyTimems);
					SendSetCmd(_currSelectMac, _radioIP, enExeStatus.SETTHEARTDTASK, "THEARTDT", SetGetTHearTDT);
					break;
				case enExeStatus.SETTHEARTDTASK:
					AskSendSetCmd(recCmd);
					Thread.Sleep(dlyTimems);
					SendSetCmd(_currSelectMac, _radioIP, enExeStatus.SETGANGCONASK, "GANGCON", SetGetGangCon);
					break;
				case enExeStatus.SETGANGCONASK:
					AskSendSetCmd(recCmd);
					Thread.Sleep(dlyTimems);
					SendSetCmd(_currSelectMac, _radioIP, enExeStatus.SETOCMODASK, "OCMOD", SetGetOCMOD);
					break;
				case enExeStatus.SETOCMODASK:
					AskSendSetCmd(recCmd);
					Thread.Sleep(dlyTimems);
					SendSetCmd(_currSelectMac, _radioIP, enExeStatus.SETUARTASK, "UART", SetGetUART);
					break;
				case enExeStatus.SETUARTASK:
					AskSendSetCmd(recCmd);
					Thread.Sleep(dlyTimems);
					SendSetCmd(_currSelectMac, _radioIP, enExeStatus.SETUARTMODASK, "UARTMOD", SetGetUARTMod);
					break;
				case enExeStatus.SETUARTMODASK:
					AskSendSetCmd(recCmd);
					Thread.Sleep(dlyTimems);
					SendSetCmd(_currSelectMac, _radioIP, enExeStatus.SETTIMEASK, "TIME", SetGetTime);
					break;
				case enExeStatus.SETTIMEASK:
					AskSendSetCmd(recCmd);
					// After the last setting, reading back from GATEWAY refills the UI from the
					// device's replies.
					SendGetCmd(_currSelectMac, _radioIP, "AT+GATEWAY=?\r\n", enExeStatus.GETGATEWAYASK);
					break;
				// A time-switch set is one command, so only the echo remains.
				case enExeStatus.SETTIMESWASK:
					AskSendSetCmd(recCmd);
					break;
				case enExeStatus.SETTIMESW2ASK:
					AskSendSetCmd(recCmd);
					break;
				case enExeStatus.DEFAULTASK:
				case enExeStatus.RSTASK:
				case enExeStatus.MANUALSENDASK:
					AskSendSetCmd(recCmd);
					// After restoring defaults, waits 2 s before re-reading everything from DHCP.
					// Reset and manual replies are only echoed.
					if (exeStatus == enExeStatus.DEFAULTASK)
					{
						Thread.Sleep(2000);
						SendGetCmd(_currSelectMac, _radioIP, "AT+DHCP=?\r\n", enExeStatus.GETDHCPASK);
					}
					break;
				default:
					break;
			}
		}
		#region RadioAT相关
		/// <summary>
		/// RadioAt响应函数
		/// </summary>
		public static void RadioAT()
		{
			// RADIO is set before sending, so every OK reply goes to AskRadioAT. Entries already
			// in _dicCDviceInfo are kept.
			System.Net.IPEndPoint ep = new System.Net.IPEndPoint(System.Net.IPAddress.Parse(_radioIP), 5000);

			exeStatus = enExeStatus.RADIO;
			byte[] tosend = MyConvert.StringToByteArray("<00:00:00:00:00:00>,<" + CIxOxCfg.GetLocalMAC(csni) + ">,AT\r\n");
			udp.Send(tosend, tosend.Length, ep);
		}
		/// <summary>
		/// 读取时间开关
		/// </summary>
		/// <param name="atCmd">为null表示读取定时开命令，非null为读取计时开命令（意义任意）</param>
		public static void ReadTimeSw(string atCmd = null)
		{
			// Always restarts at channel 1. The ",1?" form expects replies in GETTIMESWASK and the
			// ",3?" form in GETTIMESW2ASK, where readAllTimeSwFlag decides whether reading
			// continues.
			timeSwCh = 1; //全部从第一个时间开关开始读
			if (atCmd == null) SendGetCmd(_currSelectMac, _radioIP, "AT+TIMESW=" + timeSwCh.ToString() + ",1?\r\n", enExeStatus.GETTIMESWASK);
			else SendGetCmd(_currSelectMac, _radioIP, "AT+TIMESW=" + timeSwCh.ToString() + ",3?\r\n", enExeStatus.GETTIMESW2ASK);
		}
		/// <summary>
		/// Radio AT命令返回函数
		/// </summary>
		/// <param name="recCmd"></param>
		/// <param name="mac"></param>
		/// <param name="ip"></param>
		public static void AskRadioAT(string recCmd, string mac, string ip)
		{
			// Only the first reply from a MAC is stored, so later ones keep the original IP.
			// Version and name start as a space.
			if (recCmd.Contains("OK\r\n"))
			{
				CDeviceInfo cDevice = new CDeviceInfo();
				cDevice.MAC = mac;
				cDevice.IP = ip;
				cDevice.Ver = " ";
				cDevice.DeviceName = " ";
				if (!_dicCDviceInfo.ContainsKey(mac))
				{
					_dicCDviceInfo.Add(mac, cDevice); //Key为Mac地址字符串，Mac地址唯一，故以此判定不包含为重复
				}
			}
		}

		/// <summary>
		/// 获取设备命名
		/// </summary>
		/// <param name="mac"></param>
		/// <param name="ip"></param>
		public static void GetDeviceName(string mac,string ip)
		{
			// Leaves exeStatus as RADIO and does not echo, so the name reply reaches
			// AskGetDeviceName through the discovery branch.
			System.Net.IPEndPoint ep = new System.Net.IPEndPoint(System.Net.IPAddress.Parse(_radioIP), 5000);

			byte[] tosend = MyConvert.StringToByteArray("<" + mac + ">,<" + CIxOxCfg.GetLocalMAC(csni) + ">,AT+NAME=?\r\n");
			udp.Send(tosend, tosend.Length, ep);
		}
		public static void AskGetDeviceName(string recCmd,string mac)
		{
			// Only known MACs are updated. Each name reply triggers a LINKSTAT query sent with
			// RADIO state, so it is not echoed and its reply goes to AskGetLinkStat.
			if(exeStatus == enExeStatus.RADIO)
			{
				CDeviceInfo nameInfo;
				if (_dicCDviceInfo.TryGetValue(mac, out nameInfo))
				{
					nameInfo.DeviceName = GetStringVal(recCmd); // Name值
					SendGetCmd(mac, _radioIP, "AT+LINKSTAT=?\r\n", enExeStatus.RADIO); //获取LINKSTAT状态
				}
			}
			else
			{
				// Outside discovery, the name goes to cKPParamGet and to the UI.
				if (recCmd.Contains("+NAME:"))
				{
					cKPParamGet.name = CIxOxCfg.GetStringVal(recCmd);
					SetGetName(cKPParamGet.name);
				}
			}			
		}
		public static void AskGetLinkStat(string recCmd, string mac)
		{
			CDeviceInfo linkInfo;
			if (!_dicCDviceInfo.TryGetValue(mac, out linkInfo)) return;
			linkInfo.linkStat = GetStringVal(recCmd); // LINKSTAT值
			int i=0;
			// Refreshes only when every stored device has a link state: the loop returns at the
			// first null, and reaching the last entry means none was null. With three devices,
			// replies from two change nothing; the third triggers the refresh, and any later
			// LINKSTAT reply refreshes again.
			foreach(CDeviceInfo dvcInfo in _dicCDviceInfo.Values)
			{
				i++;
				if(dvcInfo.linkStat == null) //如果某个设备还没有更新LinkStat状态值则直接return掉
                {
					return;
                }
				if(i == _dicCDviceInfo.Count) //循环到最后一个时
                {
					ShowdgvDeviceList(mac); //显示dgvDeviceList设备列表
				}
			}
		}
		#endregion

		/// <summary>
		/// atCmd is sent as given, so it needs its own \r\n. The reply is only echoed, via the
		/// MANUALSENDASK case.
		/// </summary>
		public static void ManualSendAtCmd(string atCmd)
		{
			SendGetCmd(_currSelectMac, _radioIP, atCmd, enExeStatus.MANUALSENDASK);
		}
		#region 获取配置参数函数
		/// <summary>
		/// CIxOx配置参数查询请求函数
		/// </summary>
		/// <param name="mac">MAC地址</param>
		/// <param name="ip">IP地址</param>
		/// <param name="atCmd">待发送AT命令</param>
		/// <param name="stat">当前状态</param>
		public static void SendGetCmd(string mac, string ip, string atCmd, enExeStatus stat)
		{

			// Setting exeStatus before the send means the reply is handled in the new state. RADIO
			// suppresses the echo shown for all other queries.
			System.Net.IPEndPoint ep = new System.Net.IPEndPoint(System.Net.IPAddress.Parse(_radioIP), 5000);

			byte[] tosend = MyConvert.StringToByteArray("<" + mac + ">,<" + CIxOxCfg.GetLocalMAC(csni) + ">," + atCmd);
			CIxOxCfg.exeStatus = stat;
			if(stat != enExeStatus.RADIO)
            {
				if (CIxOxCfg.DisplayMsg != null) CIxOxCfg.DisplayMsg(atCmd);
            }
			CIxOxCfg.udp.Send(tosend, tosend.Length, ep);
		}
		/// <summary>
		/// CIxOxCfg配置参数查询相应函数
		/// </summary>
		/// <param name="recCmd">返回数据</param>
		/// <param name="JudgeStr">判断字符</param>
		/// <param name="showDisplay">CIxOxCfg设置窗口回调函数指针</param>
		public static void AskGetCmd(string recCmd, string JudgeStr, CIxOxCfg.SetGetDelegate showDisplay)
		{
			//当前通过端口返回的字符清除<xxxxxx>,<xxxxxx>,去掉后的字符串
			if (CIxOxCfg.DisplayMsg != null) CIxOxCfg.DisplayMsg("      " + recCmd.Substring(recCmd.IndexOf(',') + 1, recCmd.Length - (recCmd.IndexOf(',') + 1))); //去<，>
			// The echo drops everything up to the first comma: "<A>,<B>,+IP:x\r\n" shows as
			// "<B>,+IP:x\r\n". The callback gets a value only if JudgeStr is present, so any other
			// reply is echoed but leaves the UI unchanged.
			if (recCmd.Contains(JudgeStr))
			{
				string val = CIxOxCfg.GetStringVal(recCmd);
				if (showDisplay != null) showDisplay(val);
			}
		}
		#endregion

		#region 参数配置函数
		/// <summary>
		/// CIxOx配置设置函数
		/// </summary>
		/// <param name="mac">MAC地址</param>
		/// <param name="ip">IP地址</param>
		/// <param name="stat">当前状态</param>
		/// <param name="atCmd">待发送AT命令</param>
		/// <param name="getParam">返回JSON包含有待下发值的类指针</param> 
		public static void SendSetCmd(string mac, string ip, enExeStatus stat, string atCmd, CIxOxCfg.SetGetDelegate getParam)
		{
			// The value comes from getParam(null), so SendSetCmd(..., "IP", SetGetIP) sends
			// "AT+IP=" plus the IP currently in the UI. DisplayMsg must be assigned, because it is
			// called without a check.
			CIxOxCfg.exeStatus = stat;
			System.Net.IPEndPoint ep = new System.Net.IPEndPoint(System.Net.IPAddress.Parse(_radioIP), 5000);
			//1 2018-11-26修改，将接收地址全域广播改为定向广播

			string strTmp = "<" + mac + ">,<" + CIxOxCfg.GetLocalMAC(csni) + ">,AT+" + atCmd + "=" + getParam(null) + "\r\n";
			byte[] tosend = MyConvert.StringToByteArray(strTmp);
			CIxOxCfg.DisplayMsg(strTmp.Substring(strTmp.IndexOf('T') - 1, strTmp.Length - (strTmp.IndexOf('T') - 1))); //从<，>后面的T开始显示，不在显示<，>
			CIxOxCfg.udp.Send(tosend, tosend.Length, ep);
		}
		/// <summary>
		/// 重载函数，增加action作参数，因为时间开（2个），时间开关设置命令语句内容不同
		/// </summary>
		/// <param name="mac">mac地址</param>
		/// <param name="ip">ip地址</param>
		/// <param name="stat">当前状态</param>
		/// <param name="atCmd">待发送AT命令</param>
		/// <param name="getParam">返回JSON包含有待下发值的类指针</param>
		/// <param name="action">命令参数可不填</param>
		public static void SendSetCmd(string mac, string ip, enExeStatus stat, string atCmd, CIxOxCfg.SetGetDelegate getParam, string action = null)
		{
			// Passes action to getParam, so one callback can return different values.
			// Five-argument calls, as in ProssData, bind to the overload above, because C# prefers
			// a candidate that needs no default argument.
			CIxOxCfg.exeStatus = stat;
			System.Net.IPEndPoint ep = new System.Net.IPEndPoint(System.Net.IPAddress.Parse(_radioIP), 5000);
			//1 2018-11-26修改，将接收地址全域广播改为定向广播

			string strTmp = "<" + mac + ">,<" + CIxOxCfg.GetLocalMAC(csni) + ">,AT+" + atCmd + "=" + getParam(action) + "\r\n";
			byte[] tosend = MyConvert.StringToByteArray(strTmp);
			CIxOxCfg.DisplayMsg(strTmp.Substring(strTmp.IndexOf('T') - 1, strTmp.Length - (strTmp.IndexOf('T') - 1))); //从<，>后面的T开始显示，不在显示<，>
			CIxOxCfg.udp.Send(tosend, tosend.Length, ep);
		}
		/// <summary>
		/// 配置下发成功响应函数
		/// </summary>
		/// <param name="recCmd"></param>
		public static void AskSendSetCmd(string recCmd)
		{
			// The content of the reply is not checked, so the set chain moves on whatever the
			// device answered.
			CIxOxCfg.DisplayMsg("      " + recCmd.Substring(recCmd.IndexOf(',') + 1, recCmd.Length - (recCmd.IndexOf(',') + 1))); //去<，>
		}
		#endregion
		#endregion
	}
}
