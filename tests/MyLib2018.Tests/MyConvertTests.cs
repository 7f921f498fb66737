/*
 * Checks MyConvert's string, byte and number conversions and its timestamp and log output. It also
 * checks that OpenLink starts a given file and swallows a failure to start one.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using MyLib2018;
using Xunit;

public class MyConvertTests
{
    [Fact]
    public void Conversions_between_strings_numbers_and_bytes()
    {
        Assert.True(MyConvert.IsNumber("2018"));
        Assert.False(MyConvert.IsNumber("AT"));
        byte[] bytes = MyConvert.StringToByteArray("网卡A1");
        Assert.Equal(Encoding.Default.GetBytes("网卡A1"), bytes);
        Assert.Equal("网卡A1", MyConvert.ByteArrayToString(bytes));
        // 'A' and '1' take one byte each, so a count of Length - 2 leaves only the first two
        // characters.
        Assert.Equal("网卡", MyConvert.ByteArrayToString(bytes, bytes.Length - 2));
        byte[] ascii = MyConvert.StringToAsciiByte("AT+IP");
        Assert.Equal(new byte[] { 0x41, 0x54, 0x2B, 0x49, 0x50 }, ascii);
        Assert.Equal("AT+IP", MyConvert.AsciiByteToString(ascii));
        Assert.Equal("AT", MyConvert.AsciiByteToString(ascii, 2));
        // Each character becomes its two hex digits: 'A' is 0x41 and '1' is 0x31.
        Assert.Equal("4131", MyConvert.UnicodeStringToAsciiStr("A1"));
        Assert.Equal("255", MyConvert.HexStringToDecString("FF"));
    }

    [Fact]
    public void GetDateTimerNow_gives_now_as_yyMMddHHmmss()
    {
        // Now is taken both before and after the call, so the test still passes if a second ticks
        // over in between.
        string before = DateTime.Now.ToString("yyMMddHHmmss");
        string now = MyConvert.GetDateTimerNow();
        Assert.Contains(now, new[] { before, DateTime.Now.ToString("yyMMddHHmmss") });
    }

    [Fact]
    public void WriteLog_appends_a_timestamped_line_to_the_days_log()
    {
        MyConvert.WriteLog("AT+IP=?");
        MyConvert.WriteLog("+IP:127.0.0.1");
        string[] lines = File.ReadAllLines("log\\" + DateTime.Now.ToString("yyyy-MM-dd") + ".log", Encoding.Default);
        // The second-to-last line is the first of the two just written: the date, the time with
        // milliseconds, three spaces, then the text.
        Assert.Matches(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d:\d{3}   AT\+IP=\?$", lines[lines.Length - 2]);
        Assert.EndsWith("   +IP:127.0.0.1", lines.Last());
    }

    [Fact]
    public void OpenLink_starts_what_it_is_given_and_swallows_a_failure()
    {
        string folder = Path.Combine(Path.GetTempPath(), "MyLib2018.link." + Guid.NewGuid());
        Directory.CreateDirectory(folder);
        string script = Path.Combine(folder, "open.sh"), marker = Path.Combine(folder, "opened");
        File.WriteAllText(script, "#!/bin/sh\ntouch '" + marker + "'\n");
        Process.Start("chmod", "+x " + script).WaitForExit();
        MyConvert.OpenLink(script);
        Assert.True(Wait.Until(() => File.Exists(marker)));
        // The test passes only if a missing file throws nothing out of OpenLink.
        MyConvert.OpenLink(Path.Combine(folder, "missing"));
    }
}
