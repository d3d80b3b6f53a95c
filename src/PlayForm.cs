/*
 * Runs a video player window on libvlc that first tries to show an interstitial ad and then plays
 * the requested video. InitPlayForm stores the video, creates the player with its event callbacks
 * and starts a worker thread that requests the ad. That thread plays the ad from a local cache or
 * from the network, or falls through to StartPlayVideo. StartPlayVideo fetches the video info and
 * an XML list of sources. Each source's script runs in LuaScript to produce segment URLs and
 * durations, and the first source that yields segments plays, unless a completed download supplies
 * local files. libvlc callbacks and worker threads reach the controls through the
 * SynchronizationContext captured in InitPlayForm, and closing the form writes the resume position
 * to the watch history tables.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using System.Timers;
using System.Xml;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Net;
using System.Runtime;
using WelneRix.models;
using WelneRix.downloader;
using WelneRix.elleria;

namespace WelneRix
{
    /// <summary>
    /// Player window. Play state lives in fields shared by the UI thread, the resolver threads, the
    /// download poll timer and the libvlc callback thread, and there is no locking around them.
    /// </summary>
    public class PlayForm : Form
    {
        /// <summary>
        /// libvlc wrapper for the current playback. PlayerStop releases its native player and
        /// instance, so every path that calls PlayerStop and keeps playing calls initVlcPlayer
        /// again before using this field.
        /// </summary>
        private VlcPlayer vlc_player_;
        /// <summary>
        /// Event manager of the current native media player. initVlcPlayer attaches the five
        /// callbacks to it and PlayerStop detaches them.
        /// </summary>
        private IntPtr event_manager;
        /// <summary>
        /// The callback delegates are kept in fields so the garbage collector cannot reclaim them
        /// while native code still holds their function pointers. They are static, so a later
        /// initVlcPlayer on any PlayForm replaces the delegates held here.
        /// </summary>
        private static LibVlcAPI.EventCallBackDelegate _playingDelegate;
        private static LibVlcAPI.EventCallBackDelegate _stoppedDelegate;
        private static LibVlcAPI.EventCallBackDelegate _timeChangedDelegate;
        private static LibVlcAPI.EventCallBackDelegate _endReachedDelegate;
        private static LibVlcAPI.EventCallBackDelegate _encounteredErrorDelegate;

        /// <summary>
        /// Captured from the thread that calls InitPlayForm. Every Post in this class goes through
        /// it, so InitPlayForm must run on the UI thread, and any Post made before the first
        /// InitPlayForm fails because the field is still null.
        /// </summary>
        private SynchronizationContext syncContextForView;
		private int lastBackgroundBarWidth;
        /// <summary>
        /// Duration reported by the player when the Playing event fires. GetTimeString formats it
        /// as seconds, and the seek math and the ad countdown use the same unit.
        /// </summary>
        private int video_duration;
        /// <summary>
        /// Position inside the current segment only, not the whole video. calculateCurrentOffset
        /// adds the durations of the earlier segments to get the whole-video position.
        /// </summary>
        private int current_time;
        /// <summary>
        /// Set once the form closes. Asynchronous completions check it and return early so they do
        /// not rebuild menus or start playback on a closed form.
        /// </summary>
        private bool isPlayerFormClosed = false;
        
        private Video video;
        private LuaScript lua;
        /// <summary>
        /// Index of the playing segment in the Lua result or the download task. The end-reached
        /// callback, the next and previous buttons and playMp4Url move it.
        /// </summary>
        private int currentIndexOfUrlSegment;
        /// <summary>
        /// Matches the type attribute of the mp4 nodes. It orders the source list, names the menu
        /// rows "panel_" + type, picks the source icon, is appended to download URLs and is saved
        /// in the watch history.
        /// </summary>
        private string currentPlayingSourceType;
        private string currentPlayingSourceName;
        private string currentPlayingSourceUrl;

        /// <summary>
        /// Segment count of the current source. A value of 1 or less means one segment, so resume
        /// and offset math use current_time alone.
        /// </summary>
        private int urlSegmentsCount;

        /// <summary>
        /// Whole-video position, in the same unit as the player time, to resume from when playback
        /// starts. An episode change resets it to 0, and a source or clarity change recomputes it
        /// from the current position.
        /// </summary>
        private int offset;

        /// <summary>
        /// Rows added to sourcesPanel for the source menu. ClearSourcesPanel disposes them, and
        /// setCurrentSourceBackColor finds the highlighted row by its Name.
        /// </summary>
        private List<Panel> sourcesPanelList;

        /// <summary>
        /// Kept after the first fetch so that source and clarity changes can rerun a single node's
        /// script without requesting the list again.
        /// </summary>
        private XmlDocument mp4ScriptXmlDocument;

        /// <summary>
        /// 1 when clarityFirst was picked and 0 for fluentFirst. It is stored under CLARITY_KEY and
        /// set on each new LuaScript before its script runs.
        /// </summary>
        private int clarity;
        /// <summary>
        /// Polls a running download once a second. Its Elapsed handler runs on a thread-pool
        /// thread, not the UI thread.
        /// </summary>
        private System.Timers.Timer timer;

        // 广告相关成员
        private bool is_ad_playing = true;
        /// <summary>
        /// Parsed ad response. It stays null when no ad was loaded, yet the callbacks call it
        /// whenever is_ad_playing is true.
        /// </summary>
        private ADPixel adPixel;
        /// <summary>
        /// Play type from the ad config. With any value but "true", an uncached ad is streamed from
        /// its media URL while it downloads; with "true" it only downloads and the video starts at
        /// once.
        /// </summary>
        private string adPlayType;
        /// <summary>
        /// Ad position at which the skip button appears. It starts from the config's skipTime and
        /// is replaced by the creative's skipOffset when that is above 0.
        /// </summary>
        private int adSkipTime;
        private string adVendor;
        /// <summary>
        /// Last ad position from the time-changed callback. The ad tracking posts send it as
        /// "time".
        /// </summary>
        private int adCurrentTime;
        /// <summary>
        /// Set from the server's "show" answer to the pre-request. When true, loadAd requests an ad
        /// even if the minimum interval has not passed.
        /// </summary>
        private bool is_ad_appoint;
        /// <summary>
        /// Static, so one tracker is shared by all PlayForm instances. loadResourcesAsync uploads
        /// the old tracker and replaces it, and StartPlayVideo and closing the form upload its
        /// data.
        /// </summary>
        private static ADTrack adTrack;

        /// <summary>
        /// Designer container for components such as playTimer. Dispose releases it.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel viewPanel;
        private System.Windows.Forms.Panel bottomPanel;
        private System.Windows.Forms.Timer playTimer;
        private System.Windows.Forms.Label durationLabel;
        private System.Windows.Forms.Label currentTimeLabel;
        private System.Windows.Forms.PictureBox playBtn;
        private System.Windows.Forms.PictureBox prevBtn;
        private System.Windows.Forms.PictureBox nextBtn;
        private System.Windows.Forms.Panel episodesPanel;
        /// <summary>
        /// Spinner shown while info, sources or a download are pending. VideoStartPlay stops and
        /// hides it.
        /// </summary>
        private Loading loading;
        private System.Windows.Forms.PictureBox bufferBar;
        private System.Windows.Forms.PictureBox backgroundBar;
        private System.Windows.Forms.PictureBox progressBar;
        /// <summary>
        /// Knob of the seek bar. Its horizontal center marks the play position, so the position
        /// math keeps adding or subtracting half its width.
        /// </summary>
        private OpacityPictureBox slideBtn;
        private System.Windows.Forms.Panel clarityPanel;
        private System.Windows.Forms.Label fluentFirst;
        private System.Windows.Forms.Label clarityFirst;
        private System.Windows.Forms.Label connectTitle;
        private System.Windows.Forms.ListBox episodesList;
        private System.Windows.Forms.Label segmentLabel;
        private System.Windows.Forms.Label connectUrl;
        private OpacityPictureBox currentSouceBtn;
        private System.Windows.Forms.Panel bottomMenuPanel;
        private System.Windows.Forms.Label downloadStatusLabel;
        private System.Windows.Forms.Label episodesLabelBtn;
        private System.Windows.Forms.Label clarityLabelBtn;
        private System.Windows.Forms.PictureBox separateLabel1;
        private System.Windows.Forms.PictureBox separateLabel3;
        private System.Windows.Forms.PictureBox separateLabel2;
        private System.Windows.Forms.PictureBox separateLabel4;
        private System.Windows.Forms.PictureBox claritySelectPic;
        private System.Windows.Forms.PictureBox episodesSeclectPic;
        private System.Windows.Forms.PictureBox sourcesSelectPic;
        private System.Windows.Forms.PictureBox otherTopBorder;
        private System.Windows.Forms.PictureBox sourcesTopBorder;
        private System.Windows.Forms.PictureBox downloadTopBorder;
        private System.Windows.Forms.PictureBox clarityTopBorder;
        private System.Windows.Forms.PictureBox episodesTopBorder;
        private System.Windows.Forms.Panel sourcesPanel;
        /// <summary>
        /// Invisible strip over the seek bar that starts at the same X as backgroundBar. Clicks on
        /// it seek to the clicked point.
        /// </summary>
        private OpacityPanel slideClickPanel;
        /// <summary>
        /// Invisible overlay over the video. It takes clicks (ad click-through or toggling the
        /// controls) and double clicks (full screen), and off Windows the video is drawn into it.
        /// </summary>
        private OpacityPanel transParentPanel;
        /// <summary>
        /// Shows the ad seconds left. The time-changed callback updates it through
        /// calculateAdTimeLeft.
        /// </summary>
        private System.Windows.Forms.Label adTimeLeftLabel;
        private System.Windows.Forms.Label skipBtn;
        private OpacityPanel episodesClickPanel;
        private OpacityPanel sourcesClickPanel;
        private OpacityPanel downloadClickPanel;
        private OpacityPanel clarityClickPanel;
        
        /// <summary>
        /// JSON info endpoint for the video id. doVideoInfoContent reads title, image,
        /// episodes_count and, for some types, episodes from it.
        /// </summary>
        private string VideoInfoUrl {
            get {
                String url = "http://api.videoservice.example/";
                url += String.Format("api/videos/{0}.json", this.video.id);
                return url;
            }
        }

        /// <summary>
        /// Source-list endpoint chosen by video type. For example, type "tv" with id 12 and episode
        /// 3 gives "api/tvs/mp4script/12?episode_id=3&amp;definition=true" after the base. Movies
        /// carry no episode id, sport, game, music and tech share the sports path, and any other
        /// type gets the bare base URL with no query string.
        /// </summary>
        private string Mp4ScriptUrl {
            get {
                String url = "http://api.videoservice.example/";
                if (this.video.type == "movie") {
                    url += String.Format("api/movies/mp4script/{0}", this.video.id);
                    url += "?definition=true";
                } else if (this.video.type == "tv") {
                    url += String.Format("api/tvs/mp4script/{0}?episode_id={1}",
                        this.video.id, this.video.episode_id);
                    url += "&definition=true";
                } else if (this.video.type == "cartoon") {
                    url += String.Format("api/cartoons/mp4script/{0}?episode_id={1}",
                        this.video.id, this.video.episode_id);
                    url += "&definition=true";
                } else if (this.video.type == "variety") {
                    url += String.Format("api/varieties/mp4script/{0}?episode_id={1}",
                        this.video.id, this.video.episode_id);
                    url += "&definition=true";
                } else if (this.video.type == "sport" || this.video.type == "game" || this.video.type == "music" || this.video.type == "tech") {
                    url += String.Format("api/sports/mp4script/{0}?episode_id={1}",
                        this.video.id, this.video.episode_id);
                    url += "&definition=true";
                }
                return url;
            }
        }

        /// <summary>
        /// Layout runs first so the clarity labels exist before initClarityMenu colors them. With
        /// no saved value clarity stays 0; a saved value that is not a number makes Convert.ToInt32
        /// throw out of the constructor.
        /// </summary>
        public PlayForm()
        {
            InitializeComponent();
            string clarityStr = Config.GetValue(Config.CLARITY_KEY);
            if (clarityStr != null)
            {
                this.clarity = Convert.ToInt32(clarityStr);
            }
            initClarityMenu();
            this.bottomPanel.Visible = false;
        }

        /// <summary>
        /// Can be called again on the same form for a new video. The video fields must be set
        /// before initPlayFormComponents, which reads video.type, and the player must exist before
        /// loadResourcesAsync, whose thread may play the ad on it.
        /// </summary>
        public void InitPlayForm(int video_id,int episode_id,int offset,string type, string source_type)
        {
            // Stops polling the previous video's download, so its Elapsed handler cannot post
            // playLocalFile for the old task.
            if (this.timer != null) {
                this.timer.Dispose();
            }
            this.slideBtn.BringToFront();
            this.lastBackgroundBarWidth = this.backgroundBar.Width;
            this.video = new Video();
            this.video.id = video_id;
            this.video.episode_id = episode_id;
            this.video.type = type;
            this.offset = offset;
            this.currentPlayingSourceType = source_type;
            // Every new start treats the next Playing event as the ad's. StartPlayVideo clears the
            // flag once the ad is finished, skipped, failed or absent.
            this.is_ad_playing = true;
            this.bottomPanel.Visible = false;
            // Captured here, before any worker thread starts, because those threads post UI work
            // through it.
            this.syncContextForView = SynchronizationContext.Current;
            this.initPlayFormComponents();
            this.initVlcPlayer();
            this.loadResourcesAsync();
        }

        // 开始播放视频
        private void StartPlayVideo() {
            if (adTrack != null) {
                adTrack.uploadTrackData();
            }
            this.bottomPanel.Visible = true;
            this.loading.Visible = true;
            this.loading.Start();
            this.connectTitle.Visible = true;
            this.durationLabel.Text = "00：00";
            // Cleared before any playback call, so from here on the player callbacks handle
            // progress, errors and end of media as the main video.
            this.is_ad_playing = false;
            this.LoadVideoInfo();
            // An episode id of -1 means none was given. doVideoInfoContent then picks the first
            // episode for variety and sport and calls PlayVideo itself.
            if (this.video.episode_id != -1) {
                this.PlayVideo();
            }
        }

        // 广告相关方法
        private void loadResourcesAsync() {
            if (adTrack != null) {
                adTrack.uploadTrackData();
            }
            adTrack = new ADTrack();
            Thread thread = new Thread(new ThreadStart(this.loadResources));
            thread.IsBackground = true;
            thread.Start();
        }

        // 广告相关方法, loadResources
        private void loadResources()
        {
            // Returns null when no ad config exists, no ad is due or the request throws. That
            // leads straight to the video.
            HttpResponse adResponse = this.loadAd();
            try
            {
                if (adResponse != null && !String.IsNullOrEmpty(adResponse.Content) && adResponse.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    XmlDocument xmlDocument = new XmlDocument();
                    // With no resolver, the parser fetches no external DTDs or entities named in
                    // the ad XML.
                    xmlDocument.XmlResolver = null;
                    xmlDocument.LoadXml(adResponse.Content);
                    adPixel = new ADPixel();
                    adPixel.initWithXml(xmlDocument);
                    adTrack.trackEvent(ADTrack.EVENT_REQUEST_AD_END, adPixel);
                    if (adPixel.adId != null) {
                        // A skip offset of 0 or less keeps the skip time from the ad config.
                        if (adPixel.creative != null && adPixel.creative.skipOffset > 0) {
                            adSkipTime = adPixel.creative.skipOffset;
                        }

                        String resourcePath = ADCommon.AD_CACHE_PATH;
                        // AdCacheFilePath throws when the ad id would put the file outside the
                        // cache folder. The outer catch then takes that throw to the plain video
                        // start.
                        String fileName = AdCacheFilePath(resourcePath, adPixel.adId + ".mp4");
                        if (!Directory.Exists(resourcePath)) {
                            Directory.CreateDirectory(resourcePath);
                        }

                        bool cacheAdVideoExists = false;
                        if (File.Exists(fileName)) {
                            FileInfo fileInfo = new FileInfo(fileName);
                            // A file of 1024 bytes or less counts as not cached: it is deleted and
                            // downloaded again.
                            if (fileInfo.Length > 1024) {
                                cacheAdVideoExists = true;
                            }
                        }
                        if (!cacheAdVideoExists)
                        {
                            // Downloads go to a ".tmp" name, and only
                            // webClient_DownloadFileCompleted renames the file to ".mp4". The
                            // cache check above therefore sees a file only after a download has
                            // completed.
                            String tmpFileName = AdCacheFilePath(resourcePath, adPixel.adId + ".mp4.tmp");
                            try {
                                // A failed delete is ignored. The new download writes to the
                                // temporary name, not to this file.
                                if (File.Exists(fileName)) {
                                    File.Delete(fileName);
                                }
                            } catch (Exception exception) {

                            }
                            WebClient webClient = new WebClient();
                            Uri uri = new Uri(adPixel.creative.mediaUrl);
                            webClient.DownloadFileAsync(uri, tmpFileName);
                            webClient.DownloadFileCompleted += this.webClient_DownloadFileCompleted;
                            webClient.DownloadProgressChanged += this.webClient_OnDownloadProgressChanged;
                            // The string compare means a missing or different playType streams the
                            // ad now. With "true" the code leaves these blocks and starts the
                            // video while the download continues for a later run.
                            if (this.adPlayType != "true")
                            {
                                if (Application.OpenForms.Count > 0)
                                {
                                    Form parentForm = Application.OpenForms[0];
                                    parentForm.Invoke(new MethodInvoker(delegate {
                                        adTrack.trackEvent(ADTrack.EVENT_PLAY_FOR_AD_INIT, "net");
                                        vlc_player_.PlayUrl(adPixel.creative.mediaUrl);
                                        // The start time is saved so loadAd can enforce the
                                        // minimum interval between ads on later plays.
                                        Config.SetValue(Config.AD_LAST_PLAY_TIME_KEY, Convert.ToString(Util.CurrentTimeStamp));
                                    }));
                                }
                                return;
                            }
                        }
                        else
                        {
                            if (Application.OpenForms.Count > 0) {
                                Form parentForm = Application.OpenForms[0];
                                parentForm.Invoke(new MethodInvoker(delegate {
                                    adTrack.trackEvent(ADTrack.EVENT_PLAY_FOR_AD_INIT, "local");
                                    vlc_player_.PlayFile(fileName);
                                    Config.SetValue(Config.AD_LAST_PLAY_TIME_KEY, Convert.ToString(Util.CurrentTimeStamp));
                                }));
                            }
                            return;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }

            // Reached when no ad is shown for any reason, including swallowed exceptions. The
            // video starts on the UI thread.
            if (Application.OpenForms.Count > 0)
            {
                Form parentForm = Application.OpenForms[0];
                parentForm.Invoke(new MethodInvoker(delegate {
                    this.StartPlayVideo();
                }));
            }
        }

        // 广告相关方法
        private HttpResponse loadAd() {
            try {
                Dictionary<string, string> adconfigs = ADCommon.FindAdByType("interstitial");
                if (adconfigs != null) {
                    // The same JSON body, with key and video id, goes to both the pre-request and
                    // the ad request.
                    JObject jObject = ADCommon.RequestData();
                    jObject["key"] = "YOUR_AD_KEY";
                    jObject["video_id"] = this.video.id;
                    this.adPlayType = adconfigs["playType"];
                    this.adSkipTime = Convert.ToInt32(adconfigs["skipTime"]);
                    this.adVendor = adconfigs["vendor"];
                    // Only this vendor gets the pre-request whose "show" answer can override the
                    // interval. A failed or odd pre-request leaves is_ad_appoint unchanged.
                    if (this.adVendor == "pixelmedia-pre") {
                        String url = ADCommon.INTERSTITIAL_TRACKING_EVENT_URL + "pre_request";
                        HttpResponse preResponse = HttpRequest.DoPostDirect(url, JsonConvert.SerializeObject(jObject), false);
                        try {
                            if (preResponse != null && !String.IsNullOrEmpty(preResponse.Content) && preResponse.StatusCode == System.Net.HttpStatusCode.OK) {
                                JObject receiveObject = (JObject)JsonConvert.DeserializeObject(preResponse.Content);
                                if (Convert.ToString(receiveObject["status"]) == "success")
                                {
                                    this.is_ad_appoint = Convert.ToBoolean(receiveObject["show"]);
                                }
                            }
                        } catch (Exception exception) {

                        }
                    }
                    // A missing stored time counts as 0, so the elapsed time equals the current
                    // timestamp and normally passes the interval check.
                    int adLastPlayTime = 0;
                    String adLastPlayTimeStr = Config.GetValue(Config.AD_LAST_PLAY_TIME_KEY);
                    if (adLastPlayTimeStr != null) {
                        adLastPlayTime = Convert.ToInt32(adLastPlayTimeStr);
                    }
                    long time = Util.CurrentTimeStamp - adLastPlayTime;
                    if (this.is_ad_appoint || time > Convert.ToInt32(adconfigs["adInterstitial"])) {
                        adTrack.trackEvent(ADTrack.EVENT_REQUEST_AD_START, adconfigs);
                        HttpResponse response = HttpRequest.DoPostDirect(adconfigs["adUrl"], JsonConvert.SerializeObject(jObject), false);
                        return response;
                    }
                }
            } catch (Exception exception) {

            }
            return null;
        }

        /// <summary>
        /// Renames the finished temporary file to the cached ".mp4" name that loadResources looks
        /// for. It builds both names from the current adPixel, and any failure, such as File.Move
        /// finding the target already there, is swallowed.
        /// </summary>
        private void webClient_DownloadFileCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            String resourcePath = ADCommon.AD_CACHE_PATH;
            try {
                String tmpFileName = AdCacheFilePath(resourcePath, adPixel.adId + ".mp4.tmp");
                if (File.Exists(tmpFileName)) {
                    String fileName = AdCacheFilePath(resourcePath, adPixel.adId + ".mp4");
                    File.Move(tmpFileName, fileName);
                }
            } catch (Exception exception) {

            }
        }

        /// <summary>
        /// Builds a cache file path and refuses names that resolve outside the cache folder. Both
        /// paths are made absolute, and the folder prefix gets a trailing separator so a sibling
        /// such as "cache2" does not match "cache". Example: base "ads" with name "..\x.mp4"
        /// resolves beside "ads", so it throws. An empty base is checked as the current directory,
        /// the comparison ignores case, and the returned value is the unresolved Path.Combine of
        /// the inputs.
        /// </summary>
        private static string AdCacheFilePath(string basePath, string name)
        {
            string baseFull = Path.GetFullPath(String.IsNullOrEmpty(basePath) ? "." : basePath);
            string prefix = baseFull.EndsWith(Path.DirectorySeparatorChar.ToString()) ? baseFull : baseFull + Path.DirectorySeparatorChar;
            string full = Path.GetFullPath(Path.Combine(baseFull, name));
            if (!full.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)) {
                throw new ArgumentException("Ad file name resolves outside the cache folder.", "name");
            }
            return Path.Combine(basePath, name);
        }

        private void webClient_OnDownloadProgressChanged(object sender, System.Net.DownloadProgressChangedEventArgs e)
        {
        }

        /// <summary>
        /// Runs on the UI thread with the ad position posted by callbackTimeChanged. Duration 30
        /// and position 12 show "18", and a negative result shows 0. The skip button appears only
        /// when the reported position equals adSkipTime exactly.
        /// </summary>
        private void calculateAdTimeLeft(object parameter) {
            int time = video_duration - (int)parameter;
            if (time < 0) {
                time = 0;
            }
            this.adTimeLeftLabel.Text = Convert.ToString(time);
            if ((int)parameter == this.adSkipTime) {
                this.skipBtn.Visible = true;
            }
        }

        /// <summary>
        /// Sends the skip tracking, stops the ad and starts the main video on the same player.
        /// Unlike the end and error paths it does not recreate the player.
        /// </summary>
        private void skipBtn_Click(object sender, EventArgs e) {
            adTrack.trackEvent(ADTrack.EVENT_SKIP, null);
            this.adPixel.doSkipTrackingAsync();
            this.PostAdRequestData(ADCommon.INTERSTITIAL_TRACKING_EVENT_URL + "skipped");
            this.adTimeLeftLabel.Visible = false;
            this.skipBtn.Visible = false;
            vlc_player_.Stop();
            this.StartPlayVideo();
        }

        /// <summary>
        /// Fire-and-forget POST of an ad event. ad_id is added only when an ad was parsed, and time
        /// carries the last ad position seen.
        /// </summary>
        private void PostAdRequestData(string url) {
            JObject jObject = ADCommon.RequestData();
            jObject["key"] = "YOUR_AD_KEY";
            if (this.adPixel != null && this.adPixel.adId != null) {
                jObject["ad_id"] = this.adPixel.adId;
            }
            jObject["video_id"] = this.video.id;
            jObject["time"] = this.adCurrentTime;
            jObject["timestamp"] = Util.CurrentTimeStamp;
            HttpRequest.DoPostDirectAsync(url, JsonConvert.SerializeObject(jObject), false, null);
        }

        /// <summary>
        /// Creates the player, picks the window to draw into and attaches the five libvlc
        /// callbacks. The callbacks run on libvlc's own thread, which is why they post or invoke
        /// for every UI change.
        /// </summary>
        private void initVlcPlayer() {
            // The plugin folder is resolved from the process's current directory.
            String pluginPath = System.Environment.CurrentDirectory + @"\plugins\";
            vlc_player_ = new VlcPlayer(pluginPath);
            // X11 windows are opaque, so off Windows the video is drawn into the see-through
            // click panel that lies over viewPanel.
            IntPtr hwnd = (Environment.OSVersion.Platform == PlatformID.Win32NT ? (Control)viewPanel : transParentPanel).Handle;
            vlc_player_.SetRenderWindow((int)hwnd);

            // Events must be attached to this player's own event manager. A player created later
            // by another initVlcPlayer call gets a fresh manager and fresh attachments.
            this.event_manager = LibVlcAPI.libvlc_media_player_event_manager(vlc_player_.libvlc_media_player_);
            _playingDelegate = new LibVlcAPI.EventCallBackDelegate(this.callbackPlaying);
            LibVlcAPI.libvlc_event_attach(this.event_manager, LibVlcAPI.libvlc_event_type_t.libvlc_MediaPlayerPlaying, _playingDelegate, this.vlc_player_.libvlc_media_player_);
            
            _stoppedDelegate = new LibVlcAPI.EventCallBackDelegate(this.callbackStopped);
            LibVlcAPI.libvlc_event_attach(this.event_manager, LibVlcAPI.libvlc_event_type_t.libvlc_MediaPlayerStopped, _stoppedDelegate, this.vlc_player_.libvlc_media_player_);
        
            _timeChangedDelegate = new LibVlcAPI.EventCallBackDelegate(this.callbackTimeChanged);
            LibVlcAPI.libvlc_event_attach (this.event_manager , LibVlcAPI.libvlc_event_type_t.libvlc_MediaPlayerTimeChanged, _timeChangedDelegate, this.vlc_player_.libvlc_media_player_);

            _endReachedDelegate = new LibVlcAPI.EventCallBackDelegate(this.callbackEndReached);
            LibVlcAPI.libvlc_event_attach (this.event_manager , LibVlcAPI.libvlc_event_type_t.libvlc_MediaPlayerEndReached, _endReachedDelegate, this.vlc_player_.libvlc_media_player_);

            _encounteredErrorDelegate = new LibVlcAPI.EventCallBackDelegate(this.callbackEncounteredError);
            LibVlcAPI.libvlc_event_attach (this.event_manager , LibVlcAPI.libvlc_event_type_t.libvlc_MediaPlayerEncounteredError, _encounteredErrorDelegate, this.vlc_player_.libvlc_media_player_);
        }

        /// <summary>
        /// Tears the player down completely: stop, detach each callback attached in initVlcPlayer,
        /// then release the native player and instance. After this the form has no usable player
        /// until initVlcPlayer runs again. It also disposes the download poll timer.
        /// </summary>
        public void PlayerStop(){
            vlc_player_.Stop();
            LibVlcAPI.libvlc_event_detach(this.event_manager, LibVlcAPI.libvlc_event_type_t.libvlc_MediaPlayerPlaying, _playingDelegate, this.vlc_player_.libvlc_media_player_);
            LibVlcAPI.libvlc_event_detach(this.event_manager, LibVlcAPI.libvlc_event_type_t.libvlc_MediaPlayerStopped, _stoppedDelegate, this.vlc_player_.libvlc_media_player_);
            LibVlcAPI.libvlc_event_detach(this.event_manager, LibVlcAPI.libvlc_event_type_t.libvlc_MediaPlayerTimeChanged, _timeChangedDelegate, this.vlc_player_.libvlc_media_player_);
            LibVlcAPI.libvlc_event_detach(this.event_manager, LibVlcAPI.libvlc_event_type_t.libvlc_MediaPlayerEndReached, _endReachedDelegate, this.vlc_player_.libvlc_media_player_);
            LibVlcAPI.libvlc_event_detach(this.event_manager, LibVlcAPI.libvlc_event_type_t.libvlc_MediaPlayerEncounteredError, _encounteredErrorDelegate, this.vlc_player_.libvlc_media_player_);
            LibVlcAPI.libvlc_media_player_release(this.vlc_player_.libvlc_media_player_);
            LibVlcAPI.libvlc_release(this.vlc_player_.libvlc_instance_);
            if (this.timer != null) {
                this.timer.Dispose();
                this.timer = null;
            }
        }

        /// <summary>
        /// Plays a completed download from disk. Otherwise it fetches the source list, after
        /// adopting an in-progress download's source type so that source is sorted first and
        /// playMp4Url can switch to progress polling for it.
        /// </summary>
        private void PlayVideo()
        {
            DownloadTask task = DownloadTaskManager.SharedManager().FindTask(this.video.id, this.video.episode_id);
            if (task != null && task.Status == DownloadTaskStatus.Completed) {
                this.playLocalFile(null);
            } else {
                if (task != null && task.Status == DownloadTaskStatus.Downloading) {
                    this.currentPlayingSourceType = task.SourceType;
                }
                // doMp4ScriptContent receives the response. The download label and its panel are
                // reset here because no finished download exists for this episode.
                HttpRequest.DoGetAsync(this.Mp4ScriptUrl,new HttpRequest.HttpRequestCompletedDelegate(this.doMp4ScriptContent));

                this.downloadStatusLabel.Text = "下载";
                this.downloadClickPanel.Opacity = 0;
            }
        }

        /// <summary>
        /// Has the object parameter so the download timer can Post it. It builds the one-row source
        /// menu from the task and plays the local segments at the saved offset.
        /// </summary>
        private void playLocalFile(object parameter) {
            if (isPlayerFormClosed) {
                return;
            }
            this.GenerateSourcesOnPanelForTask();
            this.playMp4Url(null);
            
            this.downloadStatusLabel.Text = "已下载";
            this.downloadClickPanel.Opacity = 100;
        }

        /// <summary>
        /// The response goes to doVideoInfoContent. Title, image, episode data and the window title
        /// come only from there.
        /// </summary>
        private void LoadVideoInfo() {
            HttpRequest.DoGetAsync(this.VideoInfoUrl,new HttpRequest.HttpRequestCompletedDelegate(doVideoInfoContent));
        }
        
        /// <summary>
        /// Fills the video's title, image and, for non-movies, the episode count. For variety and
        /// sport it also takes the episodes array and, when no episode was given, chooses the first
        /// and starts it here. Parse errors are swallowed and leave the fields as they were.
        /// </summary>
        private void doVideoInfoContent(HttpResponse response) {
            if (response == null || String.IsNullOrEmpty(response.Content)) {
                return;
            }
            try {
                JObject receiveObject = (JObject)JsonConvert.DeserializeObject(response.Content);
                this.video.title = Convert.ToString(receiveObject["title"]);
                this.video.image = Convert.ToString(receiveObject["image"]);
                String title = this.video.title;
                // subtitle is not read from this response, so the title shows whatever the Video
                // object already holds after the dash.
                if (this.video.type != "movie") {
                    this.video.episodes_count = Convert.ToInt32(receiveObject["episodes_count"]);
                    if (this.video.type == "variety" || this.video.type == "sport") {
                        this.video.episodes = (JArray)receiveObject["episodes"];
                        if (this.video.episode_id == -1) {
                            this.video.episode_id = this.video.FirstEpisodeId();
                            this.PlayVideo();
                        }
                    }
                    
                    this.initEpisodesList();
                    title += "-" + this.video.subtitle;
                }
                this.Text = title;
            } catch (Exception exception) {

            }
        }
        
        /// <summary>
        /// Builds the episode list for cartoon and tv only. Items are 1-based labels while
        /// SelectedIndex takes the episode id, so episode ids act as 0-based indexes. Example: 3
        /// episodes and id 1 give "第1集".."第3集" with the second selected. Setting SelectedIndex
        /// raises SelectedIndexChanged, which returns at once because the index already equals the
        /// episode id.
        /// </summary>
        private void initEpisodesList() {
            if (this.video.type == "cartoon" || this.video.type == "tv") {
                if (this.video.episodes_count == 0) {
                    return;
                }
                if (this.episodesList.Items.Count > 0) {
                    this.episodesList.Items.Clear();
                }
                for (int i = 1; i <= this.video.episodes_count; i++) {
                    this.episodesList.Items.Add("第" + i + "集");
                }
                this.episodesList.SelectedIndex = this.video.episode_id;
            }
        }
        
        /// <summary>
        /// Parses the source list, posts the source menu build to the UI thread and starts a thread
        /// that tries the sources. An empty response or a parse error only shows a failure title,
        /// with no retry.
        /// </summary>
        private void doMp4ScriptContent(HttpResponse response) {
            if (isPlayerFormClosed) {
                return;
            }
            if (response == null || String.IsNullOrEmpty(response.Content)) {
                this.connectTitle.Text = "地址解析失败";
                return;
            }

            try {
                this.mp4ScriptXmlDocument = new XmlDocument();
                this.mp4ScriptXmlDocument.XmlResolver = null;
                this.mp4ScriptXmlDocument.LoadXml(response.Content);
                // The "//mp4" query finds mp4 elements at any depth. Each one is expected to carry
                // type, name and web_address attributes, with the script as its inner text.
                XmlNodeList scriptXmlNodeList = this.mp4ScriptXmlDocument.SelectNodes("//mp4");
                if (scriptXmlNodeList == null) {
                    return;
                }
                // The source menu is built on the UI thread while resolution runs on a worker,
                // both from the same node list. The list reads its nodes lazily and is not safe to
                // read from two threads at once, so Count reads them all here first.
                int scriptCount = scriptXmlNodeList.Count;
                this.syncContextForView.Post(this.GenerateSourcesOnPanel, scriptXmlNodeList);
                Thread thread = new Thread(new ParameterizedThreadStart(this.ResolveMp4ScriptThreadMethod));
                thread.IsBackground = true;
                thread.Start(scriptXmlNodeList);
            } catch (Exception exception) {
                this.connectTitle.Text = "地址解析失败";
            }
        }

        /// <summary>
        /// Tries the sources in sorted order until one produces segments. If lua is still null
        /// after an item, the loop stops there. Each source that fails posts connectError, so the
        /// failure title can show briefly between attempts.
        /// </summary>
        private void ResolveMp4ScriptThreadMethod(object parameter) {
            try {
                XmlNodeList scriptXmlNodeList = (XmlNodeList)parameter;
                List<XmlNode> sortList = this.sortMp4ScriptNodeList(scriptXmlNodeList);
                foreach (XmlNode xmlNodeItem in sortList) {
                    this.ResolveMp4ScriptItem(xmlNodeItem);
                    if (this.lua != null && this.lua.GetSegmentsCount() <= 0) {
                        continue;
                    }
                    break;
                }
            } catch (Exception exception) {

            }
        }

        /// <summary>
        /// Takes an object parameter so clarity_Click can start it as a thread. It publishes the
        /// source as current, posts the connecting UI, runs the script, and posts playMp4Url or
        /// connectError on the segment count. A missing attribute throws and is swallowed with
        /// nothing posted.
        /// </summary>
        private void ResolveMp4ScriptItem(object itemNodeElement) {
            try {
                XmlNode itemNode = (XmlNode)itemNodeElement;
                String type = itemNode.Attributes["type"].Value;
                String name = itemNode.Attributes["name"].Value;
                String webAddress = itemNode.Attributes["web_address"].Value;
                this.currentPlayingSourceType = type;
                this.currentPlayingSourceName = name;
                this.currentPlayingSourceUrl = webAddress;
                this.syncContextForView.Post(this.setConnectInfo, null);
                this.syncContextForView.Post(this.setCurrentSourceBackColor, null);
                // Replaces this.lua. playMp4Url, the next, previous and auto-advance handlers, and
                // calculateCurrentOffset all read whichever script ran last.
                this.initLuaToExecuteScript(itemNode.InnerText);
                if (this.lua.GetSegmentsCount() > 0)
                {
                    this.syncContextForView.Post(this.playMp4Url, null);
                }
                else 
                {
                    this.syncContextForView.Post(this.connectError, null);
                }
            } catch (Exception exception) {

            }
        }

        /// <summary>
        /// A fresh LuaScript is made per source. clarity is set before the script runs so the
        /// script sees it, and any HTTP header string the script returns is passed to the player
        /// before playback starts.
        /// </summary>
        private void initLuaToExecuteScript(string script)
        {
            this.lua = new LuaScript();
            this.lua.clarity = this.clarity;
            this.lua.ExecuteScriptEncrypted(script);
            String userAgent = this.lua.GetHttpHeaders();
            if (!String.IsNullOrEmpty(userAgent)) {
                this.vlc_player_.SetHeader(userAgent);
            }
        }

        /// <summary>
        /// Chooses among local files of a completed download, a progress poll for a download of the
        /// same source, or streaming from the Lua segments. For streaming, the walk stops at the
        /// first segment whose running sum passes the offset or whose duration is 0. Example: 300,
        /// 300, 300 with offset 450 ends at index 1 and seeks 150. If no segment stops the walk,
        /// the index ends on the last segment and tmpDuration keeps the full sum, which is then
        /// used as the seek.
        /// </summary>
        private void playMp4Url(object parameter) {
            DownloadTask task = DownloadTaskManager.SharedManager().FindTask(this.video.id, this.video.episode_id);

            if (task != null && task.Status == DownloadTaskStatus.Completed) {
                this.urlSegmentsCount = task.GetSegmentsCount();
                this.currentPlayingSourceType = task.SourceType;
                this.invalidateSourcePictureBox();
                // The walk needs durations, so it runs only with several segments and a known
                // first duration. Otherwise the first file plays and is seeked by the whole
                // offset. Example: durations 300, 300, 300 with offset 450 stop at segment 1
                // (running sum 600 > 450) and seek 450 - 300 = 150; an offset at or past the end
                // stops at the last segment.
                if (this.urlSegmentsCount > 1 && task.GetDurationOfSegmentAt(0) > 0) {
                    int tmpDuration = 0;
                    for (int i = 0; i< this.urlSegmentsCount; i++) {
                        tmpDuration += task.GetDurationOfSegmentAt(i);
                        if (tmpDuration > this.offset || i == this.urlSegmentsCount - 1) {
                            this.vlc_player_.PlayFile(task.GetSaveFilePathForSegment(i));
                            int seekTime = this.offset - (tmpDuration - task.GetDurationOfSegmentAt(i));
                            if (seekTime < 0) {
                                seekTime = 0;
                            }
                            this.vlc_player_.SetPlayTime(seekTime);
                            this.currentIndexOfUrlSegment = i;
                            break;
                        }
                    }
                } else {
                    this.vlc_player_.PlayFile(task.GetSaveFilePathForSegment(0));
                    this.vlc_player_.SetPlayTime(this.offset);
                }
            } else if (task != null && task.Status == DownloadTaskStatus.Downloading && task.SourceType == this.currentPlayingSourceType) {
                this.currentPlayingSourceType = task.SourceType;
                this.invalidateSourcePictureBox();
                this.currentDownloadProgress();
            } else {
                // A null MainForm.playForm is what closing sets. Streaming is skipped once the
                // form is gone.
                if (MainForm.playForm == null) {
                    return;
                }
                try {
                    this.urlSegmentsCount = this.lua.GetSegmentsCount();
                    int tmpDuration = 0;
                    if (this.urlSegmentsCount > 1) {
                        for (int i = 0; i< this.urlSegmentsCount; i++) {
                            this.currentIndexOfUrlSegment = i;
                            int itemDuration = this.lua.GetDurationOfSegmentAt(i);
                            tmpDuration += itemDuration;
                            if (tmpDuration > this.offset || itemDuration == 0) {
                                tmpDuration = this.offset - (tmpDuration - itemDuration);
                                if (tmpDuration < 0) {
                                    tmpDuration = 0;
                                }
                                break;
                            }
                        }
                    } else {
                        this.currentIndexOfUrlSegment = 0;
                        tmpDuration = this.offset;
                    }
                    // A positive byte count for the segment is passed on as a range end offset
                    // before the URL is opened.
                    int videoByte = this.lua.GetVideoByteOfSegmentAt(this.currentIndexOfUrlSegment);
                    if (videoByte > 0) {
                        this.vlc_player_.SetRangeEndOffset(Convert.ToString(videoByte));
                    }
                    // The seek comes after the URL is opened, so it applies to this media. The
                    // values are in the same unit as the durations from the script.
                    this.vlc_player_.PlayUrl(this.lua.GetUrlOfSegmentAt(this.currentIndexOfUrlSegment));
                    this.vlc_player_.SetPlayTime(tmpDuration);
                } catch (Exception exception) {

                }
            }
        }

        /// <summary>
        /// Moves nodes of the current source type to the front and keeps the others in document
        /// order. Insert(0) reverses matching nodes among themselves: with types A, B, A and
        /// current A the result is A(second), A(first), B.
        /// </summary>
        private List<XmlNode> sortMp4ScriptNodeList(XmlNodeList xmlNodeList) {
            List<XmlNode> sortList = new List<XmlNode>();
            foreach (XmlNode itemNode in xmlNodeList)
            {
                if (this.currentPlayingSourceType != null && this.currentPlayingSourceType == itemNode.Attributes["type"].Value) {
                    sortList.Insert(0, itemNode);
                } else {
                    sortList.Add(itemNode);
                }
            }
            return sortList;
        }

        /// <summary>
        /// Rebuilds the source menu from the node list. The panel returns to its designer size,
        /// then grows upward by 40 pixels per node past the first: 3 nodes move it up 80 and make
        /// it 122 high. Growth counts every node, duplicate types included, but rows are made once
        /// per type, so duplicates leave empty space.
        /// </summary>
        private void GenerateSourcesOnPanel(object parameter)
        {
            this.initSourcesPanel();
            if (this.sourcesPanelList != null)
            {
                this.ClearSourcesPanel();
            }
            
            int count = 0;
            XmlNodeList xmlNodeList = (XmlNodeList)parameter;
            try {
                count = xmlNodeList.Count;
            } catch (Exception exception) {
                return;
            }
            // The separator width, 2 in the designer, serves as the row inset on each side.
            int panelBorderWidth = this.separateLabel1.Width;
            int panelWidth = this.sourcesPanel.Width - panelBorderWidth * 2;
            int panelHeight = 40;
            if (count > 1)
            {
                int panelCountAdd = count - 1;
                int panelY = this.sourcesPanel.Location.Y - panelHeight * panelCountAdd;
                this.sourcesPanel.Location = new Point(this.sourcesPanel.Location.X, panelY);
                this.sourcesPanel.Height += panelHeight * panelCountAdd;
            }

            int panelIndex = 1;
            List<String> sourceTypeList = new List<String>();
            this.sourcesPanelList = new List<Panel>();
            foreach(XmlNode node in xmlNodeList) {
                // Only the first node of each type gets a row, so row names "panel_" + type stay
                // unique for the highlight lookup.
                if (node == null || sourceTypeList.Contains(node.Attributes["type"].Value))
                {
                    continue;
                }
                
                Panel sourcePanel = new Panel();
                sourcePanel.Location = new Point(panelBorderWidth, panelBorderWidth + (panelIndex - 1) * panelHeight);
                sourcePanel.Name = "panel_" + node.Attributes["type"].Value;
                sourcePanel.BackColor = Color.Black;
                sourcePanel.Size = new System.Drawing.Size(panelWidth, panelHeight);
                this.sourcesPanel.Controls.Add(sourcePanel);

                OpacityPictureBox sourcePictureBox = new OpacityPictureBox();
                sourcePictureBox.Name = "source_" + node.Attributes["type"].Value;
                sourcePictureBox.BackgroundImage = Util.ImageBySourceType(node.Attributes["type"].Value, true);
                sourcePictureBox.Size = new Size(30, 30);
                sourcePictureBox.Opacity = 0;
                sourcePictureBox.Location = new Point(5, 5);

                Label sourceLabel = new Label();
                sourceLabel.Font = new Font("SimSun", 10, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
                sourceLabel.Location = new Point(40, 5);
                sourceLabel.ForeColor = Color.White;
                sourceLabel.Size = new Size(90, 30);
                sourceLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
                sourceLabel.Text = Util.nameBySourceType(node.Attributes["type"].Value);

                // Invisible click layer over the row. Text carries the type and Tag carries the
                // name and web address, which SetCurrentSource reads back.
                OpacityPanel sourceBgPanel = new OpacityPanel();
                sourceBgPanel.Opacity = 0;
                sourceBgPanel.Location = new Point(0, 0);
                sourceBgPanel.BackColor = Color.Black;
                sourceBgPanel.Size = new System.Drawing.Size(panelWidth, panelHeight);
                sourceBgPanel.Text = node.Attributes["type"].Value;
                sourceBgPanel.Tag = new String[] { node.Attributes["name"].Value, node.Attributes["web_address"].Value };
                sourceBgPanel.Click += this.SetCurrentSource;

                // Added first, so it sits at the front of the row's z-order and takes clicks over
                // the icon and label too.
                sourcePanel.Controls.Add(sourceBgPanel);
                sourcePanel.Controls.Add(sourcePictureBox);
                sourcePanel.Controls.Add(sourceLabel);
                this.sourcesPanelList.Add(sourcePanel);
                sourceTypeList.Add(node.Attributes["type"].Value);
                panelIndex++;
            }
        }

        /// <summary>
        /// Switches to the clicked source on the UI thread. It stops the player, turns the current
        /// position into a whole-video offset, and reruns only that source's script from the cached
        /// document on a worker thread.
        /// </summary>
        private void SetCurrentSource(object sender,EventArgs e) {
            OpacityPanel panel = (OpacityPanel)sender;
            String[] tagValue = (String[])panel.Tag;
            this.currentPlayingSourceType = panel.Text;
            this.currentPlayingSourceName = tagValue[0];
            this.currentPlayingSourceUrl = tagValue[1];
            this.setCurrentSourceBackColor(null);
            this.syncContextForView.Post(this.setConnectInfo, null);
            this.vlc_player_.Stop();
            this.initPlayFormComponents();
            // Worked out after the stop from current_time and the old source's segment data, which
            // are still in place because the new script has not run yet.
            this.offset = this.calculateCurrentOffset();
            Thread thread = new Thread(new ThreadStart(this.ResolveCurrentMp4ScriptThreadMethod));
            thread.IsBackground = true;
            thread.Start(); 
        }

        /// <summary>
        /// One-row source menu for a downloaded episode. The row gets no Click handler, so choosing
        /// another source is not offered while playing from disk.
        /// </summary>
        private void GenerateSourcesOnPanelForTask()
        {
            if (isPlayerFormClosed) {
                return;
            }
            this.initSourcesPanel();
            if (this.sourcesPanelList != null)
            {
                this.ClearSourcesPanel();
            }

            DownloadTask task = DownloadTaskManager.SharedManager().FindTask(this.video.id, this.video.episode_id);
            if (task == null) return;

            this.sourcesPanelList = new List<Panel>();
            int panelBorderWidth = this.separateLabel1.Width;
            int panelWidth = this.sourcesPanel.Width - panelBorderWidth * 2;
            int panelHeight = 40;

            int panelIndex = 1;

            Panel sourcePanel = new Panel();
            sourcePanel.Location = new Point(panelBorderWidth, panelBorderWidth + (panelIndex - 1) * panelHeight);
            // The row is named by source type, the same scheme setCurrentSourceBackColor matches
            // against.
            sourcePanel.Name = "panel_" + task.SourceType;
            sourcePanel.BackColor = Color.Black;
            sourcePanel.Size = new System.Drawing.Size(panelWidth, panelHeight);
            this.sourcesPanel.Controls.Add(sourcePanel);

            OpacityPictureBox sourcePictureBox = new OpacityPictureBox();
            sourcePictureBox.Name = "source_" + task.SourceType;
            sourcePictureBox.BackgroundImage = Util.ImageBySourceType(task.SourceType, true);
            sourcePictureBox.Size = new Size(30, 30);
            sourcePictureBox.Opacity = 0;
            sourcePictureBox.Location = new Point(5, 5);

            Label sourceLabel = new Label();
            sourceLabel.Font = new Font("SimSun", 10, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            sourceLabel.Location = new Point(40, 5);
            sourceLabel.ForeColor = Color.White;
            sourceLabel.Size = new Size(90, 30);
            sourceLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            sourceLabel.Text = Util.nameBySourceType(task.SourceType);

            OpacityPanel sourceBgPanel = new OpacityPanel();
            sourceBgPanel.Opacity = 0;
            sourceBgPanel.Location = new Point(0, 0);
            sourceBgPanel.BackColor = Color.Black;
            sourceBgPanel.Size = new System.Drawing.Size(panelWidth, panelHeight);
            sourceBgPanel.Text = task.SourceName;
            sourceBgPanel.Tag = new String[] { task.SourceName, task.SourceLogo };

            sourcePanel.Controls.Add(sourceBgPanel);
            sourcePanel.Controls.Add(sourcePictureBox);
            sourcePanel.Controls.Add(sourceLabel);
            this.sourcesPanelList.Add(sourcePanel);
            this.currentPlayingSourceType = task.SourceType;

            this.syncContextForView.Post(this.setCurrentSourceBackColor, null);
        }

        /// <summary>
        /// Highlights the row named "panel_" + current type in dark grey and paints the others
        /// black. It does nothing before a menu exists.
        /// </summary>
        private void setCurrentSourceBackColor(object parameter) {
            if (this.sourcesPanelList == null) return;
            foreach(Panel panel in this.sourcesPanelList) {
                if (panel.Name == "panel_" + this.currentPlayingSourceType) {
                    panel.BackColor = Color.FromArgb(26,26,26);
                } else {
                    panel.BackColor = Color.Black;
                }
            }
        }

        /// <summary>
        /// Puts the panel back at its designer position and size before a rebuild, so repeated
        /// builds do not keep adding height.
        /// </summary>
        private void initSourcesPanel() {
            this.sourcesPanel.Location = new Point(376,429);
            this.sourcesPanel.Size = new Size(139,42);
        }

        /// <summary>
        /// Disposing each row removes it from sourcesPanel. The list is then cleared so the next
        /// build starts empty.
        /// </summary>
        public void ClearSourcesPanel() {
            if (this.sourcesPanelList == null) return;
            foreach(Panel panel in this.sourcesPanelList) {
                panel.Dispose();
            }
            this.sourcesPanelList = null;
        }

        /// <summary>
        /// Reuses the script document already fetched and runs only the first node of the current
        /// type. With no match nothing is posted and the loading state stays; an error shows the
        /// failure.
        /// </summary>
        private void ResolveCurrentMp4ScriptThreadMethod() {
            try {
                // A null cached document throws here, and the catch shows the failure title.
                XmlNodeList xmlNodeList = this.mp4ScriptXmlDocument.SelectNodes("//mp4");
                foreach (XmlNode itemNode in xmlNodeList)
                {
                    if (this.currentPlayingSourceType == itemNode.Attributes["type"].Value) {
                        this.initLuaToExecuteScript(itemNode.InnerText);
                        if (this.lua.GetSegmentsCount() == 0) {
                            this.syncContextForView.Post(this.connectError, null);
                        } else {
                            this.urlSegmentsCount = this.lua.GetSegmentsCount();
                            this.syncContextForView.Post(this.playMp4Url, null);
                        }
                        return;
                    }
                }
            } catch (Exception exception) {
                this.syncContextForView.Post(this.connectError, null);
            }
        }

        /// <summary>
        /// Posted when a source yields no segments or resolving fails. It hides the source URL
        /// line.
        /// </summary>
        private void connectError(object parameter) {
            this.connectTitle.Text = "播放失败";
            this.connectUrl.Visible = false;
        }

        /// <summary>
        /// Resets the loading overlay and time labels before a new load. Types without an episode
        /// list get their episodes click panel set to full opacity.
        /// </summary>
        private void initPlayFormComponents() {
            this.loading.Visible = true;
            this.loading.Start();
            this.connectTitle.Visible = true;
            this.connectTitle.Text = "正在获取视频信息";

            this.currentTimeLabel.Text = "00:00";
            this.durationLabel.Text = "00:00";
            this.segmentLabel.Visible = false;
            if (this.video.type != "cartoon" && this.video.type != "tv") {
                this.episodesClickPanel.Opacity = 100;
            }
        }

        /// <summary>
        /// Shows the source being tried and its web address, and swaps the source icon to match the
        /// current type.
        /// </summary>
        private void setConnectInfo(object parameter) {
            this.connectTitle.Text = "正在连接" + this.currentPlayingSourceName;
            this.connectUrl.Visible = true;
            this.connectUrl.Text = this.currentPlayingSourceUrl;
            this.invalidateSourcePictureBox();
        }

        /// <summary>
        /// Shows a download's progress and plays it once it completes. It reads the task once and
        /// polls that object every second from a thread-pool timer; a Failed status shows the
        /// failure and stops polling. Progress 0.4567 prints as "已经下载(45.67%)" with the usual two
        /// decimal places of "F".
        /// </summary>
        private void currentDownloadProgress() {
            this.loading.Visible = true;
            this.loading.Start();
            this.connectTitle.Text = "已经下载(0.00%)";
            this.connectTitle.Visible = true;
            this.connectUrl.Visible = false;
            DownloadTask task = DownloadTaskManager.SharedManager().FindTask(this.video.id, this.video.episode_id);
            if (task == null) {
                this.connectTitle.Text = "下载失败";
                return;
            }
            if (this.timer != null) {
                this.timer.Dispose();
            }
            this.timer = new System.Timers.Timer(1000);
            this.timer.Enabled = true;
            this.timer.Elapsed += delegate(object timerSender,ElapsedEventArgs timerEvent) {
                try {
                    // The label is updated only through Invoke. This check is false only when the
                    // handle does not exist yet.
                    if (this.connectTitle.InvokeRequired) {
                        this.connectTitle.Invoke(new MethodInvoker(delegate {
                            if (task.Status == DownloadTaskStatus.Failed) {
                                this.connectTitle.Text = "下载失败";
                                this.timer.Stop();
                                return;
                            }
                            this.connectTitle.Text = String.Format("已经下载({0:F}%)",task.Progress * 100);
                        }));
                    }

                    // The status is checked outside the Invoke. A completed task stops the timer
                    // and posts playLocalFile to the UI thread.
                    if (task.Status == DownloadTaskStatus.Completed) {
                        this.timer.Stop();
                        this.syncContextForView.Post(this.playLocalFile,null);
                    }
                } catch (Exception exception) {

                }
            };
            this.timer.AutoReset = true;
            this.timer.Start();
        }

        /// <summary>
        /// Shows "index/count" 1-based: index 1 of 5 reads "2/5". It is hidden for a single
        /// segment.
        /// </summary>
        private void SetSegmentLabel(object parameter) {
            if (this.urlSegmentsCount <= 1) {
                this.segmentLabel.Visible = false;
            } else {
                this.segmentLabel.Visible = true;
                this.segmentLabel.Text = (this.currentIndexOfUrlSegment + 1) + "/" + this.urlSegmentsCount;
            }
        }

        /// <summary>
        /// Runs on libvlc's thread when media starts. It records the duration and posts the overlay
        /// and segment label updates.
        /// </summary>
        private void callbackPlaying(IntPtr userData)
        {
            this.video_duration = (int)vlc_player_.VideoTime();
            this.syncContextForView.Post(this.VideoStartPlay,null);
            this.syncContextForView.Post(this.SetSegmentLabel,null);
            // InitPlayForm sets is_ad_playing, so the first Playing event of each play is taken
            // as the ad starting.
            if (this.is_ad_playing == true) {
                adTrack.trackEvent(ADTrack.EVENT_PREPARED, null);
                // adPixel is not null-checked. This path relies on an ad having been parsed
                // whenever is_ad_playing is still true when media plays.
                this.adPixel.doStartTrackingAsync();
                this.PostAdRequestData(ADCommon.INTERSTITIAL_TRACKING_EVENT_URL + "show");
                // Asked of the form: the hidden label may have no window of its own yet.
                if (this.InvokeRequired) {
                    this.Invoke(new MethodInvoker(delegate {
                        this.adTimeLeftLabel.Visible = true;
                        this.adTimeLeftLabel.Text = Convert.ToString(this.video_duration);
                    }));
                }
            }
        }

        /// <summary>
        /// Runs on the UI thread after Playing. It shows the duration and hides the loading overlay
        /// and connection text.
        /// </summary>
        private void VideoStartPlay(object parameter) {
            this.durationLabel.Text = GetTimeString(this.video_duration);
            this.loading.Stop();           
            this.loading.Visible = false;
            this.connectTitle.Visible = false;
            this.connectUrl.Visible = false;
        }

        private void callbackStopped(IntPtr userData)
        { 
        }

        /// <summary>
        /// An ad error counts as the end of the ad and posts a full player restart into the video.
        /// A main-video error only shows the failure title and leaves the player as it is.
        /// </summary>
        private void callbackEncounteredError(IntPtr userData)
        { 
            if (this.is_ad_playing == true) {
                adTrack.trackEvent(ADTrack.EVENT_ERROR, null);
                this.is_ad_playing = false;
                this.adPixel.doErrorTrackingAsync();
                this.syncContextForView.Post(this.restartPlayerToPlayVideo,null);
            } else {
                if (this.connectTitle.InvokeRequired) {
                    this.connectTitle.Invoke(new MethodInvoker(delegate {
                        this.connectTitle.Text = "播放失败";
                    }));
                }
            }
        }

        /// <summary>
        /// After the ad, recreates the player and starts the video. After the main video it moves
        /// on: the next segment if one remains, else the next episode for tv and cartoon. Example:
        /// episode 4 of 6 advances to 5; at 5 the check 6 &lt; 6 fails and playback simply stops.
        /// </summary>
        private void callbackEndReached(IntPtr userData)
        {
            if (this.is_ad_playing == true) {
                adTrack.trackEvent(ADTrack.EVENT_END, this.adCurrentTime);
                this.is_ad_playing = false;
                this.adPixel.doEndTrackingAsync();
                this.PostAdRequestData(ADCommon.INTERSTITIAL_TRACKING_EVENT_URL + "completed");
                this.syncContextForView.Post(this.restartPlayerToPlayVideo,null);
            } else {
                if (this.currentIndexOfUrlSegment >= this.urlSegmentsCount - 1)
                {
                    if (this.video.type == "tv" || this.video.type == "cartoon") {
                        if (this.video.episode_id+1 < this.video.episodes_count) {
                            this.video.episode_id = this.video.episode_id + 1;
                            this.syncContextForView.Post(this.autoPlayNextEpisode, null);
                        }
                    }
                }
                else
                {
                    // The index is advanced here on libvlc's thread, before the post, so
                    // autoPlayNextUrl opens the new segment.
                    this.currentIndexOfUrlSegment += 1;
                    this.syncContextForView.Post(this.autoPlayNextUrl,null);
                }
            }
        }

        /// <summary>
        /// Posted from the ad end and error callbacks. PlayerStop releases the native instance, so
        /// initVlcPlayer has to come before StartPlayVideo uses vlc_player_.
        /// </summary>
        private void restartPlayerToPlayVideo(object parameter) {
            this.adTimeLeftLabel.Visible = false;
            this.skipBtn.Visible = false;
            this.PlayerStop();
            this.initVlcPlayer();
            this.StartPlayVideo();
        }

        /// <summary>
        /// The episode id is already advanced by the callback, so setting SelectedIndex here does
        /// not trigger a second PlayVideo from the selection handler. The player is rebuilt and the
        /// episode starts from 0.
        /// </summary>
        private void autoPlayNextEpisode(object parameter)
        {
            this.Text = this.video.title + "-" + this.video.subtitle;
            this.episodesList.SelectedIndex = this.video.episode_id;
            this.PlayerStop();
            this.initVlcPlayer();
            this.offset = 0;
            this.initPlayFormComponents();
            this.PlayVideo();
        }

        /// <summary>
        /// Opens the segment at the index the callback already advanced, on a new player. With no
        /// download task, the Lua headers and byte range are applied again because the new player
        /// has none; with any task, whatever its status, the task's local file for that index is
        /// played.
        /// </summary>
        private void autoPlayNextUrl(object parameter)
        {
            try {
                this.PlayerStop();
                this.initVlcPlayer();
                this.offset = 0;
                DownloadTask task = DownloadTaskManager.SharedManager().FindTask(this.video.id, this.video.episode_id);
                if (task == null && this.lua != null) {
                    String userAgent = this.lua.GetHttpHeaders();
                    if (!String.IsNullOrEmpty(userAgent)) {
                        this.vlc_player_.SetHeader(userAgent);
                    }
                    int videoByte = this.lua.GetVideoByteOfSegmentAt(this.currentIndexOfUrlSegment);
                    if (videoByte > 0) {
                        this.vlc_player_.SetRangeEndOffset(Convert.ToString(videoByte));
                    }
                    this.vlc_player_.PlayUrl(this.lua.GetUrlOfSegmentAt(this.currentIndexOfUrlSegment));
                } else if (task != null) {
                    this.vlc_player_.PlayFile(task.GetSaveFilePathForSegment(this.currentIndexOfUrlSegment));
                }
            } catch (Exception exception) {

            }
        }

        /// <summary>
        /// Positions beyond the recorded duration are dropped, so until Playing has set a positive
        /// duration any positive time is ignored. Ad positions drive the ad tracking and countdown,
        /// and video positions update current_time and the seek bar.
        /// </summary>
        private void callbackTimeChanged(IntPtr userData)
        {
            int playTime = (int)vlc_player_.GetPlayTime();
            if (playTime > this.video_duration) return;
            if (this.is_ad_playing == true) {
                this.adPixel.doPlayingTrackingAsync(playTime, this.video_duration);
                this.syncContextForView.Post(this.calculateAdTimeLeft,playTime);
                this.adCurrentTime = playTime;
            } else {
                this.current_time = playTime;
                this.syncContextForView.Post(this.SetCurrentTime, null);
            }
        }

        /// <summary>
        /// Moves the knob so its center sits at the played fraction of the bar. Example: bar at x
        /// 60, 646 wide, knob 6 wide, 30 of 120 played gives 0.25; 161.5 rounds to 162, the knob
        /// moves to 57 + 162 = 219, and the progress bar becomes 219 + 3 - 60 = 162 wide.
        /// </summary>
        private void SetCurrentTime(object parameter)
        {
            if (this.video_duration > 0){
                this.currentTimeLabel.Text = GetTimeString(this.current_time);
                int slideBtnWidthHalf = this.slideBtn.Size.Width / 2;
                decimal currentProgress = Convert.ToDecimal(this.current_time) / Convert.ToDecimal(this.video_duration);
                // The fraction is rounded to four places first. Math.Round on the decimal product
                // then rounds halves to even, so 161.5 becomes 162.
                currentProgress = decimal.Round(currentProgress,4);
                int newWidth = (int)Math.Round(this.backgroundBar.Width * currentProgress);
                int slideBtnXZero = this.backgroundBar.Location.X - this.slideBtn.Size.Width / 2;
                int moveWidth = newWidth - (this.slideBtn.Location.X - slideBtnXZero);
                this.slideBtn.Location = new Point(this.slideBtn.Location.X + moveWidth,this.slideBtn.Location.Y); 
                this.progressBar.Width = this.slideBtn.Location.X + slideBtnWidthHalf - this.backgroundBar.Location.X;
            }
        }

        /// <summary>
        /// Doubles each single quote so a value can sit inside a quoted SQL literal: O'Neil becomes
        /// O''Neil. Null stays null, and String.Format renders it as nothing between the quotes.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// On close, uploads ad tracking, stops the player and clears MainForm.playForm. If the ad
        /// is still playing it sends the close tracking and saves nothing. Otherwise it saves the
        /// resume position to watch_histories and marks non-movie episodes in watched_episodes
        /// once. Every error is swallowed.
        /// </summary>
        private void PlayForm_FormClosed(object sender, FormClosedEventArgs e){
            try {
                if (adTrack != null) {
                    adTrack.uploadTrackData();
                }
                this.isPlayerFormClosed = true;
                this.PlayerStop();
                MainForm.playForm = null;
                if ( this.adPixel != null && this.is_ad_playing == true) {
                    this.adPixel.doCloseTrackingAsync();
                    this.PostAdRequestData(ADCommon.INTERSTITIAL_TRACKING_EVENT_URL + "closed");
                    return;
                }
                // Computed after PlayerStop, from the segment index, segment data and current_time
                // fields, which the stop leaves in place.
                int saveOffset = this.calculateCurrentOffset();
                long currentTimeStamp = Util.CurrentTimeStamp;
                // image stays null until the info response has been parsed. In that case only an
                // existing history row is updated, and no row is inserted.
                if (this.video.image == null) {
                    String sql = null;
                    if (this.video.type == "movie") {
                        sql = String.Format("update watch_histories set offset={0},updated_at={1} where video_id={2}",saveOffset,currentTimeStamp,this.video.id);
                    } else {
                        sql = String.Format("update watch_histories set episode_id={0},offset={1},updated_at={2} where video_id={3}",this.video.episode_id,saveOffset,currentTimeStamp,this.video.id);
                    }
                    Sqlite.ExecuteBySql(sql);
                    return;
                }
                // Ids, offsets and timestamps are numbers written straight into the SQL. Every
                // text value goes through EscapeSqlValue inside single quotes.
                String findSql = String.Format("select * from watch_histories where video_id={0}",this.video.id);
                DataRow row = Sqlite.FindBySql(findSql);
                if (row == null) {
                    findSql = String.Format("insert into watch_histories (video_id,episode_id,image,title,subtitle,offset,type,source_type,updated_at) values ({0},{1},'{2}','{3}','{4}',{5},'{6}','{7}','{8}')",this.video.id,this.video.episode_id,EscapeSqlValue(this.video.image),EscapeSqlValue(this.video.title),EscapeSqlValue(this.video.subtitle),saveOffset,EscapeSqlValue(this.video.type),EscapeSqlValue(this.currentPlayingSourceType),currentTimeStamp);
                    Sqlite.ExecuteBySql(findSql);
                } else {
                    if (this.video.type == "movie") {
                        findSql = String.Format("update watch_histories set offset={0}, source_type='{1}',updated_at={2} where video_id={3}",saveOffset,EscapeSqlValue(this.currentPlayingSourceType),currentTimeStamp,this.video.id);
                    } else {
                        findSql = String.Format("update watch_histories set episode_id={0},offset={1}, source_type='{2}',subtitle='{3}',updated_at={4} where video_id={5}",this.video.episode_id,saveOffset,EscapeSqlValue(this.currentPlayingSourceType),EscapeSqlValue(this.video.subtitle),currentTimeStamp,this.video.id);
                    }
                    Sqlite.ExecuteBySql(findSql);
                }
                // The select-then-insert keeps at most one watched_episodes row per video and
                // episode from this code.
                if (this.video.type != "movie") {
                    findSql = String.Format("select * from watched_episodes where video_id={0} and episode_id={1}",this.video.id,this.video.episode_id);
                    row = Sqlite.FindBySql(findSql);
                    if (row == null) {
                        findSql = String.Format("insert into watched_episodes (video_id,episode_id) values ({0},{1})", this.video.id, this.video.episode_id);
                        Sqlite.ExecuteBySql(findSql);
                    }
                }
            } catch (Exception exception) {

            }
        }

        /// <summary>
        /// Turns the position in the current segment into a whole-video position. Example: segment
        /// durations 300 and 300, index 1 and current_time 40 give 340. Durations come from the
        /// download task when one exists, otherwise from the last Lua script, and a single segment
        /// returns current_time alone.
        /// </summary>
        private int calculateCurrentOffset() {
            int saveOffset = 0;
            if (this.urlSegmentsCount > 1) {
                DownloadTask task = DownloadTaskManager.SharedManager().FindTask(this.video.id, this.video.episode_id);
                for (int i = 0; i < this.currentIndexOfUrlSegment; i++) {
                    if (task == null && this.lua != null) {
                        saveOffset += this.lua.GetDurationOfSegmentAt(i);
                    } else if (task != null) {
                        saveOffset += task.GetDurationOfSegmentAt(i);
                    }
                }
                saveOffset += this.current_time;
            } else {
                saveOffset = this.current_time;
            }
            return saveOffset;
        }
        
        private void PlayForm_Shown(object sender, EventArgs e){
           
        }

        /// <summary>
        /// KeyPreview lets the form see Escape before the focused control. Escape leaves borderless
        /// full screen and restores a normal window.
        /// </summary>
        private void escape_KeyPress(Object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == (char)Keys.Escape)
            {
                this.FormBorderStyle = FormBorderStyle.Sizable;
                this.WindowState = FormWindowState.Normal;
                e.Handled = true;
            }
        }

        /// <summary>
        /// Formats seconds as minutes and seconds with no hours field: 125 gives "02:05" and 3725
        /// gives "62:05".
        /// </summary>
        private string GetTimeString(int val)
        {
            int minutes = val / 60;
            int seconds = val % 60;
            return string.Format("{0:00}:{1:00}", minutes, seconds);
        }

        /// <summary>
        /// Tag "start" means playback is paused, so a click resumes; any other tag pauses.
        /// Reference comparison works because every Tag value assigned is the same string literal,
        /// and C# interns literals.
        /// </summary>
        private void startBtn_Click(object sender, EventArgs e)
        {
            PictureBox btn = (PictureBox)sender;
            if (Object.ReferenceEquals(btn.Tag, "start"))
            {
                btn.Image = global::WelneRix.Properties.Resources.btn_pause;
                btn.Tag = "stop";
                vlc_player_.Play();
                this.playTimer.Start();
            }
            else
            {
                btn.Image = global::WelneRix.Properties.Resources.btn_play;
                btn.Tag = "start";
                vlc_player_.Pause();
                this.playTimer.Stop();
            }
        }

        /// <summary>
        /// At the last segment, tv and cartoon advance an episode and restart the lookup from
        /// offset 0; other types do nothing. Otherwise the next segment opens on the existing
        /// player, without reapplying headers or a byte range.
        /// </summary>
        private void nextBtn_Click(object sender, EventArgs e)
        {
            if (this.currentIndexOfUrlSegment >= this.urlSegmentsCount - 1)
            { 
                // 如果是电视或动漫，则播放下一集；否则不执行任何操作
                if (this.video.type == "tv" || this.video.type == "cartoon") {
                    if (this.video.episode_id+1 < this.video.episodes_count) {
                        // The episode id is updated before SelectedIndex, so the selection handler
                        // sees them equal and does not start playback a second time.
                        this.video.episode_id = this.video.episode_id + 1;
                        this.Text = this.video.title + "-" + this.video.subtitle;
                        this.episodesList.SelectedIndex = this.video.episode_id;
                        vlc_player_.Stop();
                        this.initPlayFormComponents();
                        this.offset = 0;
                        this.PlayVideo();
                    }
                }
            }
            else
            {
                try {
                    this.currentIndexOfUrlSegment += 1;
                    DownloadTask task = DownloadTaskManager.SharedManager().FindTask(this.video.id, this.video.episode_id);
                    if (task == null && this.lua != null) {
                        this.vlc_player_.PlayUrl(this.lua.GetUrlOfSegmentAt(this.currentIndexOfUrlSegment));
                    } else if (task != null) {
                        this.vlc_player_.PlayFile(task.GetSaveFilePathForSegment(this.currentIndexOfUrlSegment));
                    }
                } catch (Exception exception) {

                }
            }
        }

        /// <summary>
        /// Mirror of nextBtn_Click. At segment 0 it goes back one episode, never below episode 0;
        /// otherwise it reopens the previous segment from its start.
        /// </summary>
        private void prevBtn_Click(object sender, EventArgs e)
        {
            if (this.currentIndexOfUrlSegment <= 0)
            {
                // 如果是电视或动漫，则播放上一集；否则不执行任何操作
                if (this.video.type == "tv" || this.video.type == "cartoon") {
                    if (this.video.episode_id > 0) {
                        this.video.episode_id = this.video.episode_id - 1;
                        this.Text = this.video.title + "-" + this.video.subtitle;
                        this.episodesList.SelectedIndex = this.video.episode_id;
                        vlc_player_.Stop();
                        this.initPlayFormComponents();
                        this.offset = 0;
                        this.PlayVideo();
                    }
                }
            }
            else
            {
                try {
                    this.currentIndexOfUrlSegment -= 1;
                    DownloadTask task = DownloadTaskManager.SharedManager().FindTask(this.video.id, this.video.episode_id);
                    if (task == null && this.lua != null) {
                        this.vlc_player_.PlayUrl(this.lua.GetUrlOfSegmentAt(this.currentIndexOfUrlSegment));
                    } else if (task != null) {
                        this.vlc_player_.PlayFile(task.GetSaveFilePathForSegment(this.currentIndexOfUrlSegment));
                    }
                } catch (Exception exception) {
                    
                }
            }
        }

        /// <summary>
        /// Starts a download for this episode unless one exists; an unfinished existing task gets a
        /// message and a finished one is ignored. The current source type is appended as a "type"
        /// parameter, using "&amp;" because the URL from Mp4ScriptUrl already has a query for every
        /// known type. Playback then stops and the progress poll takes over.
        /// </summary>
        private void downloadBtn_Click(object sender, EventArgs e)
        {
            DownloadTask task = DownloadTaskManager.SharedManager().FindTask(this.video.id, this.video.episode_id);
            if (task != null) {
                if (task.Status != DownloadTaskStatus.Completed) {
                    MessageBox.Show("该视频已经在缓存列表中");
                }
                return;
            }
            String url = this.Mp4ScriptUrl;
            if (this.currentPlayingSourceType != null) {
                if (url.Contains("?")) {
                    url = url + "&type=" + this.currentPlayingSourceType;
                } else {
                    url = url + "?type=" + this.currentPlayingSourceType;
                }
            }
            DownloadTaskManager.SharedManager().StartTaskByMp4ScriptUrl(url);
            this.vlc_player_.Stop();
            this.currentDownloadProgress();
        }

        /// <summary>
        /// Returns at once when the index already equals the episode id, which is how code that
        /// sets SelectedIndex avoids a second playback start. A user pick stops any download poll
        /// and plays the chosen episode from 0.
        /// </summary>
        private void episodesList_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.episodesList.SelectedIndex == this.video.episode_id) {
                return;
            }
            if (this.timer != null) {
                this.timer.Dispose();
            }
            this.video.episode_id = this.episodesList.SelectedIndex;
            this.vlc_player_.Stop();
            this.initPlayFormComponents();
            this.Text = this.video.title + "-" + this.video.subtitle;
            this.offset = 0;
            this.PlayVideo();
        }

        /// <summary>
        /// Applies the picked clarity, tells the two labels apart by Name, and stores the choice.
        /// The current source is then rerun from the saved position. With no cached list, or an
        /// empty one, it goes through PlayVideo; if no node matches the current type, no thread
        /// starts and the loading overlay stays.
        /// </summary>
        private void clarity_Click(object sender,EventArgs e) {
            if (this.timer != null) {
                this.timer.Dispose();
            }
            Label labelBtn = (Label)sender;
            if (labelBtn.Name == "clarityFirst") {
                this.clarity = 1;
                this.clarityFirst.BackColor = Color.FromArgb(26,26,26);
                this.fluentFirst.BackColor = Color.Black;
            } else {
                this.clarity = 0;
                this.fluentFirst.BackColor = Color.FromArgb(26,26,26);
                this.clarityFirst.BackColor = Color.Black;
            }
            Config.SetValue(Config.CLARITY_KEY,this.clarity.ToString());
            // Taken before Stop, so the saved position reflects where playback was when the user
            // picked.
            this.offset = this.calculateCurrentOffset();
            this.vlc_player_.Stop();
            this.initPlayFormComponents();
            if (this.mp4ScriptXmlDocument == null) {
                this.PlayVideo();
                return;
            }
            XmlNodeList xmlNodeList = this.mp4ScriptXmlDocument.SelectNodes("//mp4");
            if (xmlNodeList == null || xmlNodeList.Count <= 0) {
                this.PlayVideo();
                return;
            }
            foreach (XmlNode itemNode in xmlNodeList)
            {
                if (itemNode.Attributes["type"].Value.Equals(this.currentPlayingSourceType)){
                    Thread thread = new Thread(new ParameterizedThreadStart(this.ResolveMp4ScriptItem));
                    thread.IsBackground = true;
                    thread.Start(itemNode);
                    break;
                }
            }
        }

        /// <summary>
        /// Highlights the label matching the loaded clarity. Any value other than 0 highlights
        /// clarityFirst.
        /// </summary>
        private void initClarityMenu() {
            if (this.clarity == 0) {
                this.fluentFirst.BackColor = Color.FromArgb(26,26,26);
                this.clarityFirst.BackColor = Color.Black;
            } else {
                this.clarityFirst.BackColor = Color.FromArgb(26,26,26);
                this.fluentFirst.BackColor = Color.Black;
            }
        }

        /// <summary>
        /// While the ad plays, a click opens the ad's click-through URL and reports the click, and
        /// errors are ignored. Otherwise it toggles the control bar, and hiding it also closes the
        /// three menus and resets their arrow images and top borders.
        /// </summary>
        private void transParentPanel_Click(object sender, EventArgs e)
        {   
            if (this.is_ad_playing == true) {
                if (this.adPixel != null) {
                    try {
                        Util.OpenUrl(this.adPixel.creative.clickThrough, new System.Diagnostics.ProcessStartInfo("iexplore.exe", this.adPixel.creative.clickThrough));
                        this.adPixel.doClickTrackingAsync();
                        this.PostAdRequestData(ADCommon.INTERSTITIAL_TRACKING_EVENT_URL + "click");
                    } catch (Exception exception) {

                    }
                }
                return;
            }
            if (this.bottomPanel.Visible == false)
            {
                this.bottomPanel.Visible = true;
            }
            else
            {
                this.bottomPanel.Visible = false;
                this.clarityTopBorder.Visible = true;
                this.clarityPanel.Visible = false;
                this.claritySelectPic.Image = global::WelneRix.Properties.Resources.unselected;
                this.episodesTopBorder.Visible = true;
                this.episodesPanel.Visible = false;
                this.episodesSeclectPic.Image = global::WelneRix.Properties.Resources.unselected;
                this.sourcesTopBorder.Visible = true;
                this.sourcesPanel.Visible = false;
                this.sourcesSelectPic.Image = global::WelneRix.Properties.Resources.unselected;
            }
        }

        /// <summary>
        /// Toggles between a borderless maximized window and a normal sizable one.
        /// </summary>
        private void transParentPanel_DoubleClick(object sender, EventArgs e)
        {
            if (this.WindowState == FormWindowState.Maximized)
            {
                this.FormBorderStyle = FormBorderStyle.Sizable;
                this.WindowState = FormWindowState.Normal;
            }
            else
            {
                this.FormBorderStyle = FormBorderStyle.None;
                this.WindowState = FormWindowState.Maximized;
            }
        }

        /// <summary>
        /// Opens or closes the source menu, closing the clarity and episode menus so only one is
        /// open at a time.
        /// </summary>
        private void currentSouceBtn_Click(object sender, EventArgs e) {
            if (this.sourcesPanel.Visible == false)
            {
                this.sourcesPanel.BringToFront();
                this.sourcesPanel.Visible = true;
                this.sourcesSelectPic.Image = global::WelneRix.Properties.Resources.selected;
                this.sourcesTopBorder.Visible = false;
                // close others
                this.clarityPanel.Visible = false;
                this.claritySelectPic.Image = global::WelneRix.Properties.Resources.unselected;
                this.clarityTopBorder.Visible = true;
                this.episodesPanel.Visible = false;
                this.episodesSeclectPic.Image = global::WelneRix.Properties.Resources.unselected;
                this.episodesTopBorder.Visible = true;
            } else {
                this.sourcesPanel.Visible = false;
                this.sourcesSelectPic.Image = global::WelneRix.Properties.Resources.unselected;
                this.sourcesTopBorder.Visible = true;
            }
        }

        /// <summary>
        /// Same toggle as the source menu, for the clarity menu.
        /// </summary>
        private void clarityLabelBtn_Click(object sender, EventArgs e)
        {
            if (this.clarityPanel.Visible == false)
            {
                this.clarityPanel.Visible = true;
                this.claritySelectPic.Image = global::WelneRix.Properties.Resources.selected;
                this.clarityTopBorder.Visible = false;
                // close others
                this.episodesPanel.Visible = false;
                this.episodesSeclectPic.Image = global::WelneRix.Properties.Resources.unselected;
                this.episodesTopBorder.Visible = true;
                this.sourcesPanel.Visible = false;
                this.sourcesSelectPic.Image = global::WelneRix.Properties.Resources.unselected;
                this.sourcesTopBorder.Visible = true;
            }
            else
            {
                this.clarityPanel.Visible = false;
                this.claritySelectPic.Image = global::WelneRix.Properties.Resources.unselected;
                this.clarityTopBorder.Visible = true;
            }
        }

        /// <summary>
        /// The episode menu only opens for tv and cartoon, the only types for which
        /// initEpisodesList fills the list.
        /// </summary>
        private void episodesLabelBtn_Click(object sender, EventArgs e)
        {
            if (this.video.type != "tv" && this.video.type != "cartoon") {
                return;
            }
            if (this.episodesPanel.Visible == false)
            {
                this.episodesPanel.BringToFront();
                this.episodesPanel.Visible = true;
                this.episodesSeclectPic.Image = global::WelneRix.Properties.Resources.selected;
                this.episodesTopBorder.Visible = false;
                // close others
                this.clarityPanel.Visible = false;
                this.claritySelectPic.Image = global::WelneRix.Properties.Resources.unselected;
                this.clarityTopBorder.Visible = true;
                this.sourcesPanel.Visible = false;
                this.sourcesSelectPic.Image = global::WelneRix.Properties.Resources.unselected;
                this.sourcesTopBorder.Visible = true;
            }
            else
            {
                this.episodesPanel.Visible = false;
                this.episodesSeclectPic.Image = global::WelneRix.Properties.Resources.unselected;
                this.episodesTopBorder.Visible = true;
            }
        }

        /// <summary>
        /// Shows the pressed image for the button under the mouse. The play button's image depends
        /// on its Tag state, and btn_MouseUp restores the normal image the same way.
        /// </summary>
        private void btn_MouseDown(object sender, MouseEventArgs e)
        {
            PictureBox btn = (PictureBox)sender;
            if (btn.Name == "prevBtn")
            {
                btn.Image = global::WelneRix.Properties.Resources.btn_prev_pressed;
            }
            else if (btn.Name == "nextBtn")
            {
                btn.Image = global::WelneRix.Properties.Resources.btn_next_pressed;
            }
            else if (btn.Name == "playBtn")
            {
                if (Object.ReferenceEquals(btn.Tag, "start"))
                {
                    btn.Image = global::WelneRix.Properties.Resources.btn_play_pressed;
                }
                else
                {
                    btn.Image = global::WelneRix.Properties.Resources.btn_pause_pressed;
                }            
            }
        }

        private void btn_MouseUp(object sender, MouseEventArgs e)
        {
            PictureBox btn = (PictureBox)sender;
            if (btn.Name == "prevBtn")
            {
                btn.Image = global::WelneRix.Properties.Resources.btn_prev;
            }
            else if (btn.Name == "nextBtn")
            {
                btn.Image = global::WelneRix.Properties.Resources.btn_next;
            }
            else if (btn.Name == "playBtn")
            {
                if (Object.ReferenceEquals(btn.Tag, "start"))
                {
                    btn.Image = global::WelneRix.Properties.Resources.btn_play;
                }
                else
                {
                    btn.Image = global::WelneRix.Properties.Resources.btn_pause;
                }            
            }
        }

        /// <summary>
        /// Redraws the bottom menu and sets the source button's icon for the current type.
        /// </summary>
        private void invalidateSourcePictureBox() {
            this.bottomMenuPanel.Invalidate();
            this.currentSouceBtn.BackgroundImage = Util.ImageBySourceType(this.currentPlayingSourceType,false);
        }

        /// <summary>
        /// Owner-drawn episode row: white centered text, with a dark grey fill for the selected
        /// row. A negative index, as with an empty list, returns after the background is drawn. The
        /// font, brush and format are disposed by the using blocks.
        /// </summary>
        private void episodesList_DrawItem(object sender, DrawItemEventArgs e)
        {
            e.DrawBackground();  
            e.DrawFocusRectangle();
            using (StringFormat stringFormat = new StringFormat())
            using (Font font = new Font(FontFamily.GenericSansSerif, 10, FontStyle.Regular))
            using (SolidBrush textBrush = new SolidBrush(Color.White))
            {
                stringFormat.Alignment = StringAlignment.Center;
                stringFormat.LineAlignment = StringAlignment.Center;
                if (e.Index < 0) return;  
                if ((e.State & DrawItemState.Selected) == DrawItemState.Selected)  
                {  
                    using (SolidBrush sb = new SolidBrush(Color.FromArgb(26,26,26)))  
                    {  
                        e.Graphics.FillRectangle(sb, e.Bounds);
                        e.Graphics.DrawString(episodesList.Items[e.Index].ToString(), font, textBrush, e.Bounds, stringFormat);  
                    }  
                } else {
                     e.Graphics.DrawString(episodesList.Items[e.Index].ToString(), font, textBrush, e.Bounds, stringFormat);  
                }
            }
        }

        /// <summary>
        /// With OwnerDrawVariable each row asks for its height, and every row is 30 pixels.
        /// </summary>
        private void episodesList_MeasureItem(object sender, MeasureItemEventArgs e) {
            e.ItemHeight = 30;
        }

        /// <summary>
        /// The move handler is attached only while the knob is held, so dragging moves it and plain
        /// hovering does not.
        /// </summary>
        private void slideBtn_MouseDown(object sender, MouseEventArgs e)
        {
            this.slideBtn.MouseMove += this.playBar_MouseMove;
        }

        /// <summary>
        /// Detaches the drag handler and seeks to the knob's fraction of the bar. Example: a bar
        /// filled 162 of 646 pixels on a 120-second video gives about 0.2508 × 120 = 30.09, which
        /// rounds to 30.
        /// </summary>
        private void slideBtn_MouseUp(object sender, MouseEventArgs e)
        {
            this.slideBtn.MouseMove -= this.playBar_MouseMove;
            decimal spaceRatio = Convert.ToDecimal(this.progressBar.Width) / Convert.ToDecimal(this.backgroundBar.Width);
            int newTime = (int)Math.Round(spaceRatio * this.video_duration);
            this.currentTimeLabel.Text = GetTimeString(newTime);
            this.current_time = newTime;
            vlc_player_.SetPlayTime(newTime);
        }

        /// <summary>
        /// e.X is relative to the knob, so the new left edge is its current left plus the pointer
        /// offset minus half its width. The result is clamped so the knob's center stays within the
        /// bar, and the progress bar width follows the center.
        /// </summary>
        private void playBar_MouseMove(object sender,MouseEventArgs e)
        {
            int slideBtnWidthHalf = this.slideBtn.Size.Width / 2;
            int left = this.slideBtn.Location.X + e.X - slideBtnWidthHalf;
            if (left < this.backgroundBar.Location.X - slideBtnWidthHalf) {
                left = this.backgroundBar.Location.X - slideBtnWidthHalf;
            }
            if (left > this.backgroundBar.Location.X + this.backgroundBar.Width - slideBtnWidthHalf) {
                left = this.backgroundBar.Location.X + this.backgroundBar.Width - slideBtnWidthHalf;
            }
            this.slideBtn.Invalidate();
            this.slideBtn.Location = new Point(left,this.slideBtn.Location.Y);
            this.progressBar.Width = this.slideBtn.Location.X + slideBtnWidthHalf - this.backgroundBar.Location.X;
        }

        /// <summary>
        /// After a resize, the anchored bar has a new width. The knob and progress bar are placed
        /// again from the time ratio, and the control bar is hidden. A minimized window skips the
        /// layout.
        /// </summary>
        private void PlayForm_Resize(object sender, EventArgs e)
        {
            this.slideBtn.Invalidate();
            if (this.WindowState == FormWindowState.Minimized) {
                return;
            }

            int slideBtnWidthHalf = this.slideBtn.Size.Width / 2;
            
            decimal currentProgress = new decimal(0);
            if (this.video_duration > 0) {
                currentProgress = Convert.ToDecimal(this.current_time) / Convert.ToDecimal(this.video_duration);
            }
            currentProgress = decimal.Round(currentProgress,4);
            this.progressBar.Width = (int)Math.Round(currentProgress * this.backgroundBar.Width);
            this.slideBtn.Location = new Point(this.progressBar.Location.X + this.progressBar.Width - slideBtnWidthHalf,this.slideBtn.Location.Y); 
            this.bottomMenuPanel.Invalidate();
            this.sourcesSelectPic.Invalidate();
            this.currentSouceBtn.BackgroundImage = Util.ImageBySourceType(this.currentPlayingSourceType,false);
            this.bottomPanel.Visible = false;
        }

        /// <summary>
        /// The click panel starts at the same X as the bar, so e.X is the distance along the bar.
        /// Example: a click at 323 on a 646-pixel bar puts the knob's left at 60 + 323 - 3 = 380;
        /// the progress width becomes 323, the ratio 0.5, and a 120-second video seeks to 60.
        /// </summary>
        private void slideClickPanel_MouseClick(object sender, MouseEventArgs e)
        {   
            int slideBtnWidthHalf = this.slideBtn.Size.Width / 2;
            int left = this.backgroundBar.Location.X + e.X - slideBtnWidthHalf;
            if (left < this.backgroundBar.Location.X - slideBtnWidthHalf) {
                left = this.backgroundBar.Location.X - slideBtnWidthHalf;
            }
            if (left > this.backgroundBar.Location.X + this.backgroundBar.Width - slideBtnWidthHalf) {
                left = this.backgroundBar.Location.X + this.backgroundBar.Width - slideBtnWidthHalf;
            }
            this.slideBtn.Invalidate();
            this.slideBtn.Location = new Point(left,this.slideBtn.Location.Y);
            this.progressBar.Width = this.slideBtn.Location.X + slideBtnWidthHalf - this.backgroundBar.Location.X;
            decimal spaceRatio = Convert.ToDecimal(this.progressBar.Width) / Convert.ToDecimal(this.backgroundBar.Width);
            int newTime = (int)Math.Round(spaceRatio * this.video_duration);
            this.currentTimeLabel.Text = GetTimeString(newTime);
            this.current_time = newTime;
            vlc_player_.SetPlayTime(newTime);
        }

        /// <summary>
        /// ControlPaint.DrawBorder takes left, top, right, then bottom. The menu gets 2-pixel dark
        /// sides and top with no bottom edge, where it meets the control bar; the clarity and
        /// source menus below do the same.
        /// </summary>
        private void episodesPanel_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            ControlPaint.DrawBorder(e.Graphics, this.episodesPanel.ClientRectangle, Color.FromArgb(26,26,26), 2, ButtonBorderStyle.Solid, Color.FromArgb(26,26,26), 2, ButtonBorderStyle.Solid, Color.FromArgb(26,26,26), 2, ButtonBorderStyle.Solid,Color.FromArgb(26,26,26), 0, ButtonBorderStyle.Solid);
        }

        private void clarityPanel_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            ControlPaint.DrawBorder(e.Graphics, this.clarityPanel.ClientRectangle, Color.FromArgb(26,26,26), 2, ButtonBorderStyle.Solid, Color.FromArgb(26,26,26), 2, ButtonBorderStyle.Solid, Color.FromArgb(26,26,26), 2, ButtonBorderStyle.Solid,Color.FromArgb(26,26,26), 0, ButtonBorderStyle.Solid);
        }

        private void sourcesPanel_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            ControlPaint.DrawBorder(e.Graphics, this.sourcesPanel.ClientRectangle, Color.FromArgb(26,26,26), 2, ButtonBorderStyle.Solid, Color.FromArgb(26,26,26), 2, ButtonBorderStyle.Solid, Color.FromArgb(26,26,26), 2, ButtonBorderStyle.Solid,Color.FromArgb(26,26,26), 0, ButtonBorderStyle.Solid);
        }

        /// <summary>
        /// Releases the designer components. The libvlc player is released by PlayerStop, which the
        /// FormClosed handler calls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout. Controls added earlier to the form sit in front, so the skip button
        /// and ad counter lie over everything and viewPanel lies at the back under
        /// transParentPanel. playBtn starts with Tag "stop" and the pause image, matching playback
        /// that starts by itself.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PlayForm));
            this.viewPanel = new System.Windows.Forms.Panel();
            this.bottomPanel = new System.Windows.Forms.Panel();
            this.slideClickPanel = new OpacityPanel();
            this.slideBtn = new OpacityPictureBox();
            this.bottomMenuPanel = new System.Windows.Forms.Panel();
            this.downloadClickPanel = new OpacityPanel();
            this.clarityClickPanel = new OpacityPanel();
            this.episodesClickPanel = new OpacityPanel();
            this.sourcesClickPanel = new OpacityPanel();
            this.sourcesTopBorder = new System.Windows.Forms.PictureBox();
            this.segmentLabel = new System.Windows.Forms.Label();
            this.downloadTopBorder = new System.Windows.Forms.PictureBox();
            this.clarityTopBorder = new System.Windows.Forms.PictureBox();
            this.currentSouceBtn = new OpacityPictureBox();
            this.episodesTopBorder = new System.Windows.Forms.PictureBox();
            this.otherTopBorder = new System.Windows.Forms.PictureBox();
            this.sourcesSelectPic = new System.Windows.Forms.PictureBox();
            this.episodesSeclectPic = new System.Windows.Forms.PictureBox();
            this.claritySelectPic = new System.Windows.Forms.PictureBox();
            this.separateLabel3 = new System.Windows.Forms.PictureBox();
            this.separateLabel2 = new System.Windows.Forms.PictureBox();
            this.separateLabel4 = new System.Windows.Forms.PictureBox();
            this.downloadStatusLabel = new System.Windows.Forms.Label();
            this.separateLabel1 = new System.Windows.Forms.PictureBox();
            this.clarityLabelBtn = new System.Windows.Forms.Label();
            this.episodesLabelBtn = new System.Windows.Forms.Label();
            this.progressBar = new System.Windows.Forms.PictureBox();
            this.bufferBar = new System.Windows.Forms.PictureBox();
            this.backgroundBar = new System.Windows.Forms.PictureBox();
            this.nextBtn = new System.Windows.Forms.PictureBox();
            this.prevBtn = new System.Windows.Forms.PictureBox();
            this.playBtn = new System.Windows.Forms.PictureBox();
            this.currentTimeLabel = new System.Windows.Forms.Label();
            this.durationLabel = new System.Windows.Forms.Label();
            this.playTimer = new System.Windows.Forms.Timer(this.components);
            this.episodesPanel = new System.Windows.Forms.Panel();
            this.episodesList = new System.Windows.Forms.ListBox();
            this.clarityPanel = new System.Windows.Forms.Panel();
            this.fluentFirst = new System.Windows.Forms.Label();
            this.clarityFirst = new System.Windows.Forms.Label();
            this.connectTitle = new System.Windows.Forms.Label();
            this.connectUrl = new System.Windows.Forms.Label();
            this.sourcesPanel = new System.Windows.Forms.Panel();
            this.adTimeLeftLabel = new System.Windows.Forms.Label();
            this.skipBtn = new System.Windows.Forms.Label();
            this.loading = new Loading();
            this.transParentPanel = new OpacityPanel();
            this.bottomPanel.SuspendLayout();
            this.bottomMenuPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.sourcesTopBorder)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.downloadTopBorder)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.clarityTopBorder)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.episodesTopBorder)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.otherTopBorder)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.sourcesSelectPic)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.episodesSeclectPic)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.claritySelectPic)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.separateLabel3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.separateLabel2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.separateLabel4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.separateLabel1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.progressBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.bufferBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.backgroundBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nextBtn)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.prevBtn)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.playBtn)).BeginInit();
            this.episodesPanel.SuspendLayout();
            this.clarityPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // viewPanel
            // 
            this.viewPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.viewPanel.BackColor = System.Drawing.Color.Black;
            this.viewPanel.Location = new System.Drawing.Point(0, -1);
            this.viewPanel.Name = "viewPanel";
            this.viewPanel.Size = new System.Drawing.Size(763, 509);
            this.viewPanel.TabIndex = 0;
            // 
            // bottomPanel
            // 
            this.bottomPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.bottomPanel.BackColor = System.Drawing.Color.Black;
            this.bottomPanel.Controls.Add(this.slideClickPanel);
            this.bottomPanel.Controls.Add(this.slideBtn);
            this.bottomPanel.Controls.Add(this.bottomMenuPanel);
            this.bottomPanel.Controls.Add(this.progressBar);
            this.bottomPanel.Controls.Add(this.bufferBar);
            this.bottomPanel.Controls.Add(this.backgroundBar);
            this.bottomPanel.Controls.Add(this.nextBtn);
            this.bottomPanel.Controls.Add(this.prevBtn);
            this.bottomPanel.Controls.Add(this.playBtn);
            this.bottomPanel.Controls.Add(this.currentTimeLabel);
            this.bottomPanel.Controls.Add(this.durationLabel);
            this.bottomPanel.Location = new System.Drawing.Point(0, 405);
            this.bottomPanel.Name = "bottomPanel";
            this.bottomPanel.Size = new System.Drawing.Size(763, 103);
            this.bottomPanel.TabIndex = 2;
            this.bottomPanel.Visible = false;
            // 
            // slideClickPanel
            // 
            this.slideClickPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.slideClickPanel.BorderColor = System.Drawing.Color.Empty;
            this.slideClickPanel.Location = new System.Drawing.Point(60, 7);
            this.slideClickPanel.Name = "slideClickPanel";
            this.slideClickPanel.Opacity = 0;
            this.slideClickPanel.Size = new System.Drawing.Size(646, 11);
            this.slideClickPanel.TabIndex = 20;
            this.slideClickPanel.Text = "opacityPanel1";
            this.slideClickPanel.MouseClick += new System.Windows.Forms.MouseEventHandler(this.slideClickPanel_MouseClick);
            // 
            // slideBtn
            // 
            this.slideBtn.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("slideBtn.BackgroundImage")));
            this.slideBtn.BorderColor = System.Drawing.Color.Empty;
            this.slideBtn.Location = new System.Drawing.Point(57, 6);
            this.slideBtn.Name = "slideBtn";
            this.slideBtn.Opacity = 0;
            this.slideBtn.Size = new System.Drawing.Size(6, 14);
            this.slideBtn.TabIndex = 11;
            this.slideBtn.Text = "opacityPictureBox1";
            this.slideBtn.MouseDown += new System.Windows.Forms.MouseEventHandler(this.slideBtn_MouseDown);
            this.slideBtn.MouseUp += new System.Windows.Forms.MouseEventHandler(this.slideBtn_MouseUp);
            // 
            // bottomMenuPanel
            // 
            this.bottomMenuPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.bottomMenuPanel.BackColor = System.Drawing.Color.Black;
            this.bottomMenuPanel.Controls.Add(this.downloadClickPanel);
            this.bottomMenuPanel.Controls.Add(this.clarityClickPanel);
            this.bottomMenuPanel.Controls.Add(this.episodesClickPanel);
            this.bottomMenuPanel.Controls.Add(this.sourcesClickPanel);
            this.bottomMenuPanel.Controls.Add(this.sourcesTopBorder);
            this.bottomMenuPanel.Controls.Add(this.segmentLabel);
            this.bottomMenuPanel.Controls.Add(this.downloadTopBorder);
            this.bottomMenuPanel.Controls.Add(this.clarityTopBorder);
            this.bottomMenuPanel.Controls.Add(this.currentSouceBtn);
            this.bottomMenuPanel.Controls.Add(this.episodesTopBorder);
            this.bottomMenuPanel.Controls.Add(this.otherTopBorder);
            this.bottomMenuPanel.Controls.Add(this.sourcesSelectPic);
            this.bottomMenuPanel.Controls.Add(this.episodesSeclectPic);
            this.bottomMenuPanel.Controls.Add(this.claritySelectPic);
            this.bottomMenuPanel.Controls.Add(this.separateLabel3);
            this.bottomMenuPanel.Controls.Add(this.separateLabel2);
            this.bottomMenuPanel.Controls.Add(this.separateLabel4);
            this.bottomMenuPanel.Controls.Add(this.downloadStatusLabel);
            this.bottomMenuPanel.Controls.Add(this.separateLabel1);
            this.bottomMenuPanel.Controls.Add(this.clarityLabelBtn);
            this.bottomMenuPanel.Controls.Add(this.episodesLabelBtn);
            this.bottomMenuPanel.Location = new System.Drawing.Point(0, 65);
            this.bottomMenuPanel.Name = "bottomMenuPanel";
            this.bottomMenuPanel.Size = new System.Drawing.Size(763, 38);
            this.bottomMenuPanel.TabIndex = 19;
            // 
            // downloadClickPanel
            // 
            this.downloadClickPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.downloadClickPanel.BorderColor = System.Drawing.Color.Empty;
            this.downloadClickPanel.Location = new System.Drawing.Point(692, 8);
            this.downloadClickPanel.Name = "downloadClickPanel";
            this.downloadClickPanel.Opacity = 0;
            this.downloadClickPanel.Size = new System.Drawing.Size(65, 25);
            this.downloadClickPanel.TabIndex = 40;
            this.downloadClickPanel.Text = "downloadClickPanel";
            this.downloadClickPanel.Click += new System.EventHandler(this.downloadBtn_Click);
            // 
            // clarityClickPanel
            // 
            this.clarityClickPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.clarityClickPanel.BorderColor = System.Drawing.Color.Empty;
            this.clarityClickPanel.Location = new System.Drawing.Point(594, 8);
            this.clarityClickPanel.Name = "clarityClickPanel";
            this.clarityClickPanel.Opacity = 0;
            this.clarityClickPanel.Size = new System.Drawing.Size(84, 25);
            this.clarityClickPanel.TabIndex = 39;
            this.clarityClickPanel.Text = "clarityClickPanel";
            this.clarityClickPanel.Click += new System.EventHandler(this.clarityLabelBtn_Click);
            // 
            // episodesClickPanel
            // 
            this.episodesClickPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.episodesClickPanel.BorderColor = System.Drawing.Color.Empty;
            this.episodesClickPanel.Location = new System.Drawing.Point(521, 8);
            this.episodesClickPanel.Name = "episodesClickPanel";
            this.episodesClickPanel.Opacity = 0;
            this.episodesClickPanel.Size = new System.Drawing.Size(59, 23);
            this.episodesClickPanel.TabIndex = 38;
            this.episodesClickPanel.Text = "episodesClickPanel";
            this.episodesClickPanel.Click += new System.EventHandler(this.episodesLabelBtn_Click);
            // 
            // sourcesClickPanel
            // 
            this.sourcesClickPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.sourcesClickPanel.BorderColor = System.Drawing.Color.Empty;
            this.sourcesClickPanel.Location = new System.Drawing.Point(384, 8);
            this.sourcesClickPanel.Name = "sourcesClickPanel";
            this.sourcesClickPanel.Opacity = 0;
            this.sourcesClickPanel.Size = new System.Drawing.Size(119, 23);
            this.sourcesClickPanel.TabIndex = 37;
            this.sourcesClickPanel.Text = "sourcesClickPanel";
            this.sourcesClickPanel.Click += new System.EventHandler(this.currentSouceBtn_Click);
            // 
            // sourcesTopBorder
            // 
            this.sourcesTopBorder.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.sourcesTopBorder.BackColor = System.Drawing.Color.FromArgb(26, 26, 26);
            this.sourcesTopBorder.Location = new System.Drawing.Point(377, 0);
            this.sourcesTopBorder.Name = "sourcesTopBorder";
            this.sourcesTopBorder.Size = new System.Drawing.Size(138, 2);
            this.sourcesTopBorder.TabIndex = 36;
            this.sourcesTopBorder.TabStop = false;
            // 
            // segmentLabel
            // 
            this.segmentLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.segmentLabel.AutoSize = true;
            this.segmentLabel.ForeColor = System.Drawing.SystemColors.ButtonShadow;
            this.segmentLabel.Location = new System.Drawing.Point(439, 15);
            this.segmentLabel.Name = "segmentLabel";
            this.segmentLabel.Size = new System.Drawing.Size(29, 12);
            this.segmentLabel.TabIndex = 15;
            this.segmentLabel.Text = "1/31";
            this.segmentLabel.Visible = false;
            // 
            // downloadTopBorder
            // 
            this.downloadTopBorder.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.downloadTopBorder.BackColor = System.Drawing.Color.FromArgb(26, 26, 26);
            this.downloadTopBorder.Location = new System.Drawing.Point(685, 0);
            this.downloadTopBorder.Name = "downloadTopBorder";
            this.downloadTopBorder.Size = new System.Drawing.Size(81, 2);
            this.downloadTopBorder.TabIndex = 35;
            this.downloadTopBorder.TabStop = false;
            // 
            // clarityTopBorder
            // 
            this.clarityTopBorder.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.clarityTopBorder.BackColor = System.Drawing.Color.FromArgb(26, 26, 26);
            this.clarityTopBorder.Location = new System.Drawing.Point(587, 0);
            this.clarityTopBorder.Name = "clarityTopBorder";
            this.clarityTopBorder.Size = new System.Drawing.Size(99, 2);
            this.clarityTopBorder.TabIndex = 34;
            this.clarityTopBorder.TabStop = false;
            // 
            // currentSouceBtn
            // 
            this.currentSouceBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.currentSouceBtn.BackgroundImage = global::WelneRix.Properties.Resources._default;
            this.currentSouceBtn.BorderColor = System.Drawing.Color.Empty;
            this.currentSouceBtn.Location = new System.Drawing.Point(395, 10);
            this.currentSouceBtn.Name = "currentSouceBtn";
            this.currentSouceBtn.Opacity = 0;
            this.currentSouceBtn.Size = new System.Drawing.Size(20, 20);
            this.currentSouceBtn.TabIndex = 18;
            this.currentSouceBtn.Text = "opacityPictureBox1";
            this.currentSouceBtn.Click += new System.EventHandler(this.currentSouceBtn_Click);
            // 
            // episodesTopBorder
            // 
            this.episodesTopBorder.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.episodesTopBorder.BackColor = System.Drawing.Color.FromArgb(26, 26, 26);
            this.episodesTopBorder.Location = new System.Drawing.Point(515, 0);
            this.episodesTopBorder.Name = "episodesTopBorder";
            this.episodesTopBorder.Size = new System.Drawing.Size(73, 2);
            this.episodesTopBorder.TabIndex = 33;
            this.episodesTopBorder.TabStop = false;
            // 
            // otherTopBorder
            // 
            this.otherTopBorder.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.otherTopBorder.BackColor = System.Drawing.Color.FromArgb(26, 26, 26);
            this.otherTopBorder.Location = new System.Drawing.Point(0, 0);
            this.otherTopBorder.Name = "otherTopBorder";
            this.otherTopBorder.Size = new System.Drawing.Size(377, 2);
            this.otherTopBorder.TabIndex = 32;
            this.otherTopBorder.TabStop = false;
            // 
            // sourcesSelectPic
            // 
            this.sourcesSelectPic.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.sourcesSelectPic.BackgroundImage = global::WelneRix.Properties.Resources.unselected;
            this.sourcesSelectPic.Location = new System.Drawing.Point(423, 15);
            this.sourcesSelectPic.Name = "sourcesSelectPic";
            this.sourcesSelectPic.Size = new System.Drawing.Size(10, 10);
            this.sourcesSelectPic.TabIndex = 31;
            this.sourcesSelectPic.TabStop = false;
            // 
            // episodesSeclectPic
            // 
            this.episodesSeclectPic.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.episodesSeclectPic.BackgroundImage = global::WelneRix.Properties.Resources.unselected;
            this.episodesSeclectPic.Location = new System.Drawing.Point(564, 15);
            this.episodesSeclectPic.Name = "episodesSeclectPic";
            this.episodesSeclectPic.Size = new System.Drawing.Size(10, 10);
            this.episodesSeclectPic.TabIndex = 30;
            this.episodesSeclectPic.TabStop = false;
            // 
            // claritySelectPic
            // 
            this.claritySelectPic.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.claritySelectPic.BackgroundImage = global::WelneRix.Properties.Resources.unselected;
            this.claritySelectPic.Location = new System.Drawing.Point(655, 15);
            this.claritySelectPic.Name = "claritySelectPic";
            this.claritySelectPic.Size = new System.Drawing.Size(10, 10);
            this.claritySelectPic.TabIndex = 29;
            this.claritySelectPic.TabStop = false;
            // 
            // separateLabel3
            // 
            this.separateLabel3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.separateLabel3.BackColor = System.Drawing.Color.FromArgb(26, 26, 26);
            this.separateLabel3.Location = new System.Drawing.Point(513, 0);
            this.separateLabel3.Name = "separateLabel3";
            this.separateLabel3.Size = new System.Drawing.Size(2, 38);
            this.separateLabel3.TabIndex = 28;
            this.separateLabel3.TabStop = false;
            // 
            // separateLabel2
            // 
            this.separateLabel2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.separateLabel2.BackColor = System.Drawing.Color.FromArgb(26, 26, 26);
            this.separateLabel2.Location = new System.Drawing.Point(586, 0);
            this.separateLabel2.Name = "separateLabel2";
            this.separateLabel2.Size = new System.Drawing.Size(2, 38);
            this.separateLabel2.TabIndex = 27;
            this.separateLabel2.TabStop = false;
            // 
            // separateLabel4
            // 
            this.separateLabel4.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.separateLabel4.BackColor = System.Drawing.Color.FromArgb(26, 26, 26);
            this.separateLabel4.Location = new System.Drawing.Point(376, 0);
            this.separateLabel4.Name = "separateLabel4";
            this.separateLabel4.Size = new System.Drawing.Size(2, 38);
            this.separateLabel4.TabIndex = 26;
            this.separateLabel4.TabStop = false;
            // 
            // downloadStatusLabel
            // 
            this.downloadStatusLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.downloadStatusLabel.Font = new System.Drawing.Font("SimSun", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.downloadStatusLabel.ForeColor = System.Drawing.Color.White;
            this.downloadStatusLabel.Location = new System.Drawing.Point(698, 12);
            this.downloadStatusLabel.Name = "downloadStatusLabel";
            this.downloadStatusLabel.Size = new System.Drawing.Size(52, 15);
            this.downloadStatusLabel.TabIndex = 20;
            this.downloadStatusLabel.Text = "下载";
            this.downloadStatusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.downloadStatusLabel.Click += new System.EventHandler(this.downloadBtn_Click);
            // 
            // separateLabel1
            // 
            this.separateLabel1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.separateLabel1.BackColor = System.Drawing.Color.FromArgb(26, 26, 26);
            this.separateLabel1.Location = new System.Drawing.Point(684, 0);
            this.separateLabel1.Name = "separateLabel1";
            this.separateLabel1.Size = new System.Drawing.Size(2, 38);
            this.separateLabel1.TabIndex = 25;
            this.separateLabel1.TabStop = false;
            // 
            // clarityLabelBtn
            // 
            this.clarityLabelBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.clarityLabelBtn.AutoSize = true;
            this.clarityLabelBtn.Font = new System.Drawing.Font("SimSun", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.clarityLabelBtn.ForeColor = System.Drawing.Color.White;
            this.clarityLabelBtn.Location = new System.Drawing.Point(604, 12);
            this.clarityLabelBtn.Name = "clarityLabelBtn";
            this.clarityLabelBtn.Size = new System.Drawing.Size(52, 15);
            this.clarityLabelBtn.TabIndex = 21;
            this.clarityLabelBtn.Text = "清晰度";
            this.clarityLabelBtn.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.clarityLabelBtn.Click += new System.EventHandler(this.clarityLabelBtn_Click);
            // 
            // episodesLabelBtn
            // 
            this.episodesLabelBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.episodesLabelBtn.AutoSize = true;
            this.episodesLabelBtn.Font = new System.Drawing.Font("SimSun", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.episodesLabelBtn.ForeColor = System.Drawing.Color.White;
            this.episodesLabelBtn.Location = new System.Drawing.Point(528, 12);
            this.episodesLabelBtn.Name = "episodesLabelBtn";
            this.episodesLabelBtn.Size = new System.Drawing.Size(37, 15);
            this.episodesLabelBtn.TabIndex = 22;
            this.episodesLabelBtn.Text = "选集";
            this.episodesLabelBtn.Click += new System.EventHandler(this.episodesLabelBtn_Click);
            // 
            // progressBar
            // 
            this.progressBar.BackColor = System.Drawing.Color.Gold;
            this.progressBar.Location = new System.Drawing.Point(60, 11);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(1, 3);
            this.progressBar.TabIndex = 10;
            this.progressBar.TabStop = false;
            // 
            // bufferBar
            // 
            this.bufferBar.BackColor = System.Drawing.Color.Khaki;
            this.bufferBar.Location = new System.Drawing.Point(60, 11);
            this.bufferBar.Name = "bufferBar";
            this.bufferBar.Size = new System.Drawing.Size(426, 3);
            this.bufferBar.TabIndex = 9;
            this.bufferBar.TabStop = false;
            this.bufferBar.Visible = false;
            // 
            // backgroundBar
            // 
            this.backgroundBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.backgroundBar.BackColor = System.Drawing.Color.DimGray;
            this.backgroundBar.Location = new System.Drawing.Point(60, 11);
            this.backgroundBar.Name = "backgroundBar";
            this.backgroundBar.Size = new System.Drawing.Size(646, 3);
            this.backgroundBar.TabIndex = 8;
            this.backgroundBar.TabStop = false;
            // 
            // nextBtn
            // 
            this.nextBtn.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.nextBtn.Image = global::WelneRix.Properties.Resources.btn_next;
            this.nextBtn.Location = new System.Drawing.Point(430, 23);
            this.nextBtn.Name = "nextBtn";
            this.nextBtn.Size = new System.Drawing.Size(47, 33);
            this.nextBtn.TabIndex = 7;
            this.nextBtn.TabStop = false;
            this.nextBtn.Click += new System.EventHandler(this.nextBtn_Click);
            this.nextBtn.MouseDown += new System.Windows.Forms.MouseEventHandler(this.btn_MouseDown);
            this.nextBtn.MouseUp += new System.Windows.Forms.MouseEventHandler(this.btn_MouseUp);
            // 
            // prevBtn
            // 
            this.prevBtn.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.prevBtn.Image = global::WelneRix.Properties.Resources.btn_prev;
            this.prevBtn.Location = new System.Drawing.Point(293, 23);
            this.prevBtn.Name = "prevBtn";
            this.prevBtn.Size = new System.Drawing.Size(47, 33);
            this.prevBtn.TabIndex = 6;
            this.prevBtn.TabStop = false;
            this.prevBtn.Click += new System.EventHandler(this.prevBtn_Click);
            this.prevBtn.MouseDown += new System.Windows.Forms.MouseEventHandler(this.btn_MouseDown);
            this.prevBtn.MouseUp += new System.Windows.Forms.MouseEventHandler(this.btn_MouseUp);
            // 
            // playBtn
            // 
            this.playBtn.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.playBtn.BackColor = System.Drawing.Color.Transparent;
            this.playBtn.Image = global::WelneRix.Properties.Resources.btn_pause;
            this.playBtn.Location = new System.Drawing.Point(361, 23);
            this.playBtn.Name = "playBtn";
            this.playBtn.Size = new System.Drawing.Size(48, 33);
            this.playBtn.TabIndex = 5;
            this.playBtn.TabStop = false;
            this.playBtn.Tag = "stop";
            this.playBtn.Click += new System.EventHandler(this.startBtn_Click);
            this.playBtn.MouseDown += new System.Windows.Forms.MouseEventHandler(this.btn_MouseDown);
            this.playBtn.MouseUp += new System.Windows.Forms.MouseEventHandler(this.btn_MouseUp);
            // 
            // currentTimeLabel
            // 
            this.currentTimeLabel.AutoSize = true;
            this.currentTimeLabel.BackColor = System.Drawing.Color.Transparent;
            this.currentTimeLabel.ForeColor = System.Drawing.SystemColors.ButtonShadow;
            this.currentTimeLabel.Location = new System.Drawing.Point(12, 7);
            this.currentTimeLabel.Name = "currentTimeLabel";
            this.currentTimeLabel.Size = new System.Drawing.Size(41, 12);
            this.currentTimeLabel.TabIndex = 3;
            this.currentTimeLabel.Text = "00：00";
            // 
            // durationLabel
            // 
            this.durationLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.durationLabel.AutoSize = true;
            this.durationLabel.BackColor = System.Drawing.Color.Transparent;
            this.durationLabel.ForeColor = System.Drawing.SystemColors.ButtonShadow;
            this.durationLabel.Location = new System.Drawing.Point(716, 7);
            this.durationLabel.Name = "durationLabel";
            this.durationLabel.Size = new System.Drawing.Size(41, 12);
            this.durationLabel.TabIndex = 4;
            this.durationLabel.Text = "00：00";
            // 
            // episodesPanel
            // 
            this.episodesPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.episodesPanel.BackColor = System.Drawing.Color.Black;
            this.episodesPanel.Controls.Add(this.episodesList);
            this.episodesPanel.Location = new System.Drawing.Point(513, 240);
            this.episodesPanel.Name = "episodesPanel";
            this.episodesPanel.Size = new System.Drawing.Size(140, 230);
            this.episodesPanel.TabIndex = 3;
            this.episodesPanel.Visible = false;
            this.episodesPanel.Paint += new System.Windows.Forms.PaintEventHandler(this.episodesPanel_Paint);
            // 
            // episodesList
            // 
            this.episodesList.BackColor = System.Drawing.Color.Black;
            this.episodesList.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.episodesList.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
            this.episodesList.ForeColor = System.Drawing.Color.White;
            this.episodesList.FormattingEnabled = true;
            this.episodesList.Location = new System.Drawing.Point(2, 2);
            this.episodesList.Name = "episodesList";
            this.episodesList.Size = new System.Drawing.Size(136, 213);
            this.episodesList.TabIndex = 0;
            this.episodesList.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.episodesList_DrawItem);
            this.episodesList.MeasureItem += new System.Windows.Forms.MeasureItemEventHandler(this.episodesList_MeasureItem);
            this.episodesList.SelectedIndexChanged += new System.EventHandler(this.episodesList_SelectedIndexChanged);
            // 
            // clarityPanel
            // 
            this.clarityPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.clarityPanel.BackColor = System.Drawing.Color.Black;
            this.clarityPanel.Controls.Add(this.fluentFirst);
            this.clarityPanel.Controls.Add(this.clarityFirst);
            this.clarityPanel.Location = new System.Drawing.Point(586, 392);
            this.clarityPanel.Name = "clarityPanel";
            this.clarityPanel.Size = new System.Drawing.Size(140, 78);
            this.clarityPanel.TabIndex = 6;
            this.clarityPanel.Visible = false;
            this.clarityPanel.Paint += new System.Windows.Forms.PaintEventHandler(this.clarityPanel_Paint);
            // 
            // fluentFirst
            // 
            this.fluentFirst.BackColor = System.Drawing.Color.FromArgb(26, 26, 26);
            this.fluentFirst.Font = new System.Drawing.Font("SimSun", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.fluentFirst.ForeColor = System.Drawing.Color.White;
            this.fluentFirst.Location = new System.Drawing.Point(2, 40);
            this.fluentFirst.Name = "fluentFirst";
            this.fluentFirst.Size = new System.Drawing.Size(136, 30);
            this.fluentFirst.TabIndex = 1;
            this.fluentFirst.Text = "流畅度优先";
            this.fluentFirst.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.fluentFirst.Click += new System.EventHandler(this.clarity_Click);
            // 
            // clarityFirst
            // 
            this.clarityFirst.BackColor = System.Drawing.Color.Black;
            this.clarityFirst.Font = new System.Drawing.Font("SimSun", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.clarityFirst.ForeColor = System.Drawing.Color.White;
            this.clarityFirst.Location = new System.Drawing.Point(2, 2);
            this.clarityFirst.Name = "clarityFirst";
            this.clarityFirst.Size = new System.Drawing.Size(136, 30);
            this.clarityFirst.TabIndex = 0;
            this.clarityFirst.Text = "清晰度优先";
            this.clarityFirst.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.clarityFirst.Click += new System.EventHandler(this.clarity_Click);
            // 
            // connectTitle
            // 
            this.connectTitle.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.connectTitle.BackColor = System.Drawing.Color.Black;
            this.connectTitle.Font = new System.Drawing.Font("SimSun", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.connectTitle.ForeColor = System.Drawing.Color.White;
            this.connectTitle.Location = new System.Drawing.Point(275, 240);
            this.connectTitle.Name = "connectTitle";
            this.connectTitle.Size = new System.Drawing.Size(228, 19);
            this.connectTitle.TabIndex = 7;
            this.connectTitle.Text = "加载视频信息";
            this.connectTitle.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // connectUrl
            // 
            this.connectUrl.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.connectUrl.BackColor = System.Drawing.Color.Black;
            this.connectUrl.ForeColor = System.Drawing.Color.White;
            this.connectUrl.Location = new System.Drawing.Point(180, 259);
            this.connectUrl.Name = "connectUrl";
            this.connectUrl.Size = new System.Drawing.Size(418, 19);
            this.connectUrl.TabIndex = 8;
            this.connectUrl.Text = "ConnectUrl";
            this.connectUrl.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.connectUrl.Visible = false;
            // 
            // sourcesPanel
            // 
            this.sourcesPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.sourcesPanel.BackColor = System.Drawing.Color.Black;
            this.sourcesPanel.Location = new System.Drawing.Point(376, 429);
            this.sourcesPanel.Name = "sourcesPanel";
            this.sourcesPanel.Size = new System.Drawing.Size(139, 42);
            this.sourcesPanel.TabIndex = 9;
            this.sourcesPanel.Visible = false;
            this.sourcesPanel.Paint += new System.Windows.Forms.PaintEventHandler(this.sourcesPanel_Paint);
            // 
            // adTimeLeftLabel
            // 
            this.adTimeLeftLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.adTimeLeftLabel.BackColor = System.Drawing.Color.FromArgb(45, 45, 45);
            this.adTimeLeftLabel.Font = new System.Drawing.Font("SimSun", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.adTimeLeftLabel.ForeColor = System.Drawing.Color.White;
            this.adTimeLeftLabel.Location = new System.Drawing.Point(720, 9);
            this.adTimeLeftLabel.Name = "adTimeLeftLabel";
            this.adTimeLeftLabel.Size = new System.Drawing.Size(30, 25);
            this.adTimeLeftLabel.TabIndex = 1;
            this.adTimeLeftLabel.Text = "0";
            this.adTimeLeftLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.adTimeLeftLabel.Visible = false;
            // 
            // skipBtn
            // 
            this.skipBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.skipBtn.BackColor = System.Drawing.Color.FromArgb(45, 45, 45);
            this.skipBtn.Font = new System.Drawing.Font("SimSun", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.skipBtn.ForeColor = System.Drawing.Color.White;
            this.skipBtn.Location = new System.Drawing.Point(650, 9);
            this.skipBtn.Name = "skipBtn";
            this.skipBtn.Size = new System.Drawing.Size(56, 25);
            this.skipBtn.TabIndex = 10;
            this.skipBtn.Text = "跳过";
            this.skipBtn.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.skipBtn.Visible = false;
            this.skipBtn.Click += new System.EventHandler(this.skipBtn_Click);
            // 
            // loading
            // 
            this.loading.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.loading.BackColor = System.Drawing.SystemColors.ControlText;
            this.loading.InnerCircleRadius = 8;
            this.loading.LineWidth = 3;
            this.loading.Location = new System.Drawing.Point(360, 186);
            this.loading.Name = "loading";
            this.loading.OutnerCircleRadius = 15;
            this.loading.Size = new System.Drawing.Size(50, 50);
            this.loading.Speed = 100;
            this.loading.SpokesMember = 12;
            this.loading.TabIndex = 5;
            this.loading.Text = "loading1";
            this.loading.ThemeColor = System.Drawing.Color.WhiteSmoke;
            // 
            // transParentPanel
            // 
            this.transParentPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.transParentPanel.BackColor = System.Drawing.Color.DarkSalmon;
            this.transParentPanel.BorderColor = System.Drawing.Color.Empty;
            this.transParentPanel.Location = new System.Drawing.Point(0, 0);
            this.transParentPanel.Name = "transParentPanel";
            this.transParentPanel.Opacity = 0;
            this.transParentPanel.Size = new System.Drawing.Size(763, 509);
            this.transParentPanel.TabIndex = 1;
            this.transParentPanel.Text = "opacityPanel1";
            this.transParentPanel.DoubleClick += new System.EventHandler(this.transParentPanel_DoubleClick);
            this.transParentPanel.Click += new System.EventHandler(this.transParentPanel_Click);
            // 
            // PlayForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(762, 506);
            this.Controls.Add(this.skipBtn);
            this.Controls.Add(this.adTimeLeftLabel);
            this.Controls.Add(this.sourcesPanel);
            this.Controls.Add(this.clarityPanel);
            this.Controls.Add(this.connectUrl);
            this.Controls.Add(this.connectTitle);
            this.Controls.Add(this.loading);
            this.Controls.Add(this.episodesPanel);
            this.Controls.Add(this.bottomPanel);
            this.Controls.Add(this.transParentPanel);
            this.Controls.Add(this.viewPanel);
            this.KeyPreview = true;
            this.MinimumSize = new System.Drawing.Size(770, 540);
            this.Name = "PlayForm";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "播放器";
            this.Shown += new System.EventHandler(this.PlayForm_Shown);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.PlayForm_FormClosed);
            this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.escape_KeyPress);
            this.Resize += new System.EventHandler(this.PlayForm_Resize);
            this.bottomPanel.ResumeLayout(false);
            this.bottomPanel.PerformLayout();
            this.bottomMenuPanel.ResumeLayout(false);
            this.bottomMenuPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.sourcesTopBorder)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.downloadTopBorder)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.clarityTopBorder)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.episodesTopBorder)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.otherTopBorder)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.sourcesSelectPic)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.episodesSeclectPic)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.claritySelectPic)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.separateLabel3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.separateLabel2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.separateLabel4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.separateLabel1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.progressBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.bufferBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.backgroundBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nextBtn)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.prevBtn)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.playBtn)).EndInit();
            this.episodesPanel.ResumeLayout(false);
            this.clarityPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
