/*
 * Static helpers convert between strings, byte arrays and hex or decimal text, build a compact
 * timestamp, append timestamped lines to a daily log file and hand a file or link to
 * Process.Start. The methods are independent of each other except WriteLog, whose calls all share
 * one lock so concurrent writers in the process take turns.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.IO;
using System.Diagnostics;
using System.Globalization;

namespace MyLib2018
{
    public class MyConvert
    {
        /// <summary>
        /// Shared by every WriteLog call so that lines from different threads are appended one at a
        /// time instead of interleaving or contending for the same file.
        /// </summary>
        private static object WriteLogLock = new object();

        //判断字符串是否为数字
        public static bool IsNumber(string str)
        {
            // Accepts only what int.Parse reads, so "12" and "-7" give true while "3.5", an empty
            // string, null or anything beyond the Int32 range throws and is reported as false.
            try
            {
                int.Parse(str);
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// 字符串按系统默认编码转字节数组
        /// </summary>
        public static byte[] StringToByteArray(string str)
        {
            // Encoding.Default is the ANSI code page on .NET Framework and UTF-8 on .NET Core, so
            // bytes must be decoded with the same encoding, as ByteArrayToString does.
            return System.Text.Encoding.Default.GetBytes(str);
        }
        /// <summary>
        /// 字节数组按系统默认编码转字符串
        /// </summary>
        public static string ByteArrayToString(byte[] byteArray)
        {
            return System.Text.Encoding.Default.GetString(byteArray);
        }
        public static string ByteArrayToString(byte[] byteArray, int len)
        {
            // Copies only the first len bytes before decoding, so len must lie between zero and
            // byteArray.Length; a larger value throws IndexOutOfRangeException in the loop.
            byte[] byteArray1 = new byte[len];
            for (int i = 0; i < len; i++)
            {
                byteArray1[i] = byteArray[i];
            }
            return System.Text.Encoding.Default.GetString(byteArray1);
        }
        /// <summary>
        /// 字符串转换为ascii字节数组
        /// </summary>
        public static byte[] StringToAsciiByte(string str)
        {
            // Characters outside 0x00 to 0x7F are encoded as '?' (0x3F), so non-ASCII text does
            // not round-trip.
            return System.Text.Encoding.ASCII.GetBytes(str);
        }
        public static string AsciiByteToString(byte[] byteArray)
        {
            return System.Text.Encoding.ASCII.GetString(byteArray);
        }
        public static string AsciiByteToString(byte[] byteArray, int len)
        {
            // Same prefix copy as the default-encoding overload; any byte above 0x7F decodes as
            // '?'.
            byte[] byteArray1 = new byte[len];
            for (int i = 0; i < len; i++)
            {
                byteArray1[i] = byteArray[i];
            }
            return System.Text.Encoding.ASCII.GetString(byteArray1);
        }
        public static string UnicodeStringToAsciiStr(string uStr)//uStr为unicode字符串，返回按默认编码的16进制串
        {
            // Each byte becomes two uppercase hex digits, so "AB" yields 0x41 0x42 and then
            // "4142"; output length is twice the byte count, and an empty input gives an empty
            // result.
            byte[] byteArr = System.Text.Encoding.Default.GetBytes(uStr);
            string str = "";
            foreach (byte var in byteArr)
            {
                str = str + var.ToString("X2");
            }
            return str;
        }
        /// <summary>
        /// 16进制字符串转换为10进制
        /// </summary>
        public static string HexStringToDecString(string hexStr)
        {
            // Parses base 16 into a signed 32-bit value, so "1A" gives "26" while "FFFFFFFF" wraps
            // to "-1"; more than eight hex digits or a non-hex character throws.
            return Convert.ToInt32(hexStr, 16).ToString();
        }
        /// <summary>
        /// 返回当前系统时间串
        /// </summary>
        public static string GetDateTimerNow()
        {
            DateTime dtNow = DateTime.Now;
            // The en-GB pattern is dd/MM/yyyy HH:mm:ss, and the substring offsets below rely on
            // those fixed widths and separators.
            string s = dtNow.ToString(new System.Globalization.CultureInfo("en-GB"));
            string day = s.Substring(0, 2);
            s = s.Substring(3, s.Length - 3);

            string month = s.Substring(0, 2);
            s = s.Substring(3, s.Length - 3);

            // After "dd/" and "MM/" are dropped the text is "yyyy HH:mm:ss"; offset 2 takes the
            // last two year digits, and skipping five characters removes "yyyy " to leave
            // "HH:mm:ss".
            string year = s.Substring(2, 2);
            s = s.Substring(5, s.Length - 5);

            string hour = s.Substring(0, 2);
            s = s.Substring(3, s.Length - 3);

            string minute = s.Substring(0, 2);
            s = s.Substring(3, s.Length - 3);

            string second = s.Substring(0, 2);
            // The result is a 12-character yyMMddHHmmss string with no separators; with hour 14,
            // minute 07 and second 09 it ends in "140709".
            s = year + month + day + hour + minute + second;
            return s;

        }
        /// <summary>
        /// 记录日志
        /// </summary>
        public static void WriteLog(string logStr)
        {
            lock (WriteLogLock)
            {
                // The relative path resolves against the process working directory, and Create
                // does nothing when the folder already exists.
                DirectoryInfo dif = new DirectoryInfo("log");
                dif.Create();

                // FileMode.Append creates the file if missing and writes at its end, so each
                // calendar day gets its own file and earlier lines are kept.
                FileStream fileStream = new FileStream("log\\" + DateTime.Now.ToString("yyyy-MM-dd") + ".log", FileMode.Append);
                // Each line is the timestamp with milliseconds, three spaces, the message and
                // CRLF, encoded with the default encoding.
                string s = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss:fff") + "   ";
                byte[] tbyte = System.Text.Encoding.Default.GetBytes(s + logStr + "\r\n");
                fileStream.Write(tbyte, 0, tbyte.Length);
                fileStream.Flush();
                fileStream.Close();
            }
        }
        /// <summary>
        /// 打开文件或网页
        /// </summary>
        public static void OpenLink(string linkStr)
        {
            try
            {
                // Any exception from Process.Start is swallowed, so the caller cannot tell whether
                // anything was launched.
                Process.Start(linkStr);

            }
            catch
            {
            }


        }
    }
}
