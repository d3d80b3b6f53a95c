/*
 * Holds one parsed video ad description and sends its tracking requests as playback moves along.
 * initWithXml reads the first Ad element. When that element holds a Wrapper, the wrapper's own
 * data goes into an ADPixelWrapper, and the ad it points to is fetched and parsed instead. The
 * tracking methods then send GET requests for each event to the ad's creative and, when there is a
 * wrapper, to the wrapper's creative too, without waiting for replies. A null adId after
 * initWithXml means no usable ad was read.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace WelneRix.elleria
{
    class ADPixel
    {
        /// <summary>
        /// Null until a description is read; ADTrack uses this to tell a successful request from a
        /// failed one.
        /// </summary>
        public string adId;
        public string adType;
        public string adTitle = "";
        public string error;
        public List<string> impressions;
        public ADPixelCreative creative;
        public ADPixelWrapper wrapper;

        /// <summary>
        /// Each flag is set once its quarter mark has been sent, so later calls at the same second
        /// send nothing more; a new instance starts with all three false.
        /// </summary>
        public bool TrackingFirstQuartileStatus;
        public bool TrackingMidpointStatus;
        public bool TrackingThirdQuartileStatus;

        public void initWithXml(XmlDocument xmlDocument)
        {
            try
            {
                // An XPath starting with "//" searches the whole document that owns the node, not
                // only its children, so each lookup below finds the first match anywhere in that
                // document.
                XmlNode ad = xmlDocument.SelectSingleNode("//Ad");
                if (ad == null)
                {
                    return;
                }

                // With a Wrapper, the fetched ad replaces ad; if the fetch gives no Ad, the method
                // stops with adId still null.
                XmlNode wrapper = ad.SelectSingleNode("//Wrapper");
                if (wrapper != null)
                {
                    this.wrapper = new ADPixelWrapper();
                    this.wrapper.initWithXml(wrapper);

                    ad = this.wrapper.getActualAd();

                    if (ad == null)
                    {
                        return;
                    }
                }

                // An Ad without an id attribute throws here, and the catch clears adId.
                adId = ad.Attributes["id"].Value;

                // Only an InLine element fills the fields below; without one, adId is set but
                // creative and impressions stay null.
                if (ad.SelectSingleNode("//InLine") != null)
                {
                    adType = "inline";
                    ad = ad.SelectSingleNode("//InLine");

                    if (ad.SelectSingleNode("//AdTitle") != null)
                    {
                        adTitle = ad.SelectSingleNode("//AdTitle").InnerText;
                    }
                    if (ad.SelectSingleNode("//Error") != null)
                    {
                        error = ad.SelectSingleNode("//Error").InnerText;
                    }

                    impressions = new List<string>();
                    // Impressions are read from the ad's own document, the fetched wrapper target
                    // when there is one; the wrapper's own impressions are kept in the wrapper.
                    XmlNodeList impressionNodes = ad.SelectNodes("//Impression");
                    foreach (XmlNode impressionNode in impressionNodes)
                    {
                        impressions.Add(impressionNode.InnerText);
                    }

                    creative = new ADPixelCreative();
                    // Only the first Creative is read; on an empty list the indexer gives null,
                    // which skips the parse and leaves an empty creative.
                    ad = ad.SelectNodes("//Creative")[0];

                    if (ad != null)
                    {
                        creative.initWithXml(ad);
                    }
                }
            }
            catch (Exception)
            {
                // A description that fails part way counts as no ad.
                adId = null;
            }
        }


        /// <summary>
        /// Sends each non-empty impression and the creative's start event, then the wrapper's
        /// impressions and start event; the wrapper's impressions are sent without the empty check.
        /// </summary>
        public void doStartTrackingAsync()
        {
            if (impressions != null)
            {
                foreach (string impression in impressions)
                {
                    if (!string.IsNullOrEmpty(impression))
                    {
                        HttpRequest.DoGetAsync(impression, null);
                    }
                }
            }

            if (creative.trackingEvents.ContainsKey("start"))
            {
                HttpRequest.DoGetAsync(creative.trackingEvents["start"], null);
            }

            if (wrapper != null)
            {
                if (wrapper.impressions != null)
                {
                    foreach (string impression in wrapper.impressions)
                    {
                        HttpRequest.DoGetAsync(impression, null);
                    }
                }

                if (wrapper.creative.trackingEvents.ContainsKey("start"))
                {
                    HttpRequest.DoGetAsync(wrapper.creative.trackingEvents["start"], null);
                }
            }
        }

        /// <summary>
        /// Each complete URL is sent only if its creative lists one.
        /// </summary>
        public void doEndTrackingAsync()
        {
            if (creative.trackingEvents.ContainsKey("complete"))
            {
                HttpRequest.DoGetAsync(creative.trackingEvents["complete"], null);
            }

            if (wrapper != null)
            {
                if (wrapper.creative.trackingEvents.ContainsKey("complete"))
                {
                    HttpRequest.DoGetAsync(wrapper.creative.trackingEvents["complete"], null);
                }
            }
        }

        /// <summary>
        /// Integer division; for example a duration of 30 gives marks at 7, 15 and 22 seconds. Only
        /// an exact match of current_time sends a ping, so a skipped second misses that mark.
        /// </summary>
        public void doPlayingTrackingAsync(int current_time, int duration)
        {
            // The marks are tested as one else-if chain, so when two of them fall on the same
            // second only the first is ever sent: a duration of 2 gives marks 0, 1 and 1, and the
            // third quartile never fires.
            int first_quartile = duration / 4;
            int midpoint = duration / 2;
            int third_quartile = duration * 3 / 4;

            if (current_time == first_quartile)
            {
                if (TrackingFirstQuartileStatus == false)
                {
                    if (creative.trackingEvents.ContainsKey("firstQuartile"))
                    {
                        HttpRequest.DoGetAsync(creative.trackingEvents["firstQuartile"], null);
                    }

                    if (wrapper != null)
                    {
                        if (wrapper.creative.trackingEvents.ContainsKey("firstQuartile"))
                        {
                            HttpRequest.DoGetAsync(wrapper.creative.trackingEvents["firstQuartile"], null);
                        }
                    }

                    // Set after the sends, so a later call at this second returns without sending
                    // again.
                    TrackingFirstQuartileStatus = true;
                }
                else
                {
                    return;
                }
            }
            else if (current_time == midpoint)
            {
                if (TrackingMidpointStatus == false)
                {
                    if (creative.trackingEvents.ContainsKey("midpoint"))
                    {
                        HttpRequest.DoGetAsync(creative.trackingEvents["midpoint"], null);
                    }

                    if (wrapper != null)
                    {
                        if (wrapper.creative.trackingEvents.ContainsKey("midpoint"))
                        {
                            HttpRequest.DoGetAsync(wrapper.creative.trackingEvents["midpoint"], null);
                        }
                    }

                    TrackingMidpointStatus = true;
                }
                else
                {
                    return;
                }
            }
            else if (current_time == third_quartile)
            {
                if (TrackingThirdQuartileStatus == false)
                {
                    if (creative.trackingEvents.ContainsKey("thirdQuartile"))
                    {
                        HttpRequest.DoGetAsync(creative.trackingEvents["thirdQuartile"], null);
                    }

                    if (wrapper != null)
                    {
                        if (wrapper.creative.trackingEvents.ContainsKey("thirdQuartile"))
                        {
                            HttpRequest.DoGetAsync(wrapper.creative.trackingEvents["thirdQuartile"], null);

                        }
                    }

                    TrackingThirdQuartileStatus = true;
                }
                else
                {
                    return;
                }
            }
        }

        /// <summary>
        /// A null list, which is what the creative keeps when VideoClicks was absent, is skipped.
        /// </summary>
        public void doClickTrackingAsync()
        {
            if (creative.clickTrackings != null)
            {
                foreach (string clickTracking in creative.clickTrackings)
                {
                    HttpRequest.DoGetAsync(clickTracking, null);
                }
            }

            if (wrapper != null)
            {
                if (wrapper.creative.clickTrackings != null)
                {
                    foreach (string clickTracking in wrapper.creative.clickTrackings)
                    {
                        HttpRequest.DoGetAsync(clickTracking, null);
                    }
                }
            }
        }

        /// <summary>
        /// Sent to the creative and to the wrapper's creative, each only when it lists a skip URL.
        /// </summary>
        public void doSkipTrackingAsync()
        {
            if (creative.trackingEvents.ContainsKey("skip"))
            {
                HttpRequest.DoGetAsync(creative.trackingEvents["skip"], null);
            }

            if (wrapper != null)
            {
                if (wrapper.creative.trackingEvents.ContainsKey("skip"))
                {
                    HttpRequest.DoGetAsync(wrapper.creative.trackingEvents["skip"], null);
                }
            }
        }

        /// <summary>
        /// Works like the skip method, using the closeLinear event.
        /// </summary>
        public void doCloseTrackingAsync()
        {
            if (creative.trackingEvents.ContainsKey("closeLinear"))
            {
                HttpRequest.DoGetAsync(creative.trackingEvents["closeLinear"], null);
            }

            if (wrapper != null)
            {
                if (wrapper.creative.trackingEvents.ContainsKey("closeLinear"))
                {
                    HttpRequest.DoGetAsync(wrapper.creative.trackingEvents["closeLinear"], null);
                }
            }
        }

        /// <summary>
        /// The text of the Error element is itself the request URL, first for the ad and then for
        /// the wrapper.
        /// </summary>
        public void doErrorTrackingAsync()
        {
            if (error != null)
            {
                HttpRequest.DoGetAsync(error, null);
            }

            if (wrapper != null)
            {
                if (wrapper.error != null)
                {
                    HttpRequest.DoGetAsync(wrapper.error, null);
                }
            }
        }
    }
}
