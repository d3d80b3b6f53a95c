using System.Collections.Generic;
using System.Xml;
using WelneRix.elleria;
using WelneRix.models;
using Xunit;

namespace WelneRix.Tests
{
    public class AdTests : Fixture
    {
        /// <summary>
        /// An inline ad whose skip offset is a percentage: 25% of the 00:00:40 duration gives 10
        /// seconds. Of its three media files the test expects the 500-bitrate 640x480 mp4 rather
        /// than the webm or the 300-bitrate mp4, and of its two start trackings it expects the
        /// first.
        /// </summary>
        private const string Inline = @"<VAST><Ad id=""ad-1""><InLine><AdTitle>T</AdTitle><Error>http://ads.example/err</Error>
<Impression>http://ads.example/imp</Impression><Creatives><Creative><Linear skipoffset=""25%""><Duration>00:00:40</Duration>
<TrackingEvents><Tracking event=""start"">http://ads.example/start</Tracking><Tracking event=""start"">http://ads.example/second</Tracking></TrackingEvents>
<VideoClicks><ClickThrough>http://shop.example/</ClickThrough><ClickTracking>http://ads.example/click</ClickTracking></VideoClicks>
<MediaFiles><MediaFile type=""video/webm"" bitrate=""900"" delivery=""progressive"" width=""1"" height=""1"">http://cdn.example/a.webm</MediaFile>
<MediaFile type=""video/mp4"" bitrate=""300"" delivery=""progressive"" width=""320"" height=""240"">http://cdn.example/low.mp4</MediaFile>
<MediaFile type=""video/mp4"" bitrate=""500"" delivery=""progressive"" width=""640"" height=""480"">http://cdn.example/mid.mp4</MediaFile>
</MediaFiles></Linear></Creative></Creatives></InLine></Ad></VAST>";

        /// <summary>
        /// Stores an ad configuration with the given vendor list and clears ADCommon's cached
        /// configuration through reflection, so FindAdByType reads the new one rather than one left
        /// from an earlier call.
        /// </summary>
        private static Dictionary<string, string> FindWith(string vendors)
        {
            Config.SetValue("ad_configuration_key", "{\"intervals\":{\"interstitial\":600},\"vendors\":{\"interstitial\":[" + vendors + "]}}");
            SetStatic(typeof(ADCommon), "configuration", null);
            return ADCommon.FindAdByType("interstitial");
        }

        [Fact]
        public void FindAdByTypePicksByWeightSkipsBravovelAndFallsBackToNone()
        {
            // With no configuration stored, no ad is found.
            Assert.Null(ADCommon.FindAdByType("interstitial"));
            // bravovel carries by far the larger weight yet is not picked. The key of
            // pixelmedia-pre splits on commas into skip time, play type and ad URL, with each
            // field trimmed of spaces.
            Dictionary<string, string> ad = FindWith("{\"vendor\":\"bravovel\",\"weight\":50,\"key\":\"1,true,http://b.example\"},{\"vendor\":\"pixelmedia-pre\",\"weight\":1,\"key\":\" 5 , true , http://ads.example/vast \"}");
            Assert.Equal("pixelmedia-pre", ad["vendor"]);
            Assert.Equal("5", ad["skipTime"]);
            Assert.Equal("true", ad["playType"]);
            Assert.Equal("http://ads.example/vast", ad["adUrl"]);
            Assert.Equal("600", ad["adInterstitial"]);
            Assert.Equal("http://ads.example/api/pixel/media/video/", ADCommon.INTERSTITIAL_TRACKING_EVENT_URL);
            // The conditional only makes FindWith run before the static tracking URL is read;
            // picking abc-vast-pre switches that URL to the abc path.
            Assert.Equal("http://ads.example/api/abc/video/", FindWith("{\"vendor\":\"abc-vast-pre\",\"weight\":2,\"key\":\"1,false,u\"}") != null ? ADCommon.INTERSTITIAL_TRACKING_EVENT_URL : null);
            // A zero weight, or a key with fewer than three fields, gives no ad.
            Assert.Null(FindWith("{\"vendor\":\"a\",\"weight\":0,\"key\":\"1,true,u\"}"));
            Assert.Null(FindWith("{\"vendor\":\"a\",\"weight\":3,\"key\":\"1,true\"}"));
        }

        [Fact]
        public void AnInlineAdIsParsedAndAWrapperFetchesTheAdItPointsTo()
        {
            XmlDocument inline = new XmlDocument();
            inline.LoadXml(Inline);
            ADPixel pixel = new ADPixel();
            pixel.initWithXml(inline);
            Assert.Equal("ad-1", pixel.adId);
            Assert.Equal("inline", pixel.adType);
            Assert.Equal(new[] { "http://ads.example/imp" }, pixel.impressions);
            Assert.Equal(40, pixel.creative.duration);
            Assert.Equal(10, pixel.creative.skipOffset);
            Assert.Equal("http://cdn.example/mid.mp4", pixel.creative.mediaUrl);
            Assert.Equal("http://ads.example/start", pixel.creative.trackingEvents["start"]);
            Assert.Equal("http://shop.example/", pixel.creative.clickThrough);

            // The wrapper points at a served copy of the inline ad, so initWithXml fetches it and
            // takes its ad id, while the wrapper keeps its own tag URI and impressions.
            Serve("http://ads.example/vast/actual.xml", Inline);
            XmlDocument wrapper = new XmlDocument();
            wrapper.LoadXml("<VAST><Ad id=\"w\"><Wrapper><VASTAdTagURI>http://ads.example/vast/actual.xml</VASTAdTagURI><Impression>http://ads.example/wrapper-imp</Impression></Wrapper></Ad></VAST>");
            ADPixel wrapped = new ADPixel();
            wrapped.initWithXml(wrapper);
            Assert.Equal("http://ads.example/vast/actual.xml", wrapped.wrapper.vastAdTagUri);
            Assert.Equal(new[] { "http://ads.example/wrapper-imp" }, wrapped.wrapper.impressions);
            Assert.Equal("ad-1", wrapped.adId);

            // The ad's own impressions and the wrapper's are each pinged once, though the wrapper
            // has no creative of its own.
            wrapped.doStartTrackingAsync();
            // The trailing space in each match pins the exact URL ahead of the protocol in the
            // logged request line.
            Assert.True(WaitFor(() => HostLog.Contains("GET http://ads.example/imp ") && HostLog.Contains("GET http://ads.example/wrapper-imp ")));
            // The pause lets a late duplicate ping reach the log before the wrapper's pings are
            // counted.
            System.Threading.Thread.Sleep(500);
            Assert.Single(HostLog.Split('\n'), line => line.StartsWith("GET http://ads.example/wrapper-imp "));
        }

        [Fact]
        public void TheTrackReportIsPostedOnceWithTheFieldsThatWereSet()
        {
            // The upload switch is static, so it is turned off again at the end to keep it from
            // reaching other tests.
            ADTrack.uploadTrackStatus = true;
            ADTrack track = new ADTrack();
            track.trackEvent(ADTrack.EVENT_REQUEST_AD_START, new Dictionary<string, string> { { "adUrl", "http://ads.example/vast" }, { "vendor", "pixelmedia-pre" } });
            track.trackEvent(ADTrack.EVENT_PLAY_FOR_AD_INIT, "local");
            track.trackEvent(ADTrack.EVENT_END, 15);
            // Uploading twice checks that the report is posted only once.
            track.uploadTrackData();
            track.uploadTrackData();
            Assert.True(WaitFor(() => HostLog.Contains("\"end_time\":15")));
            System.Threading.Thread.Sleep(500);
            string log = HostLog;
            Assert.Contains("POST http://ads.example/api/pixel/media/video/error_track HTTP/1.1", log);
            Assert.Contains("\"ad_url\":\"http://ads.example/vast\"", log);
            Assert.Contains("\"is_local\":1", log);
            // No skip event was tracked, so the posted body carries no skip field.
            Assert.DoesNotContain("\"skip\"", log);
            // The first and last positions match, so error_track appears exactly once in the log.
            Assert.Equal(log.IndexOf("error_track"), log.LastIndexOf("error_track"));
            ADTrack.uploadTrackStatus = false;
        }
    }
}
