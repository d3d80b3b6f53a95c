/*
 * Fetches a remote JSON configuration on a background thread and passes the whole JSON object to
 * the caller's callback when its version is newer than Client_Version. The same response can also
 * switch on ADTrack.uploadTrackStatus through its "trackad" field.
 */
using WelneRix.elleria;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Net;
using System.Threading;
namespace WelneRix.models
{
	class ClientUpgrade
	{
		public delegate void CheckUpgradeDelegate(JObject upgradeInfo);
		private ClientUpgrade.CheckUpgradeDelegate checkUpgradeDelegate;
		public void CheckVersion(ClientUpgrade.CheckUpgradeDelegate callback)
		{
			this.checkUpgradeDelegate = callback;
			// The callback runs on this worker thread, so UI code inside it has to marshal back to
			// the form's thread.
			new Thread(new ThreadStart(this.checkVersionFromServer))
			{
				IsBackground = true
			}.Start();
		}
		private static int CompareVersions(string remote, string local)
		{
			Version remoteVersion;
			Version localVersion;
			if (Version.TryParse(remote, out remoteVersion) && Version.TryParse(local, out localVersion))
			{
				return remoteVersion.CompareTo(localVersion);
			}
			// This is reached only when either string fails to parse as a Version. For example,
			// "1.10" against "1.9" parses and gives 1, while non-numeric tags fall back to a
			// culture-sensitive string comparison.
			return string.Compare(remote, local);
		}
		private void checkVersionFromServer()
		{
			string url = "http://config.example/api/configurations/yingshi_windows_version.json";
			HttpResponse httpResponse = HttpRequest.DoGet(url);
			if (httpResponse != null && httpResponse.StatusCode == HttpStatusCode.OK)
			{
				JObject jObject = (JObject)JsonConvert.DeserializeObject(httpResponse.Content);
				string version = Convert.ToString(jObject["version"]);
				if (jObject["trackad"] != null && Convert.ToString(jObject["trackad"]) == "yes")
				{
					ADTrack.uploadTrackStatus = true;
				}
				if (string.IsNullOrEmpty(version))
				{
					return;
				}
				if (CompareVersions(version, Client.Client_Version) > 0)
				{
					this.checkUpgradeDelegate(jObject);
				}
			}
		}
	}
}
