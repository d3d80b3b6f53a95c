/*
 * Picks which ad vendor to use for an ad type from a JSON configuration and turns the chosen entry
 * into a small string dictionary for the player. The configuration lives in a static field that
 * FindAdByType and FindAdByVendor fill lazily from the copy stored through models.Config.
 * loadSiteConfiguration fetches a fresh copy on a background thread and replaces both the field
 * and the stored copy. FindAdByType records the drawn vendor in current_vendor, which
 * INTERSTITIAL_TRACKING_EVENT_URL reads, so that property follows the most recent draw.
 * RequestData builds the device description that goes with the configuration request and with
 * ADTrack's upload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WelneRix.elleria
{
    class ADCommon
    {
        /// <summary>
        /// Built with a backslash separator under the application data path.
        /// </summary>
        public static string AD_CACHE_PATH
        {
            get
            {
                return Util.ApplicationDataPath + "\\ad-caches";
            }
        }

        /// <summary>
        /// Depends on the last vendor drawn by FindAdByType. A vendor containing "-vast-pre" loses
        /// its last nine characters, the length of that suffix, so "abc-vast-pre" puts "abc" into
        /// the path.
        /// </summary>
        public static string INTERSTITIAL_TRACKING_EVENT_URL
        {
            get
            {
                string base_tracking_event_url = "http://ads.example/api/pixel/media/video/";
                if (current_vendor == "yahoo-pre")
                {
                    base_tracking_event_url = "http://ads.example/api/yahoo/video/";
                }

                if (current_vendor.IndexOf("-vast-pre") != -1)
                {
                    int length = current_vendor.Length;
                    string url = current_vendor.Substring(0, length - 9);
                    base_tracking_event_url = "http://ads.example/api/" + url + "/video/";
                }

                return base_tracking_event_url;
            }
        }

        public const string KEY = "YOUR_API_KEY";

        /// <summary>
        /// Parsed configuration shared by all callers; it stays null until it is first read from
        /// storage or from the server.
        /// </summary>
        private static JObject configuration = null;
        private static string current_vendor;

        /// <summary>
        /// Returns null when there is no configuration, no entry list for the type or no positive
        /// total weight, or when any step throws, because every exception is swallowed here.
        /// </summary>
        public static Dictionary<string, string> FindAdByType(string type)
        {
            Dictionary<string, string> ad = null;
            try
            {
                if (configuration == null)
                {
                    string conf = models.Config.GetValue(models.Config.AD_CONFIGURATION_KEY);
                    if (conf != null)
                        configuration = (JObject)JsonConvert.DeserializeObject(conf);
                }
                
                if (configuration != null)
                {
                    string interstitial = "0";
                    // Defaults to "0" when the configuration gives no interval, and is passed on
                    // as a string.
                    if (configuration["intervals"] != null && configuration["intervals"]["interstitial"] != null)
                    {
                        interstitial = Convert.ToString(configuration["intervals"]["interstitial"]);
                    }

                    if (configuration["vendors"] != null && configuration["vendors"][type] != null)
                    {

                        int total_weight = 0;

                        Dictionary<string, int> ads_weight = new Dictionary<string, int>();
                        Dictionary<string, JObject> vendors = new Dictionary<string, JObject>();

                        // Each entry in the type's list is an object with vendor and weight; only
                        // the first entry for each vendor is kept in ads_weight and vendors.
                        int ads_length = configuration["vendors"][type].Count();
                        for (int i = 0; i < ads_length; i++)
                        {
                            JObject objItem = (JObject)configuration["vendors"][type][i];
                            string vendor = Convert.ToString(objItem["vendor"]);
                            int weight = Convert.ToInt32(objItem["weight"]);

                            // Entries for "bravovel" are never chosen and add nothing to the total
                            // weight.
                            if (vendor != "bravovel")
                            {
                                total_weight += weight;

                                if (!ads_weight.ContainsKey(vendor))
                                {
                                    ads_weight.Add(vendor, weight);
                                    vendors.Add(vendor, objItem);
                                }
                            }
                        }

                        if (total_weight > 0)
                        {
                            string rand_vendor = RandVendor(total_weight, ads_weight);
                            // Stored before the null check, so a draw that returns null leaves
                            // current_vendor null.
                            current_vendor = rand_vendor;
                            if (rand_vendor != null)
                            {
                                // A key with fewer than three comma-separated parts makes
                                // getAdDictionary throw, and the catch below turns that into a
                                // null result.
                                ad = getAdDictionary(vendors[rand_vendor]);
                                ad.Add("vendor", rand_vendor);
                                ad.Add("adInterstitial", interstitial);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return ad;
        }

        /// <summary>
        /// Weighted draw: a number from 1 to total_weight is matched against running sums of the
        /// weights, taken in ascending weight order. For weights a=2 and b=3 the total is 5; a
        /// covers draws 1 and 2 and b covers 3 to 5, so b wins three times in five.
        /// </summary>
        private static string RandVendor(int total_weight, Dictionary<string, int> ads_weight)
        {
            Random rd = new Random();
            int rand_num = rd.Next(1, total_weight + 1);
            var items = from pair in ads_weight orderby pair.Value select pair;
            int num = 0;
            foreach (KeyValuePair<string, int> objDic in items)
            {
                num += objDic.Value;
                if (rand_num <= num)
                {
                    return objDic.Key;
                }
            }
            return null;
        }

        /// <summary>
        /// Splits the entry's key on commas into skip time, play type and ad URL, in that order,
        /// and trims spaces; "5, 1, u" gives "5", "1" and "u". Any parts after the third are
        /// ignored.
        /// </summary>
        private static Dictionary<string, string> getAdDictionary(JObject ad)
        {
            Dictionary<string, string> ad_dictionary = new Dictionary<string, string>();
            string vendor = Convert.ToString(ad["vendor"]);
            string key = Convert.ToString(ad["key"]);
            string[] keys = key.Split(',');
            string skipTime = keys[0].Trim();
            string playType = keys[1].Trim();
            string adUrl = keys[2].Trim();
            ad_dictionary.Add("skipTime", skipTime);
            ad_dictionary.Add("playType", playType);
            ad_dictionary.Add("adUrl", adUrl);
            return ad_dictionary;

        }

        /// <summary>
        /// Looks only at the first interstitial entry and returns data only when that entry's
        /// vendor and the argument are both "pixelmedia-pre"; otherwise, or on any exception, it
        /// returns null. Unlike FindAdByType, the result has no vendor key and current_vendor is
        /// not touched.
        /// </summary>
        public static Dictionary<string, string> FindAdByVendor(string vendor)
        {
            Dictionary<string, string> ad = null;
            try
            {
                if (configuration == null)
                {
                    string conf = models.Config.GetValue(models.Config.AD_CONFIGURATION_KEY);
                    if (conf != null)
                        configuration = (JObject)JsonConvert.DeserializeObject(conf);
                }
                
                if (configuration != null && configuration["vendors"] != null && configuration["vendors"]["interstitial"] != null)
                {
                    JObject objVendor = (JObject)configuration["vendors"]["interstitial"][0];
                    // Serialising the token without formatting and trimming the quotes gives the
                    // plain value of a JSON string.
                    string v = objVendor["vendor"].ToString(Newtonsoft.Json.Formatting.None).Trim('\"');
                    string key = objVendor["key"].ToString(Newtonsoft.Json.Formatting.None).Trim('\"');

                    if (v == vendor && vendor == "pixelmedia-pre")
                    {
                        string[] keys = key.Split(',');
                        string skipTime = keys[0].Trim();
                        string playType = keys[1].Trim();
                        string adUrl = keys[2].Trim();
                        string interstitial = "0";
                        if (configuration["intervals"] != null && configuration["intervals"]["interstitial"] != null)
                        {
                            interstitial = Convert.ToString(configuration["intervals"]["interstitial"]);
                        }

                        ad = new Dictionary<string, string>();
                        ad.Add("skipTime", skipTime);
                        ad.Add("playType", playType);
                        ad.Add("adUrl", adUrl);
                        ad.Add("adInterstitial", interstitial);
                    }
                }
            }
            catch (Exception)
            {
            }
            return ad;
        }

        /// <summary>
        /// A background thread lets the caller go on at once and does not keep the process alive at
        /// exit.
        /// </summary>
        public void loadSiteConfiguration()
        {
            System.Threading.Thread thread = new System.Threading.Thread(new System.Threading.ThreadStart(loadFromServer));
            thread.IsBackground = true;
            thread.Start();
        }

        private void loadFromServer()
        {
            JObject reqData = RequestData();
            reqData["key"] = KEY;
            string url = "http://ads.example/api/sites";
            HttpResponse response = HttpRequest.DoPostDirect(url, JsonConvert.SerializeObject(reqData), false);
            // A missing, empty or non-OK response leaves the current configuration as it is.
            if (response != null && !string.IsNullOrEmpty(response.Content) && response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                try
                {
                    // The field is replaced before the stored copy, so content that does not parse
                    // as a JSON object changes neither.
                    configuration = (JObject)JsonConvert.DeserializeObject(response.Content);
                    models.Config.SetValue(models.Config.AD_CONFIGURATION_KEY, response.Content);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Returns a new object holding only "device", filled from the client fields with a fixed
        /// package_name; callers add their own top-level fields to it.
        /// </summary>
        public static JObject RequestData()
        {
            JObject device = new JObject();
            device["udid"] = models.Client.Client_Uid;
            device["channel"] = models.Client.Client_Source;
            device["os_version"] = models.Client.Client_Os;
            device["app_version"] = models.Client.Client_Version;
            device["model"] = models.Client.Client_Device;
            device["resolution"] = models.Client.Client_Resolution;
            device["locale"] = models.Client.Client_Local;
            device["package_name"] = "windows_pc";

            JObject reqData = new JObject();
            reqData["device"] = device;
            return reqData;
        }
    }
}
