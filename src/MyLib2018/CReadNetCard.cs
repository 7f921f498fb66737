/*
 * Lists the machine's network adapters and sorts each one by reading its Connection key in the
 * local-machine registry. GetNetworkInterfaceMessage fills the shared static _nciList with one
 * NetCardInfo per adapter. Each entry holds the adapter's fields as strings, a card-type label and
 * its IPv4 addresses, and other code such as CTCP232.GetLocalMAC reads that list afterwards.
 * GetPhysicsNetworkCardIP runs the same registry test on its own and returns only the IPv4
 * addresses of adapters judged physical.
 */
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Collections;
using Microsoft.Win32;
using System.Net.Sockets;
namespace MyLib2018
{
   public class CReadNetCard
    {
       
        /// <summary>
        /// Only GetNetworkInterfaceMessage fills this list, and each call appends to it, so entries
        /// from an earlier call stay in place.
        /// </summary>
        public static List<NetCardInfo> _nciList = new List<NetCardInfo>();
        /// <summary> 获取整个电脑中所有的网卡以及可用的ip4地址（以队列形式）</summary>
        public static void GetNetworkInterfaceMessage()  
        {            //获取选中计算机的网路(网卡)队列  
            NetworkInterface[] nicArr = NetworkInterface.GetAllNetworkInterfaces();
           
            foreach (NetworkInterface ni in nicArr)  
            {
                NetCardInfo nci = new NetCardInfo();
                
                string cardType = "未知网卡";//获取网卡类型  
                
                // The key path puts the adapter Id inside the network class key. OpenSubKey
                // returns null when no such key exists, and then this method leaves fCardType
                // unset and the unknown-card label (未知网卡) is never stored.
                string registryKey = "SYSTEM\\CurrentControlSet\\Control\\Network\\{4D36E972-E325-11CE-BFC1-08002BE10318}\\" + ni.Id + "\\Connection";
                 RegistryKey rk = Registry.LocalMachine.OpenSubKey(registryKey, false);
                if (rk != null)
                {
                    string PnpInstanceID = rk.GetValue("PnpInstanceID", "").ToString();
                    int MediaSubType = Convert.ToInt32(rk.GetValue("MediaSubType", 0));
                    // A PnpInstanceID longer than three characters that starts with PCI marks a
                    // physical card. Otherwise MediaSubType 1 gives the virtual label, 2 gives the
                    // wireless label, and any other value keeps the unknown label.
                    if (PnpInstanceID.Length > 3 &&
                        PnpInstanceID.Substring(0, 3) == "PCI")
                        cardType = "物理网卡";
                    else if (MediaSubType == 1)
                        cardType = "虚拟网卡";
                    else if (MediaSubType == 2)
                        cardType = "无线网卡";
                    
                    nci.fCardType = cardType;
                }



                nci.adapter.Id = ni.Id;

                nci.adapter.Name = ni.Name;
                
                nci.adapter.Description = ni.Description;
                
                nci.adapter.NetworkInterfaceType= ni.NetworkInterfaceType.ToString();
                
                nci.adapter.IsReceiveOnly = ni.IsReceiveOnly.ToString();
                
                nci.adapter.SupportsMulticast = ni.SupportsMulticast.ToString();
                
                nci.adapter.Speed = ni.Speed.ToString();
                
                // PhysicalAddress.ToString gives the bytes as hex digits with no separators, for
                // example 001A2B3C4D5E; GetLocalMAC inserts the colons later.
                nci.adapter.GetPhysicalAddress = ni.GetPhysicalAddress().ToString();
                // An adapter with no IPv4 address is still added to the list, only with no
                // addresses in IPv4List.
                foreach (UnicastIPAddressInformation ip in ni.GetIPProperties().UnicastAddresses)  
                {                                //AddressFamily为InterNetwork说明此ip为ip4地址
                    if (ip.Address.AddressFamily == AddressFamily.InterNetwork)
                    {
                        string IPv4Str = ip.Address.ToString();
                        nci.IPv4List.Add(IPv4Str);
                    }
                }
                _nciList.Add(nci);
            }  
        }


        /// <summary> 
        /// 获取物理网卡的IP4地址
        /// </summary>
        public static IList<string> GetPhysicsNetworkCardIP()
        {
            IList<string> IPList = new List<string>();
            NetworkInterface[] nicArr = NetworkInterface.GetAllNetworkInterfaces();

            foreach (NetworkInterface ni in nicArr)
            {
                
                //获取物理网卡类型值
                string registryKey = "SYSTEM\\CurrentControlSet\\Control\\Network\\{4D36E972-E325-11CE-BFC1-08002BE10318}\\" + ni.Id + "\\Connection";
                RegistryKey rk = Registry.LocalMachine.OpenSubKey(registryKey, false);
                if (rk != null)
                {
                    string PnpInstanceID = rk.GetValue("PnpInstanceID", "").ToString();
                    int MediaSubType = Convert.ToInt32(rk.GetValue("MediaSubType", 0));

                    // This is the same physical-card test as in GetNetworkInterfaceMessage.
                    // Adapters with no registry key or a non-PCI id add nothing, so the result can
                    // be empty.
                    if (PnpInstanceID.Length > 3 &&
                         PnpInstanceID.Substring(0, 3) == "PCI")
                    {
                        foreach (UnicastIPAddressInformation ip in ni.GetIPProperties().UnicastAddresses)
                        {                                //AddressFamily为InterNetwork说明此ip为ip4地址
                            if (ip.Address.AddressFamily == AddressFamily.InterNetwork)
                            {
                                IPList.Add(ip.Address.ToString());
                            }
                        }
                    }
                    
                }
            }
            return IPList;
        }
    }
}
