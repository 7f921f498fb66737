/*
 * Declares enumerations of card kinds, software kinds and device request codes, plus two data
 * holders for a network adapter's details. NetCardInfo bundles a card-type label, a
 * MyNetworkInterface whose fields are all text, and a list of IPv4 address strings; nothing here
 * fills them, so callers populate them directly.
 */
using System.Collections.Generic;
using System.Net.NetworkInformation;

namespace MyLib2018
{
    /// <summary>
    /// Four card categories with explicit values 0 to 3, so casting an int in that range selects
    /// one of them.
    /// </summary>
    public enum NetCardType
    {
        物理网卡 = 0,
        虚拟网卡 = 1,
        无线网卡 = 2,
        未知网卡 = 3
    }

    //枚举
    public enum enSoftSystemType
    {
        KPConfigSoft = 0x00,
        KPTimeSWConfigSoft = 0x01,
        UpgradeFirmware433Soft=0x02
    }
    /// <summary>
    /// Codes run without gaps from 0x00 to 0x49. From 0x02 on, each SET request equals its matching
    /// GET plus one (GETIPASK 0x02, SETIPASK 0x03); GETLINKSTATASK has no SET partner, so after it
    /// GET codes are odd and SET codes even.
    /// </summary>
    public enum enExeStatus
    {
        FREE = 0x00,
        RADIO = 0x01,
        GETIPASK = 0x02,
        SETIPASK = 0x03, //00000011
        GETDHCPASK = 0x04,
        SETDHCPASK = 0x05,
        GETGANGCONASK = 0x06,
        SETGANGCONASK = 0x07, //00000111
        GETKPKEEPASK = 0x08,
        SETKPKEEPASK = 0x09, //00001001
        GETLINKSTATASK = 0x0a,//连接状态
        GETGATEWAYASK = 0x0b,
        SETGATEWAYASK = 0x0c, //00001100
        GETMASKASK = 0x0d,
        SETMASKASK = 0x0e, //00001110
        GETMODELASK = 0x0f,
        SETMODELASK = 0x10, //00010000
        GETPORTASK = 0x11,
        SETPORTASK = 0x12, //00010010
        GETDYNPORTASK = 0x13,
        SETDYNPORTASK = 0x14,//00010100
        GETDIPASK = 0x15,
        SETDIPASK = 0x16,//00010110
        GETDPORTASK = 0x17,
        SETDPORTASK = 0x18,//00011000
        GETDNSENASK = 0x19,
        SETDNSENASK = 0x1a,//00011010
        GETDOMAINNAMEASK = 0x1b,
        SETDOMAINNAMEASK = 0x1c, //00011100
        GETDNSIPASK = 0x1d,
        SETDNSIPASK = 0x1e, //00011110
        GETHEARTASK = 0x1f,
        SETHEARTASK = 0x20,//00100000
        GETTHEARTDTASK = 0x21,
        SETTHEARTDTASK = 0x22,//00100010
        GETTCPREGASK = 0x23,
        SETTCPREGASK = 0x24,//00100100
        GETOCMODASK = 0x25,
        SETOCMODASK = 0x26, //00100110
        GETUSRREGASK = 0x27,
        SETUSRREGASK = 0x28,//00101000



        /// <summary>
        /// Values are written explicitly, so the blank lines above leave no numeric gap: GETTIMEASK
        /// directly follows SETUSRREGASK's 0x28.
        /// </summary>
        GETTIMEASK = 0x29,
        SETTIMEASK = 0x2a,//00101010
        GETTIMESWASK = 0x2b,
        SETTIMESWASK = 0x2c,//00101100
        GETTIMESW2ASK = 0x2d,
        SETTIMESW2ASK = 0x2e, //00101110

        GETNAMEASK = 0x2f,
        SETNAMEASK = 0x30, //00110000

        GETWIDASK = 0x31,
        SETWIDASK = 0x32,//00110010
        GETUARTASK = 0x33,
        SETUARTASK = 0x34,//00110100
        GETUARTMODASK = 0x35,
        SETUARTMODASK = 0x36, //00110110
        GETTHEARTENASK = 0x37,
        SETTHEARTENASK = 0x38,//00111000
        GETTHEARTIMASK = 0x39,
        SETTHEARTIMASK = 0x3a,//00111010
        GETRESTIMASK = 0x3b,
        SETRESTIMASK = 0x3c,//00111100
        GETPACKBYTEASK = 0x3d,
        SETPACKBYTEASK = 0x3e,//00111110
        GETPACKLENASK = 0x3f,
        SETPACKLENASK = 0x40, //01000000
        GETUHEARTENASK = 0x41,
        SETUHEARTENASK = 0x42,//01000010
        GETUHEARTIMASK = 0x43,
        SETUHEARTIMASK = 0x44,//01000100
        GETUHEARTDTASK = 0x45,
        SETUHEARTDTASK = 0x46,//01000110

        /// <summary>
        /// The last three codes are single requests with no GET/SET pair.
        /// </summary>
        DEFAULTASK = 0x47,
        RSTASK = 0x48,
        MANUALSENDASK = 0x49,
    };

    /// <summary>
    /// Every field is a string, so Speed and the two flags hold text forms rather than numbers or
    /// booleans, and GetPhysicalAddress is a field, not a method.
    /// </summary>
    public class MyNetworkInterface
    {
        public string Id;
        public string Name;
        public string Description;
        public string NetworkInterfaceType;
        public string IsReceiveOnly;
        public string SupportsMulticast;
        public string Speed;
        public string GetPhysicalAddress;
    }

    public class NetCardInfo
    {
        /// <summary>
        /// Card kind is kept as text rather than as a NetCardType value.
        /// </summary>
        public string fCardType;
        /// <summary>
        /// Initialized here so adapter and IPv4List are never null on a new instance, letting
        /// callers set fields or add addresses straight away.
        /// </summary>
        public MyNetworkInterface adapter = new MyNetworkInterface();
        public List<string> IPv4List = new List<string>();
    }
}
