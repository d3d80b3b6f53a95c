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
		public static void SetDevideoInfo()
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
			string text = null;
			Rectangle bounds = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
			text = bounds.Width + "," + Screen.PrimaryScreen.Bounds.Height;
			return text;
		}
		public static string getSource()
		{
			string filePath = Directory.GetCurrentDirectory() + "\\source.txt";
			return Util.ReadFile(filePath);
		}
		public static string getUid()
		{
			string text = "";
			try
			{
				ManagementClass managementClass = new ManagementClass("Win32_NetworkAdapterConfiguration");
				ManagementObjectCollection instances = managementClass.GetInstances();
				using (ManagementObjectCollection.ManagementObjectEnumerator enumerator = instances.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						ManagementObject managementObject = (ManagementObject)enumerator.Current;
						if ((bool)managementObject["IPEnabled"])
						{
							text = text + managementObject["MacAddress"].ToString() + " ";
							break;
						}
					}
				}
				instances = null;
				managementClass = null;
			}
			catch (Exception)
			{
				text = "abcd-0123-efgh-4567";
			}
			return Client.Md5ForString(text.Trim());
		}
		public static string getVersion()
		{
			return Assembly.GetExecutingAssembly().GetName().Version.ToString();
		}
		private static string Md5ForString(string str)
		{
			string text = str;
			string text2 = "";
			MD5 mD = MD5.Create();
			byte[] array = mD.ComputeHash(Encoding.UTF8.GetBytes(text));
			for (int i = 0; i < array.Length; i++)
			{
				byte b = array[i];
				text2 += b.ToString("X");
			}
			return text2;
		}
	}
}
