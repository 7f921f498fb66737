/*
 * Holds one device found by the broadcast search. LinkStat reports online only when the raw reply
 * text is exactly "3", and offline for anything else, including null.
 */
namespace MyLib2018
{
	/// <summary>
	/// 广播搜到的设备信息类
	/// </summary>
	public class CDeviceInfo
	{
		private string ip;
		private string mac;
		private string ver;
		private string deviceName;
		/// <summary>
		/// Stays null until a LINKSTAT reply is parsed. AskGetLinkStat refreshes the device list
		/// only once no stored device has null here.
		/// </summary>
		public string linkStat; //LINKSTAT原始值

		public string IP
		{
			get { return ip; }
			set { ip = value; }
		}

		public string MAC
		{
			get { return mac; }
			set { mac = value; }
		}

		public string Ver
		{
			get { return ver; }
			set { ver = value; }
		}

		public string DeviceName
		{
			get { return deviceName; }
			set { deviceName = value; }
		}

		/// <summary>
		/// 连接状态，LINKSTAT为3时在线
		/// </summary>
		public string LinkStat
		{
			get
			{
				if (linkStat == "3") return "在线";
				return "离线";
			}
		}
	}
}
