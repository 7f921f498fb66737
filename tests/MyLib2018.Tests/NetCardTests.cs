/*
 * Checks CReadNetCard's card listing, and the GetLocalMAC of both CIxOxCfg and CTCP232, on the
 * machine's real interfaces. A card's type is driven by writing the loopback card's Connection key
 * into a throwaway registry folder. After that, GetNetworkInterfaceMessage or
 * GetPhysicsNetworkCardIP is run again.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using Microsoft.Win32;
using MyLib2018;
using Xunit;

public class NetCardTests
{
    const string Network = @"SYSTEM\CurrentControlSet\Control\Network\{4D36E972-E325-11CE-BFC1-08002BE10318}\";
    /// <summary>
    /// The Id of the first loopback card names the key under Network that the tests rewrite.
    /// </summary>
    static readonly string LoopbackId = NetworkInterface.GetAllNetworkInterfaces().First(n => n.NetworkInterfaceType == NetworkInterfaceType.Loopback).Id;

    static NetCardTests()
    {
        // Mono keeps the registry in a folder: a fresh one, before the first registry access
        Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Path.GetTempPath(), "MyLib2018.registry." + Guid.NewGuid()));
    }

    // Writes the loopback card's Connection key (none when pnpInstanceId is null)
    static void SetLoopbackKey(string pnpInstanceId, int mediaSubType)
    {
        // The false argument means no error when the key is absent, so every call starts from no
        // key.
        Registry.LocalMachine.DeleteSubKeyTree(Network + LoopbackId, false);
        if (pnpInstanceId == null) return;
        using (RegistryKey key = Registry.LocalMachine.CreateSubKey(Network + LoopbackId + @"\Connection"))
        {
            key.SetValue("PnpInstanceID", pnpInstanceId);
            key.SetValue("MediaSubType", mediaSubType);
        }
    }

    static NetCardInfo ListLoopback(string pnpInstanceId, int mediaSubType)
    {
        SetLoopbackKey(pnpInstanceId, mediaSubType);
        // The list is cleared first, so Single finds the loopback card once and fails if it is
        // listed twice or not at all.
        CReadNetCard._nciList.Clear();
        CReadNetCard.GetNetworkInterfaceMessage();
        return CReadNetCard._nciList.Single(c => c.adapter.Id == LoopbackId);
    }

    [Fact]
    public void GetNetworkInterfaceMessage_lists_each_card_with_its_addresses_and_the_type_its_key_gives()
    {
        NetCardInfo loopback = ListLoopback(null, 0);
        Assert.Contains("127.0.0.1", loopback.IPv4List);
        // With no Connection key, no type is set.
        Assert.Null(loopback.fCardType);
        // A PnpInstanceID starting with PCI gives the same type whatever the MediaSubType;
        // otherwise 1, 2 and 0 each give their own.
        Assert.Equal("物理网卡", ListLoopback(@"PCI\VEN_8086", 2).fCardType);
        Assert.Equal("虚拟网卡", ListLoopback(@"ROOT\NET", 1).fCardType);
        Assert.Equal("无线网卡", ListLoopback(@"ROOT\NET", 2).fCardType);
        Assert.Equal("未知网卡", ListLoopback(@"ROOT\NET", 0).fCardType);
    }

    [Fact]
    public void GetPhysicsNetworkCardIP_holds_the_addresses_of_PCI_cards_only()
    {
        SetLoopbackKey(@"PCI\VEN_8086", 0);
        Assert.Contains("127.0.0.1", CReadNetCard.GetPhysicsNetworkCardIP());
        SetLoopbackKey(@"ROOT\NET", 1);
        Assert.DoesNotContain("127.0.0.1", CReadNetCard.GetPhysicsNetworkCardIP());
    }

    [Fact]
    public void GetLocalMAC_gives_the_chosen_cards_MAC_or_zeros()
    {
        CReadNetCard._nciList.Clear();
        CReadNetCard.GetNetworkInterfaceMessage();
        // Takes the first card with a six-byte address, formatted as upper-case hex pairs joined
        // by ':'.
        NetworkInterface card = NetworkInterface.GetAllNetworkInterfaces().First(n => n.GetPhysicalAddress().GetAddressBytes().Length == 6);
        string mac = string.Join(":", card.GetPhysicalAddress().GetAddressBytes().Select(b => b.ToString("X2")));
        // The chosen card is matched by Description only; an unknown Description gives all zeros.
        CSimpleNetInfo chosen = new CSimpleNetInfo { Description = card.Description };
        Assert.Equal(mac, CIxOxCfg.GetLocalMAC(chosen));
        Assert.Equal(mac, CTCP232.GetLocalMAC(chosen));
        Assert.Equal("00:00:00:00:00:00", CIxOxCfg.GetLocalMAC(new CSimpleNetInfo { Description = "no such card" }));
        Assert.Equal("00:00:00:00:00:00", CTCP232.GetLocalMAC(new CSimpleNetInfo { Description = "no such card" }));
    }
}
