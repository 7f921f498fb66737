/*
 * Holds a device's configuration as strings, one field per AT parameter, with every value kept as
 * the text sent or received. In the code here only the name field is written, by CIxOxCfg after a
 * NAME reply.
 */
namespace MyLib2018
{
	/// <summary>
	/// IxOx配置参数类（2018/11/8版）
	/// </summary>
	public class CKPParam
	{
		public string ip; //IP地址

		public string dhcpEnable; //IP静态/动态

		public string gateWay; //网关IP

		public string mask; //掩码

		public string mac; //MAC地址

		public string model; //UDP模式

		public string port; //本地端口

		public string dynPort; //动态端口

		public string dnsen;

		public string dip; //对方IP地址

		public string doMainName; //对方域名

		public string dnsip; //DNSIP

		public string dnsGetIp; //DNS解析出来的IP地址

		public string dport; //对方端口

		public string GangCon; //注册

		public string kpKeep;

		public string LinkStat;

		public string heart;

		public string thearTDT;

		public string tcpReg;

		public string usrReg;

		public string name; //设备命名

		public string time;

		public string timesw;

		/// <summary>
		/// dport, GangCon, kpKeep and LinkStat are not set here and stay null, so readers must
		/// handle null as well as empty text.
		/// </summary>
		public CKPParam()
		{
			ip = "";
			dhcpEnable = "";
			gateWay = "";
			mask = "";
			mac = "";
			model = "";
			port = "";
			dynPort = "";
			dip = "";
			dnsen = "";
			doMainName = "";
			dnsip = "";
			dnsGetIp = "";
			heart = "";
			thearTDT = "";
			tcpReg = "";
			usrReg = "";
			name = "";
			time = "";
			timesw = "";
		}
	}
}
