/*
 * Reads one Creative's linear data: its duration and skip offset in seconds, the single MP4 file
 * to play, the first URL for each tracking event, and the click URLs. initWithXml fills the public
 * fields in that order, and ADPixel and ADPixelWrapper read them afterwards to choose the media
 * and send tracking requests.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace WelneRix.elleria
{
    class ADPixelCreative
    {
        /// <summary>
        /// Starts empty so that lookups still work when no Linear element is found.
        /// </summary>
        public Dictionary<string, string> trackingEvents = new Dictionary<string, string>();
        public string clickThrough;
        public List<string> clickTrackings;
        public int duration;
        public int skipOffset;
        public string mediaTypeDelivery;
        public int mediaTypeWidth;
        public int mediaTypeHeight;
        public int mediaBitrate;
        public string mediaType;
        public string mediaUrl;

        public void initWithXml(XmlNode node)
        {
            XmlNode xmlNode = node.SelectSingleNode("//Linear");

            if (xmlNode != null)
            {
                try
                {
                    if (xmlNode.SelectSingleNode("//Duration") != null)
                    {
                        // The text is read as a TimeSpan, so "00:00:30" gives 30; the cast drops
                        // fractions of a second.
                        duration = (int)(TimeSpan.Parse(xmlNode.SelectSingleNode("//Duration").InnerText).TotalSeconds);
                    }
                    // A percentage uses the duration read just above, so it must come after it;
                    // "25%" of 30 seconds is 7.5, which Convert.ToInt32 rounds to 8. Any other
                    // value is read as a time, so "00:00:05" gives 5. A parse error ends the block
                    // and keeps the values set so far.
                    if (xmlNode.Attributes["skipoffset"] != null)
                    {
                        string skip = xmlNode.Attributes["skipoffset"].Value;
                        if (skip.IndexOf("%") >= 0)
                        {
                            double percent = double.Parse(skip.Substring(0, skip.Length - 1)) / 100;
                            if (duration > 0)
                            {
                                skipOffset = Convert.ToInt32(duration * percent);
                            }
                        }
                        else
                        {
                            skipOffset = (int)(TimeSpan.Parse(skip).TotalSeconds);
                        }
                    }
                }
                catch (Exception)
                {
                }

                // Not reset for each file, so a file without a bitrate attribute reuses the
                // previous file's value.
                int currbit = 0;

                XmlNodeList mediaFiles = xmlNode.SelectNodes("//MediaFile");

                // Keeps the first MP4 above 700 and stops there; otherwise keeps the highest
                // bitrate up to 700, with a later equal one replacing an earlier one. Bitrates 500
                // then 800 take 500 first, then 800 replaces it and ends the loop; 300 then 600
                // keep 600.
                foreach (XmlNode mediaFile in mediaFiles)
                {
                    if (mediaFile.Attributes["type"].Value != "video/mp4")
                    {
                        continue;
                    }
                    if (mediaFile.Attributes["bitrate"] != null)
                    {
                        currbit = Convert.ToInt32(mediaFile.Attributes["bitrate"].Value);
                    }

                    if (currbit > 700)
                    {
                        mediaTypeDelivery = mediaFile.Attributes["delivery"].Value;
                        mediaTypeWidth = Convert.ToInt32(mediaFile.Attributes["width"].Value);
                        mediaTypeHeight = Convert.ToInt32(mediaFile.Attributes["height"].Value);
                        mediaBitrate = currbit;
                        mediaUrl = mediaFile.InnerText.Trim();
                        mediaType = mediaFile.Attributes["type"].Value;
                        break;
                    }
                    else
                    {
                        if (currbit >= mediaBitrate)
                        {
                            mediaTypeDelivery = mediaFile.Attributes["delivery"].Value;
                            mediaTypeWidth = Convert.ToInt32(mediaFile.Attributes["width"].Value);
                            mediaTypeHeight = Convert.ToInt32(mediaFile.Attributes["height"].Value);
                            mediaBitrate = currbit;
                            mediaUrl = mediaFile.InnerText.Trim();
                            mediaType = mediaFile.Attributes["type"].Value;
                        }
                    }
                }

                // TrackingEvents
                trackingEvents = new Dictionary<string, string>();
                XmlNodeList trackingNodes = xmlNode.SelectNodes("//Tracking");
                foreach (XmlNode trackingNode in trackingNodes)
                {
                    // Only the first URL for each event name is kept.
                    if (!trackingEvents.ContainsKey(trackingNode.Attributes["event"].Value))
                    {
                        trackingEvents.Add(trackingNode.Attributes["event"].Value, trackingNode.InnerText);
                    }
                }

                XmlNode videoClicksNode = xmlNode.SelectSingleNode("//VideoClicks");
                if (videoClicksNode != null)
                {
                    if (videoClicksNode.SelectSingleNode("//ClickThrough") != null)
                    {
                        clickThrough = videoClicksNode.SelectSingleNode("//ClickThrough").InnerText;
                    }

                    // The list is made only when VideoClicks exists, so otherwise clickTrackings
                    // stays null; empty texts are left out.
                    XmlNodeList clickTrackingNodes = xmlNode.SelectNodes("//ClickTracking");
                    if (clickTrackingNodes != null)
                    {
                        clickTrackings = new List<string>();
                        foreach (XmlNode clickTrackingNode in clickTrackingNodes)
                        {
                            if (!string.IsNullOrEmpty(clickTrackingNode.InnerText))
                            {
                                clickTrackings.Add(clickTrackingNode.InnerText);
                            }
                        }
                    }
                }
            }
        }
    }
}
