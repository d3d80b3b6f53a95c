/*
 * Gathers a snapshot of the machine and the build into static fields that other code reads after
 * SetDeviceInfo has run. The id is an MD5 hex digest of the first IP-enabled network adapter's MAC
 * address, falling back to a fixed string when the WMI query throws. The source tag is read from a
 * text file.
 */
using System;
using System.Data;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Management;
using System.Security.Cryptography;
using System.Drawing;
using System.Globalization;
namespace WelneRix.models
{
	class Client
	{
		public static string Client_Uid;
		public static string Client_Version;
		public static string Client_Source;
		public static string Client_Os;
		public static string Client_Language;
		public static string Client_Resolution;
		public static string Client_Device;
		public static string Client_Brand;
		public static string Client_Local;
		/// <summary>
		/// Must run before anything reads the Client_ fields, including ClientUpgrade's version
		/// comparison, because they stay null until then.
		/// </summary>
		public static void SetDeviceInfo()
		{
			Client.Client_Uid = Client.getUid();
			Client.Client_Version = Client.getVersion();
			Client.Client_Source = Client.getSource();
			Client.Client_Os = Environment.OSVersion.ToString();
			Client.Client_Language = CultureInfo.CurrentUICulture.Name;
			Client.Client_Resolution = Client.getResolution();
			Client.Client_Device = "PC";
			Client.Client_Brand = "WINDOWS";
			Client.Client_Local = TimeZoneInfo.Local.Id;
		}
		public static string getResolution()
		{
			Rectangle bounds = Screen.PrimaryScreen.Bounds;
			return bounds.Width + "," + bounds.Height;
		}
		public static string getSource()
		{
			// The path is built from the current working directory, so the folder the process is
			// started from decides which file is read.
			string filePath = Directory.GetCurrentDirectory() + "\\source.txt";
			return Util.ReadFile(filePath);
		}
		public static string getUid()
		{
			string macAddress = "";
			try
			{
				ManagementClass managementClass = new ManagementClass("Win32_NetworkAdapterConfiguration");
				foreach (ManagementObject managementObject in managementClass.GetInstances())
				{
					if ((bool)managementObject["IPEnabled"])
					{
						// Only the first adapter with IPEnabled set contributes, because of the
						// break, and the Trim below removes the trailing space.
						macAddress = macAddress + managementObject["MacAddress"].ToString() + " ";
						break;
					}
				}
			}
			catch (Exception)
			{
				macAddress = "abcd-0123-efgh-4567";
			}
			return Client.Md5ForString(macAddress.Trim());
		}
		public static string getVersion()
		{
			return Assembly.GetExecutingAssembly().GetName().Version.ToString();
		}
		private static string Md5ForString(string str)
		{
			string hash = "";
			MD5 md5 = MD5.Create();
			byte[] bytes = md5.ComputeHash(Encoding.UTF8.GetBytes(str));
			for (int i = 0; i < bytes.Length; i++)
			{
				byte b = bytes[i];
				// "X" does not pad, so byte 0x0A becomes "A" and the digest can be shorter than 32
				// characters.
				hash += b.ToString("X");
			}
			return hash;
		}
	}
}
