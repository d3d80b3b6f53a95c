/*
 * Gathers timing and outcome data for one ad play through a series of events, then uploads it as
 * JSON once. trackEvent takes an event number and an object that depends on the event.
 * EVENT_REQUEST_AD_START must come first because it sets the upload address, and
 * EVENT_PLAY_FOR_AD_INIT sets the start time that later timings count from. uploadTrackData sends
 * only the fields that have left their -1 or null defaults, wrapped in the device data from
 * ADCommon.RequestData.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WelneRix.elleria
{
    class ADTrack
    {
        public const int EVENT_REQUEST_AD_START = 1;
        public const int EVENT_REQUEST_AD_END = 2;
        public const int EVENT_PLAY_FOR_AD_INIT = 3;
        public const int EVENT_PREPARED = 4;
        public const int EVENT_SKIP = 5;
        public const int EVENT_ERROR = 6;
        public const int EVENT_END = 7;

        /// <summary>
        /// A field still at -1 counts as unset and is left out of the upload.
        /// </summary>
        public int is_send = -1;
        public int ad_request_status = -1;
        public long init_time = -1;
        public int is_local = -1;
        public int prepared = -1;
        public int skip = -1;
        public int is_error = -1;
        public int end_time = -1;
        public string track_url;
        public string ad_url;
        public string play_url;
        public string ad_id;
        public string ad_request_result;

        /// <summary>
        /// One switch shared by all instances; while it is false, uploadTrackData sends nothing.
        /// </summary>
        public static bool uploadTrackStatus = false;

        public void trackEvent(int event_id, object data)
        {
            try
            {
                DateTime startTime = new DateTime(1970, 1, 1);
                // Whole seconds since the Unix epoch; a tick is 100 nanoseconds, so dividing the
                // tick difference by ten million gives seconds.
                long time = (DateTime.UtcNow.Ticks - startTime.Ticks) / 10000000;

                // A data object of the wrong type or a missing key throws, the catch discards the
                // exception, and fields set before the throw keep their new values.
                switch (event_id)
                {
                    case EVENT_REQUEST_AD_START:
                        // Expects the dictionary from ADCommon.FindAdByType; "pixelmedia-pre" gets
                        // the first upload address and every other vendor gets the second.
                        Dictionary<string, string> dAd = (Dictionary<string, string>)data;
                        ad_url = dAd["adUrl"];
                        string vendor = dAd["vendor"];
                        if (vendor == "pixelmedia-pre")
                        {
                            track_url = "http://ads.example/api/pixel/media/video/error_track";
                        }
                        else
                        {
                            track_url = "http://ads.example/api/yahoo/video/error_track";
                        }
                        break;
                    case EVENT_REQUEST_AD_END:
                        ad_request_status = 1;
                        // A null adId from ADPixel is recorded as a failed request; play_url is
                        // the media file the creative chose.
                        ADPixel pAd = (ADPixel)data;
                        if (pAd.adId != null)
                        {
                            ad_id = pAd.adId;
                            play_url = pAd.creative.mediaUrl;
                            ad_request_result = "result is success";
                        }
                        else
                        {
                            ad_request_result = "result is error";
                        }
                        break;
                    case EVENT_PLAY_FOR_AD_INIT:
                        init_time = time;
                        string play_init_data = (string)data;
                        if (play_init_data == "local")
                        {
                            is_local = 1;
                        }
                        break;
                    case EVENT_PREPARED:
                        // Seconds since the init event; init at 100 and prepared at 103 give 3.
                        prepared = Convert.ToInt32(time - init_time);
                        break;
                    case EVENT_SKIP:
                        skip = Convert.ToInt32(time - init_time);
                        break;
                    case EVENT_ERROR:
                        is_error = 1;
                        break;
                    case EVENT_END:
                        end_time = (int)data;
                        break;
                    default:
                        break;
                }
            }
            catch (Exception)
            {

            }
        }

        public void uploadTrackData()
        {
            if (!uploadTrackStatus)
            {
                return;
            }

            // Stops a second upload from the same instance; the flag is set once the post has
            // started.
            if (is_send == 1)
            {
                return;
            }

            // Without EVENT_REQUEST_AD_START there is no address, so nothing is sent.
            if (track_url == null)
            {
                return;
            }
            JObject track_data = new JObject();

            // Always included, as -1 when the end of the request was never recorded.
            track_data["ad_request_status"] = ad_request_status;
            if (ad_url != null)
            {
                track_data["ad_url"] = ad_url;
            }
            if (ad_request_result != null)
            {
                track_data["ad_request_result"] = ad_request_result;
            }
            if (ad_id != null)
            {
                track_data["ad_id"] = ad_id;
            }
            if (play_url != null)
            {
                track_data["play_url"] = play_url;
            }
            if (init_time >= 0)
            {
                track_data["init_time"] = init_time;
            }
            if (prepared >= 0)
            {
                track_data["prepared"] = prepared;
            }
            if (is_local >= 0)
            {
                track_data["is_local"] = is_local;
            }
            if (skip >= 0)
            {
                track_data["skip"] = skip;
            }
            if (is_error >= 0)
            {
                track_data["is_error"] = is_error;
            }
            if (end_time >= 0)
            {
                track_data["end_time"] = end_time;
            }
            track_data["timestamp"] = Util.CurrentTimeStamp;

            JObject reqData = ADCommon.RequestData();
            reqData["data"] = track_data;

            HttpRequest.DoPostDirectAsync(track_url, JsonConvert.SerializeObject(reqData), false, null);

            is_send = 1;
        }
    }
}
