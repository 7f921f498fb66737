/*
 * Configures networked devices over UDP with AT commands framed as "<target MAC>,<local
 * MAC>,AT...". Every frame goes from one shared UdpClient to _radioIP on port 5000. A single
 * background thread receives the replies and dispatches them by the shared exeStatus. In RADIO
 * state the replies build the _dicCDviceInfo device list through a search, a name query and a
 * link-status query; in every other state ProssData treats a reply as the answer to the last
 * command. Each sender sets exeStatus before sending, so reads and writes run as chains in which
 * each reply triggers the next command. Values pass to and from the UI through static delegate
 * fields that the caller assigns.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Net;
using System.Threading;
using System.Net.NetworkInformation;
using Microsoft.Win32;


namespace MyLib2018
{
   public  class CTCP232
    {
        
        /// <summary>
        /// Pause in milliseconds between one set command's acknowledgement and the next send in
        /// ProssData's write chain.
        /// </summary>
        static public int dlyTimems = 250;
        static public int readDkyTimems = 100;

        //定义一个Udp对象

        public static UdpClient udp = new UdpClient(0);

        /// <summary>
        /// Target device MAC for the write chain, the time-switch reads and manual commands; read
        /// chains take the MAC from each reply instead.
        /// </summary>
        public static string _currSelectMac = "";
        /// <summary>
        /// Defaults to the limited broadcast address; every send in this class goes to this address
        /// on port 5000.
        /// </summary>
        public static string _radioIP = "255.255.255.255";//目标设备的IP

        
        static public Thread _clientRecThread = null;

        /// <summary>
        /// The adapter chosen for sending; GetLocalMAC uses its Description to find the local MAC
        /// that goes into every frame.
        /// </summary>
        static public CSimpleNetInfo csni = new CSimpleNetInfo();

        public delegate void Showdgv(string mac);
        /// <summary>
        /// Used both ways: ProssData passes a parsed reply value in so it can be shown, and calls
        /// the delegate with no argument to read a value back for branching or for a set command.
        /// </summary>
        public delegate string SetGetDelegate(string val = null);
        public delegate void QueryDelegate();
        public delegate void ControlDelegate(bool flag = false);
        public delegate void QueryTimeSwDelegate(int flag = 0);




        /// <summary>
        /// Shared state that the receive thread reads and every sender writes; it tells ProssData
        /// which command the next reply answers.
        /// </summary>
        public static enExeStatus exeStatus = enExeStatus.FREE;

        public static enSoftSystemType softSystemType = enSoftSystemType.UpgradeFirmware433Soft;

        /// <summary>
        /// Devices found by a search, keyed by the 17-character MAC taken from each reply.
        /// </summary>
        static public Dictionary<string, CDeviceInfo> _dicCDviceInfo = new Dictionary<string, CDeviceInfo>();

        public static List<CDeviceInfo> listDevice = new List<CDeviceInfo>();
        public static bool extFlag = true;

        public static bool queryOneFlag= false;
        static public CKPParam cKPParamGet = new CKPParam();
        static public CKPParam cKPParamSet = new CKPParam();

        static public int readAllTimeSwFlag = 0;
        static public int timeSwCh = 0;

        /// <summary>
        /// 根据选中网卡的描述获取本机MAC地址
        /// </summary>
        static public string GetLocalMAC(CSimpleNetInfo sni)
        {
            // This value is returned unchanged when no adapter in _nciList has the selected
            // description, so GetNetworkInterfaceMessage must fill the list first.
            string localMac = "00:00:00:00:00:00";
            foreach (NetCardInfo nci in CReadNetCard._nciList)
            {
                if (sni.Description == nci.adapter.Description)
                {
                    string addr = nci.adapter.GetPhysicalAddress;
                    // Splits the 12 hex digits into colon-separated pairs, so 001A2B3C4D5E becomes
                    // 00:1A:2B:3C:4D:5E.
                    localMac = addr.Substring(0, 2) + ":" + addr.Substring(2, 2) + ":" + addr.Substring(4, 2) + ":"
                        + addr.Substring(6, 2) + ":" + addr.Substring(8, 2) + ":" + addr.Substring(10, 2);
                    break;
                }
            }
            return localMac;
        }

        static public void ClearDicCDviceInfo()
        {
            if (_dicCDviceInfo.Count > 0)
                _dicCDviceInfo.Clear();
        }

        /// <summary>
        ///去掉指令文本外的信息，只剩下模块的应答值
        /// </summary>
        static public string GetStringVal( string recCmd)
        {
            // The search starts at the first plus sign so the colons inside the MAC tags are
            // skipped. Example: within "+NAME:abc\r\n" the colon is at 5 and the carriage return
            // at 9, so Substring(6, 3) returns abc. A reply with no plus sign, or no colon before
            // a carriage return, yields an empty string.
            int start = recCmd.IndexOf('+');
            if (start < 0)
                return string.Empty;
            string val = recCmd.Substring(start);
            int colon = val.IndexOf(':');
            int end = val.IndexOf('\r');
            if (colon < 0 || end <= colon)
                return string.Empty;
            val = val.Substring(colon + 1, end - colon - 1);
            return val;
        }

        /// <summary>
        /// 创建接收数据线程
        /// </summary>
        static public void CreateRecThread()
        {
            // Repeated calls start no second thread. IsBackground lets the process exit while
            // Receive is still blocked.
            if (_clientRecThread == null)
            {
                _clientRecThread = new Thread(new ThreadStart(ClientRecThread));
                _clientRecThread.IsBackground = true;
                _clientRecThread.Start();
            }
        }

        /// <summary>
        /// 用来接收数据的线程
        /// </summary>
        static public void ClientRecThread()
        {

            //定义一个远端地址对象
            IPEndPoint ieptemp = new IPEndPoint(IPAddress.Any, 0);
            //一直接收
            while (true)
            {
                // Receive blocks until a datagram arrives and overwrites ieptemp with the sender's
                // endpoint, whose address is passed on as the device IP.
                try
                {
                    //接收数据
                    string recCmd= MyConvert.ByteArrayToString(udp.Receive(ref ieptemp));
                    // A frame shorter than 18 characters cannot hold the leading bracket plus a
                    // 17-character MAC, so it is dropped. For example, <00:1A:2B:3C:4D:5E>,...
                    // gives mac 00:1A:2B:3C:4D:5E from Substring(1, 17).
                    if (recCmd == null || recCmd.Length < 18)
                        continue;
                    string mac = recCmd.Substring(1, 17);
                    if (exeStatus == enExeStatus.RADIO)
                    {
                        // The checks run in this order, so any reply containing OK\r\n is handled
                        // as a search answer even if it also carries +NAME: or +LINKSTAT:. A new
                        // device is registered, then after a 10 ms pause it is asked for its name.
                        if (recCmd.Contains("OK\r\n"))//judge接收到的指令中是否含有OK
                        {
                            AskRadioAT(recCmd, mac, ieptemp.Address.ToString()); 
                            Thread.Sleep(10);
                            GetDeviceName(mac, ieptemp.Address.ToString());
                        }
                        else if (recCmd.Contains("+NAME:"))
                        {
                            Thread.Sleep(10);
                            // AskGetDeviceName stores the name and sends the link-status query,
                            // which still runs in RADIO state.
                            AskGetDeviceName(recCmd, mac);
                        }
                        else if (recCmd.Contains("+LINKSTAT:"))
                        {
                            // The device list is shown only once every found device has a link
                            // status.
                            AskGetLinkStat(recCmd, mac);
                        }
                    }
                    else
                    {
                        //读取参数处理
                        ProssData(mac, ieptemp.Address.ToString(), recCmd);
                    }
                }
                catch (Exception) //接收或处理出错时不退出线程，继续接收
                {
                }
            }
        }

        /// <summary>
        /// 根据标志判断接收的数据
        /// </summary>
        public static void ProssData(string mac, string ip,string recCmd)
        {
            // Each GET state echoes the reply through AskGetCmd, hands the value to its delegate,
            // and sends the next query to the replying MAC with the next state. A read entered at
            // GETDHCPASK therefore walks DHCP, GATEWAY, MASK, IP, DYNPORT, PORT, MODEL, DNSEN, DIP
            // or DOMAINNAME, DPORT, NAME, WID, RESTIM, TCPREG, USRREG, THEARTEN, THEARTIM,
            // THEARTDT, UART, PACKBYTE, PACKLEN, UHEARTEN, UHEARTIM and UHEARTDT.
            switch (exeStatus)//判断是什么命令
            {

                case enExeStatus.GETDHCPASK:

                    // These UI hooks run on the first reply of a full read and must both be
                    // assigned. A null delegate here throws, the receive loop swallows the
                    // exception, and the chain stops.
                    controlsEnable(true);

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
                    // Called with no argument, the delegate returns the DNSEN value just shown. A
                    // value of 0 asks for DIP and anything else asks for DOMAINNAME, and both
                    // replies arrive under GETDIPASK.
                    if (SetGetDNSEN() == "0")
                    {
                        SendGetCmd(mac, ip, "AT+DIP=?\r\n", enExeStatus.GETDIPASK);

                    }
                    else
                    {
                        SendGetCmd(mac, ip, "AT+DOMAINNAME=?\r\n", enExeStatus.GETDIPASK);
                    }
                    
                    break;
                case enExeStatus.GETDIPASK:


                    // DNSEN is read again to learn which prefix the reply carries, so its delegate
                    // must still return the value stored one step earlier.
                    if (SetGetDNSEN() == "0")
                    {
                        AskGetCmd(recCmd, "+DIP:", SetGetDIPandDomainName);

                    }

                    else
                    {
                        AskGetCmd(recCmd, "+DOMAINNAME:", SetGetDIPandDomainName);

                    }

                    SendGetCmd(mac, ip, "AT+DPORT=?\r\n", enExeStatus.GETDPORTASK);
                    
                    break;
                case enExeStatus.GETDPORTASK:

                    AskGetCmd(recCmd, "+DPORT:", SetGetDPort);
                    SendGetCmd(mac, ip, "AT+NAME=?\r\n", enExeStatus.GETNAMEASK);
                    break;
                case enExeStatus.GETNAMEASK:

                    AskGetCmd(recCmd, "+NAME:", SetGetName);
                    SendGetCmd(mac, ip, "AT+WID=?\r\n", enExeStatus.GETWIDASK);
                    break;
                case enExeStatus.GETWIDASK:

                    AskGetCmd(recCmd, "+WID:", SetGetWID);
                    SendGetCmd(mac, ip, "AT+RESTIM=?\r\n", enExeStatus.GETRESTIMASK);
                    break;
                case enExeStatus.GETRESTIMASK:

                    AskGetCmd(recCmd, "+RESTIM:", SetGetRestIM);
                    SendGetCmd(mac, ip, "AT+TCPREG=?\r\n", enExeStatus.GETTCPREGASK);
                    break;
                case enExeStatus.GETTCPREGASK:

                    AskGetCmd(recCmd, "+TCPREG:", SetGetTcpreg);
                    SendGetCmd(mac, ip, "AT+USRREG=?\r\n", enExeStatus.GETUSRREGASK);
                    break;
                case enExeStatus.GETUSRREGASK:

                    AskGetCmd(recCmd, "+USRREG:", SetGetUsrreg);
                    SendGetCmd(mac, ip, "AT+THEARTEN=?\r\n", enExeStatus.GETTHEARTENASK);
                    break;
                case enExeStatus.GETTHEARTENASK:

                    AskGetCmd(recCmd, "+THEARTEN:", SetGetTheartEn);
                    SendGetCmd(mac, ip, "AT+THEARTIM=?\r\n", enExeStatus.GETTHEARTIMASK);
                    break;
                case enExeStatus.GETTHEARTIMASK:

                    AskGetCmd(recCmd, "+THEARTIM:", SetGetTheartIM);
                    SendGetCmd(mac, ip, "AT+THEARTDT=?\r\n", enExeStatus.GETTHEARTDTASK);
                    break;
                case enExeStatus.GETTHEARTDTASK:

                    AskGetCmd(recCmd, "+THEARTDT:", SetGetTHearTDT);
                    SendGetCmd(mac, ip, "AT+UART=?\r\n", enExeStatus.GETUARTASK);
                    break;
                case enExeStatus.GETUARTASK:

                    AskGetCmd(recCmd, "+UART:", SetGetUART);
                    SendGetCmd(mac, ip, "AT+PACKBYTE=?\r\n", enExeStatus.GETPACKBYTEASK);
                    break;
                case enExeStatus.GETPACKBYTEASK:


                    AskGetCmd(recCmd, "+PACKBYTE:", SetGetPackByte);
                    SendGetCmd(mac, ip, "AT+PACKLEN=?\r\n", enExeStatus.GETPACKLENASK);
                    break;
                case enExeStatus.GETPACKLENASK:

                    AskGetCmd(recCmd, "+PACKLEN:", SetGetPackLen);
                    SendGetCmd(mac, ip, "AT+UHEARTEN=?\r\n", enExeStatus.GETUHEARTENASK);
                    break;
                case enExeStatus.GETUHEARTENASK:

                    AskGetCmd(recCmd, "+UHEARTEN:", SetGetUheartEn);
                    SendGetCmd(mac, ip, "AT+UHEARTIM=?\r\n", enExeStatus.GETUHEARTIMASK);
                    break;
                case enExeStatus.GETUHEARTIMASK:

                    AskGetCmd(recCmd, "+UHEARTIM:", SetGetUheartIm);
                    SendGetCmd(mac, ip, "AT+UHEARTDT=?\r\n", enExeStatus.GETUHEARTDTASK);
                    break;
                case enExeStatus.GETUHEARTDTASK:

                    // Last step of the read chain: no further query is sent and exeStatus stays
                    // GETUHEARTDTASK, so any later reply in this state is parsed as UHEARTDT
                    // again.
                    AskGetCmd(recCmd, "+UHEARTDT:", SetGetUhearTDT);
                    break;
                // Time-switch replies end here; ReadTimeSw chooses which of the two delegates
                // receives the value.
                case enExeStatus.GETTIMESWASK:
                    AskGetCmd(recCmd, "+TIMESW:", SetGetTimeSw);
                    break;
                case enExeStatus.GETTIMESW2ASK:
                    AskGetCmd(recCmd, "+TIMESW:", SetGetTimeSw2);
                    break;
                // Each SET state only echoes the acknowledgement, waits dlyTimems and sends the
                // next value, read from its delegate, to _currSelectMac. DHCP 0 writes GATEWAY,
                // MASK and IP first; any other value goes straight to DYNPORT.
                case enExeStatus.SETDHCPASK:

                    AskSendSetCmd(recCmd);
                    Thread.Sleep(dlyTimems);

                    if (SetGetDHCP() == "0")
                    {
                        SendSetCmd(_currSelectMac, _radioIP, enExeStatus.SETGATEWAYASK, "GATEWAY", SetGetGateWay);
                    }
                    else
                    {
                        SendSetCmd(_currSelectMac, _radioIP, enExeStatus.SETDYNPORTASK, "DYNPORT", SetGetDynPort);
                    }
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
                    // DYNPORT 0 adds PORT before MODEL; any other value skips PORT.
                    if (SetGetDynPort() == "0")
                    {
                        SendSetCmd(_currSelectMac, _radioIP, enExeStatus.SETPORTASK, "PORT", SetGetPort);
                    }
                    else
                    {
                        SendSetCmd(_currSelectMac, _radioIP, enExeStatus.SETMODELASK, "MODEL", SetGetModel);
                    }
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
                    // DNSEN 0 writes DIP and any other value writes DOMAINNAME; both
                    // acknowledgements share the next case and go on to DPORT.
                    if (SetGetDNSEN() == "0")
                    {
                        SendSetCmd(_currSelectMac, _radioIP, enExeStatus.SETDIPASK, "DIP", SetGetDIPandDomainName);
                    }

                    else
                    {
                        SendSetCmd(_currSelectMac, _radioIP, enExeStatus.SETDOMAINNAMEASK, "DOMAINNAME", SetGetDIPandDomainName);
                    }
                    break;

                case enExeStatus.SETDIPASK:
                case enExeStatus.SETDOMAINNAMEASK:

                    AskSendSetCmd(recCmd);
                    Thread.Sleep(dlyTimems);
                    SendSetCmd(_currSelectMac, _radioIP, enExeStatus.SETDPORTASK, "DPORT", SetGetDPort);
                    break;
                case enExeStatus.SETDPORTASK:
                    AskSendSetCmd(recCmd);
                    Thread.Sleep(dlyTimems);
                    SendSetCmd(_currSelectMac, _radioIP, enExeStatus.SETNAMEASK, "NAME", SetGetName);
                    break;
                case enExeStatus.SETNAMEASK:
                    AskSendSetCmd(recCmd);
                    Thread.Sleep(dlyTimems);
                    // After NAME the writes run WID, TCPREG, USRREG, RESTIM, which differs from
                    // the read order WID, RESTIM, TCPREG, USRREG.
                    SendSetCmd(_currSelectMac, _radioIP, enExeStatus.SETWIDASK, "WID", SetGetWID);
                    break;
                case enExeStatus.SETWIDASK:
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
                    SendSetCmd(_currSelectMac, _radioIP, enExeStatus.SETRESTIMASK, "RESTIM", SetGetRestIM);
                    break;
                case enExeStatus.SETRESTIMASK:
                    AskSendSetCmd(recCmd);
                    Thread.Sleep(dlyTimems);
                    SendSetCmd(_currSelectMac, _radioIP, enExeStatus.SETTHEARTENASK, "THEARTEN", SetGetTheartEn);
                    break;
                case enExeStatus.SETTHEARTENASK:
                    AskSendSetCmd(recCmd);
                    Thread.Sleep(dlyTimems);
                    SendSetCmd(_currSelectMac, _radioIP, enExeStatus.SETTHEARTIMASK, "THEARTIM", SetGetTheartIM);
                    break;
                case enExeStatus.SETTHEARTIMASK:
                    AskSendSetCmd(recCmd);
                    Thread.Sleep(dlyTimems);
                    SendSetCmd(_currSelectMac, _radioIP, enExeStatus.SETTHEARTDTASK, "THEARTDT", SetGetTHearTDT);
                    break;
                case enExeStatus.SETTHEARTDTASK:

                    AskSendSetCmd(recCmd);
                    Thread.Sleep(dlyTimems);
                    SendSetCmd(_currSelectMac, _radioIP, enExeStatus.SETUARTASK, "UART", SetGetUART);
                    break;
                case enExeStatus.SETUARTASK:

                    AskSendSetCmd(recCmd);
                    Thread.Sleep(dlyTimems);
                    SendSetCmd(_currSelectMac, _radioIP, enExeStatus.SETPACKBYTEASK, "PACKBYTE", SetGetPackByte);
                    break;
                case enExeStatus.SETPACKBYTEASK:

                    AskSendSetCmd(recCmd);
                    Thread.Sleep(dlyTimems);
                    SendSetCmd(_currSelectMac, _radioIP, enExeStatus.SETPACKLENASK, "PACKLEN", SetGetPackLen);
                    break;
                case enExeStatus.SETPACKLENASK:

                    AskSendSetCmd(recCmd);
                    Thread.Sleep(dlyTimems);
                    SendSetCmd(_currSelectMac, _radioIP, enExeStatus.SETUHEARTENASK, "UHEARTEN", SetGetUheartEn);
                    break;
                case enExeStatus.SETUHEARTENASK:

                    AskSendSetCmd(recCmd);
                    Thread.Sleep(dlyTimems);
                    SendSetCmd(_currSelectMac, _radioIP, enExeStatus.SETUHEARTIMASK, "UHEARTIM", SetGetUheartIm);
                    break;
                case enExeStatus.SETUHEARTIMASK:

                    AskSendSetCmd(recCmd);
                    Thread.Sleep(dlyTimems);
                    SendSetCmd(_currSelectMac, _radioIP, enExeStatus.SETUHEARTDTASK, "UHEARTDT", SetGetUhearTDT);
                    break;

                case enExeStatus.SETUHEARTDTASK:
                    AskSendSetCmd(recCmd);

                    Thread.Sleep(dlyTimems);

                    // After the last write, values are read back from the GATEWAY query onward
                    // through the GET chain. DHCP is not read again, so the UI hooks in GETDHCPASK
                    // do not run.
                    SendGetCmd(_currSelectMac, _radioIP, "AT+GATEWAY=?\r\n", enExeStatus.GETGATEWAYASK);



                    break;
                case enExeStatus.DEFAULTASK:
                case enExeStatus.RSTASK:

                case enExeStatus.MANUALSENDASK:
                    // Acknowledgements of these one-shot commands are only echoed, and no
                    // follow-up is sent.
                    AskSendSetCmd(recCmd);
                    break;

            }
        }








        /// <summary>
        /// 广播AT指令搜索设备
        /// </summary>
        static public void RadioAT()
        {
            
            
           
            // Entering RADIO before the send routes every reply to the search branch of
            // ClientRecThread; the frame is a bare AT carrying the zero target tag.
            IPEndPoint remote = new IPEndPoint(IPAddress.Parse(_radioIP), 5000);

            exeStatus = enExeStatus.RADIO;

            byte[] bytSend = MyConvert.StringToByteArray("<00:00:00:00:00:00>,<" + GetLocalMAC(csni) + ">,AT\r\n");

            udp.Send(bytSend, bytSend.Length, remote);


        
        }

        /// <summary>
        /// 查询分控定时开关采集
        /// </summary>
       static public void ReadTimeSw(string atCmd=null)
        {
            // The channel is always 1, and only whether atCmd is null matters. Null sends
            // AT+TIMESW=1,1? with the reply going to SetGetTimeSw; otherwise it sends
            // AT+TIMESW=1,3? with the reply going to SetGetTimeSw2.
            timeSwCh = 1;

            if (atCmd==null)
                SendGetCmd(_currSelectMac, _radioIP, "AT+TIMESW=" + timeSwCh.ToString() + ",1?\r\n", enExeStatus.GETTIMESWASK); 
            else
                SendGetCmd(_currSelectMac, _radioIP, "AT+TIMESW=" + timeSwCh.ToString() + ",3?\r\n", enExeStatus.GETTIMESW2ASK);


        }

        /// <summary>
        /// AskGetLinkStat calls this with the MAC of the device whose link status completed the
        /// list.
        /// </summary>
        static public Showdgv ShowdgvDeviceList = null;

        /// <summary>
        /// Echo hook for outgoing commands and incoming replies. SendGetCmd and AskGetCmd check it
        /// for null, while SendSetCmd and AskSendSetCmd call it directly.
        /// </summary>
        static public Showdgv DisplayMsg = null;

        static public SetGetDelegate SetGetGateWay = null;
        static public SetGetDelegate SetGetMask = null;
        static public SetGetDelegate SetGetIP = null;
        static public SetGetDelegate SetGetPort = null;
        static public SetGetDelegate SetGetDHCP = null;
        static public SetGetDelegate SetGetDynPort = null;
        static public SetGetDelegate SetGetModel = null;
        static public SetGetDelegate SetGetDNSEN = null;
        static public SetGetDelegate SetGetDIPandDomainName = null;
        static public SetGetDelegate SetGetDPort = null;
        static public SetGetDelegate SetGetLinkStat = null;
        static public SetGetDelegate SetGetName = null;
        static public SetGetDelegate SetGetTcpreg = null;
        static public SetGetDelegate SetGetUsrreg = null;
        static public SetGetDelegate SetGetHeart = null;
        static public SetGetDelegate SetGetTHearTDT = null;
        static public SetGetDelegate SetGetTime = null;
        static public SetGetDelegate SetGetOCMOD = null;
        static public SetGetDelegate SetGetUART = null;
        static public SetGetDelegate SetGetUARTMod = null;
        static public SetGetDelegate SetGetWID = null;
        static public SetGetDelegate SetGetTheartEn = null;
        static public SetGetDelegate SetGetTheartIM = null;
        static public SetGetDelegate SetGetRestIM = null;
        static public SetGetDelegate SetGetPackByte = null;
        static public SetGetDelegate SetGetPackLen = null;
        static public SetGetDelegate SetGetUheartEn = null;
        static public SetGetDelegate SetGetUheartIm = null;
        static public SetGetDelegate SetGetUhearTDT = null;
        static public SetGetDelegate SetGetTimeSw = null;
        static public SetGetDelegate SetGetTimeSw2 = null;

        static public QueryDelegate QueryTimeSw = null;
        static public QueryDelegate QueryTimeSw2 = null;

        static public ControlDelegate controlsEnable = null;
        static public ControlDelegate ResetControls = null;
        
        static public void AskRadioAT(string recCmd,string mac,string ip)
        {
            // Only the first OK reply per MAC adds an entry. The sender's address becomes the IP,
            // and the version and name start as a single space until the name query answers.
            if (recCmd.Contains("OK\r\n")) 
            {
                if (!_dicCDviceInfo.ContainsKey(mac))
                {
                    CDeviceInfo cDeviceInfo = new CDeviceInfo();

                    cDeviceInfo.MAC = mac;
                    cDeviceInfo.IP = ip;
                    cDeviceInfo.Ver = " ";
                    cDeviceInfo.DeviceName = " ";

                    if (!_dicCDviceInfo.ContainsKey(mac))
                        _dicCDviceInfo.Add(mac, cDeviceInfo);
                }
            }
        }

        static public void GetDeviceName(string mac,string ip )
        {
            // This sends without changing exeStatus, so the +NAME reply is still handled by the
            // RADIO branch.
            IPEndPoint remote = new IPEndPoint(IPAddress.Parse(_radioIP), 5000);

            byte[] bytSend = MyConvert.StringToByteArray("<" + mac  + ">,<" + GetLocalMAC(csni) + ">,AT+NAME=?\r\n");

            udp.Send(bytSend, bytSend.Length, remote);
        }

        static public void AskGetDeviceName(string recCmd, string mac)
        {
            
            // In RADIO state, a reply from a MAC the search did not find is ignored. Otherwise the
            // name is stored and the link-status query follows, with exeStatus kept at RADIO.
            if (exeStatus == enExeStatus.RADIO)
            {
                CDeviceInfo deviceInfo;
                if (!_dicCDviceInfo.TryGetValue(mac, out deviceInfo))
                    return;
                deviceInfo.DeviceName = GetStringVal(recCmd);

                SendGetCmd(mac, _radioIP, "AT+LINKSTAT=?\r\n", enExeStatus.RADIO);
            }
            else  if (recCmd.Contains("+NAME:"))//判断返回的数据中是否含有设备名称
            {

                // Outside RADIO the name goes to cKPParamGet and to the UI delegate instead.
                cKPParamGet.name= GetStringVal(recCmd);
                SetGetName(cKPParamGet.name);
            }

        }


        static public void AskGetLinkStat(string recCmd, string mac)
        {
            CDeviceInfo deviceInfo;
            if (!_dicCDviceInfo.TryGetValue(mac, out deviceInfo))
                return;
            deviceInfo.linkStat = GetStringVal(recCmd);


            // Any device still lacking a link status makes the method return early. The list is
            // shown only when the loop reaches the last entry, with i equal to Count, and every
            // entry is set. Example: with three devices and the second unanswered, the method
            // returns at i = 2.
            int i = 0;

            foreach(CDeviceInfo di in _dicCDviceInfo.Values )
            {
                i++;
                if (di.linkStat == null)
                    return;

                if (i == _dicCDviceInfo.Count )
                {
                    ShowdgvDeviceList(mac);

                }


            }
        }

        static  public void ManualSendAtCmd(string atCmd)
        {
          // Setting MANUALSENDASK means ProssData only echoes the reply. atCmd must already end
          // with \r\n, since SendGetCmd appends nothing.
          SendGetCmd(_currSelectMac, _radioIP, atCmd, enExeStatus.MANUALSENDASK);
        }


        /// <summary>
        /// 向设备发送查询命令
        /// </summary>
        static public void SendGetCmd(string mac, string ip, string atCmd,enExeStatus stat)
        {
 

            IPEndPoint remote = new IPEndPoint(IPAddress.Parse(_radioIP), 5000);
            
            // Frame layout: the target MAC tag, the local MAC tag, then the command text as given.
            byte[] bytSend = MyConvert.StringToByteArray("<" + mac+">,<" +GetLocalMAC(csni) + ">," + atCmd);

            // The state changes before the send so the receive thread, which may get the reply at
            // once, dispatches it under the new state. RADIO sends are not echoed.
            exeStatus = stat;
            if ( stat != enExeStatus.RADIO && DisplayMsg != null)
                DisplayMsg(atCmd);
            udp.Send(bytSend, bytSend.Length, remote);


        }

        /// <summary>
        /// 处理得到的参数，并在textbox中进行显示
        /// </summary>
        static public void AskGetCmd(string recCmd, string JudgeStr, SetGetDelegate showDisplay)
        {
            // The echo shows the reply after its first comma. The value is parsed only if the
            // expected prefix, such as +IP:, is present, so any other reply leaves the delegate
            // untouched.
            if (DisplayMsg != null)
            DisplayMsg("      " + recCmd.Substring(recCmd.IndexOf(',') + 1, recCmd.Length - (recCmd.IndexOf(',') + 1)));

            if (recCmd.Contains(JudgeStr))
            {


                string val = GetStringVal(recCmd);
                if (showDisplay != null)
                showDisplay(val);
                
            }



        }


        /// <summary>
        /// 根据输入的参数，向计示仪发送“设置”命令
        /// </summary>
        static public void SendSetCmd(string mac, string ip, enExeStatus stat, string atCmd, SetGetDelegate getParam)
        {

            // Five-argument calls bind to this overload, because C# prefers the candidate that
            // needs no default arguments. getParam is called with no argument to read the value to
            // write.
            exeStatus = stat;

             IPEndPoint remote = new IPEndPoint(IPAddress.Parse(_radioIP), 5000);
            
            string str1 = "<" + mac+ ">,<" + GetLocalMAC(csni) + ">,AT+" + atCmd + "=" + getParam() + "\r\n";
            // When the MAC tags hold only hex digits and colons, the first T is the one in AT, so
            // the echo starts at AT+ and shows, for example, AT+IP=... without the tags.
            DisplayMsg(str1.Substring(str1.IndexOf('T')-1, str1.Length - (str1.IndexOf('T')-1)));

            byte[] bytSend = MyConvert.StringToByteArray(str1);
            udp.Send(bytSend, bytSend.Length, remote);
            
        }

        /// <summary>
        /// 根据输入的参数，向计示仪发送“设置”命令
        /// </summary>
        static public void SendSetCmd(string mac, string ip, enExeStatus stat, string atCmd, SetGetDelegate getParam, string action=null)
        {

            exeStatus = stat;

             IPEndPoint remote = new IPEndPoint(IPAddress.Parse(_radioIP), 5000);
            
            // Same as the overload above, except that action is handed to getParam instead of
            // calling it with no argument.
            string str1 = "<" + mac+ ">,<" + GetLocalMAC(csni) + ">,AT+" + atCmd + "=" + getParam(action)+ "\r\n";
            DisplayMsg(str1.Substring(str1.IndexOf('T')-1, str1.Length - (str1.IndexOf('T')-1)));

            byte[] bytSend = MyConvert.StringToByteArray(str1) ;

                udp.Send(bytSend, bytSend.Length, remote);
            
        }
        static public void AskSendSetCmd(string recCmd)
        {
            // Echoes the acknowledgement after its first comma. The content is not checked, so the
            // write chain goes on whatever the device answered.
            DisplayMsg("      " + recCmd.Substring(recCmd.IndexOf(',') + 1, recCmd.Length - (recCmd.IndexOf(',') + 1)));
        }

    }

}
