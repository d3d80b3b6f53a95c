/*
 * Hosts the main window: a docked CefSharp WebView in webPanel, a channel menu of labels built
 * from JSON in channelPanel, and a search box that drives navigation. The constructor sets up
 * storage, CEF and the view, then builds the menu from the cached copy. A 300 ms timer waits for
 * an open form before starting upgrade checks and fetching a fresh menu. LoadUrl and
 * webView_PropertyChanged share urlThatWaitingForLoad so a URL requested before the browser is
 * ready is loaded once it is. The class is also the view's request and life-span handler, routing
 * bridge URLs to ViewRequest, serving some paths from local files and sending popups to an
 * external opener.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;
using System.Management;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.IO;
using System.Collections.Generic;
using System.Drawing;
using System.Timers;
using System.Linq;

using CefSharp;
using CefSharp.WinForms;
using System.Threading;

using com.truecolor.pc;

using WelneRix.models;

namespace WelneRix
{
	public partial class MainForm : Form, IRequestHandler, ILifeSpanHandler
	{
		/// <summary>
		/// Static, so every MainForm instance shares one instance of each form; configLabel_Click
		/// and feedbackLabel_Click create theirs lazily and reuse it after that.
		/// </summary>
		public static PlayForm playForm;
		public static AboutForm aboutForm;
		public static ConfigForm configForm;
		public static FeedbackForm feedbackForm;
		public static ProgressForm progressForm;

		/// <summary>
		/// Holds only the clickable "menu" labels, not "category" headings; label_Click walks it to
		/// reset highlights.
		/// </summary>
		List<Label> labelList;
		private models.Upgrade upgrade;
		/// <summary>
		/// Set by LoadUrl while the browser is not initialized; webView_PropertyChanged loads it
		/// and clears it, so only the latest pending URL survives.
		/// </summary>
		private string urlThatWaitingForLoad;

		protected WebView webView { get; set; }

		public MainForm()
		{
			InitializeComponent();
			Sqlite.init();

			upgrade = new Upgrade();
			this.upgrade.copyFilesToApplicationData();

			TCClick.Start("http://stats.example/api/upload.php",Client.Client_Source);

			var setting = new CefSharp.Settings()
			{
				CachePath = Util.ApplicationDataPath + "\\cache"
			};
			// CEF must be initialized before the WebView below is created; the cache goes under
			// the application data folder.
			CEF.Initialize(setting);

			BrowserSettings browserSettings = new BrowserSettings();
			webView = new WebView("about://blank", browserSettings);
			webView.Parent = webPanel;
			webView.Dock = DockStyle.Fill;
			webView.LoadCompleted += webView_LoadCompleted;
			webView.RequestHandler = this;
			webView.LifeSpanHandler = this;
			webView.PropertyChanged += webView_PropertyChanged;

			// Must run after webView exists, because loadMenu ends in LoadUrl, which reads
			// webView.IsBrowserInitialized.
			loadLocalMenu();
			checkMainFormLoadCompleted();
		}

		private void webView_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			
			if ("IsBrowserInitialized".Equals(e.PropertyName))
			{
				// Wait until later to load the url if the browser is not initialized
				if (webView.IsBrowserInitialized && !string.IsNullOrEmpty(urlThatWaitingForLoad))
				{
					webView.Load(urlThatWaitingForLoad);
					urlThatWaitingForLoad = null;
				}
				}
		}

		/// <summary>
		/// 加载地址，浏览器未初始化时延后加载
		/// </summary>
		private void LoadUrl(String url)
		{
			//if not initialized then load latter
			if (webView.IsBrowserInitialized)
			{
				// Clearing the pending URL stops a later initialization event from overriding this
				// newer load.
				urlThatWaitingForLoad = null;
				webView.Load(url);
			}
			else
			{
				urlThatWaitingForLoad = url;
			}
		}

		private void checkMainFormLoadCompleted()
		{
			// System.Timers.Timer raises Elapsed on a thread-pool thread, so the work is
			// marshalled to the UI thread with Invoke on the first open form. The timer stops on
			// the first tick that finds any open form, so the follow-up work runs once in the
			// usual case.
			System.Timers.Timer t = new System.Timers.Timer(300);
			t.Enabled = true;
			t.Elapsed += new ElapsedEventHandler((timerSender, timerEvent) =>
			{
				if (Application.OpenForms.Count > 0)
				{
					t.Stop();
					Form f = Application.OpenForms[0];
					f.Invoke(new MethodInvoker(() =>
					{
						doSomethingAfterLoadCompleted();
					}));
				}
			});
			t.AutoReset = true;
			t.Start();
		}

		private void doSomethingAfterLoadCompleted()
		{
			// Runs on the UI thread; the upgrade check reloads the page through
			// upgradeCompletedCallback when it completes.
			this.upgrade.doCheckVersion(upgradeCompletedCallback);

			ClientUpgrade clientUpgrade = new ClientUpgrade();
			clientUpgrade.CheckVersion(clientUpgradeCallback);

			WelneRix.elleria.ADCommon elleria = new WelneRix.elleria.ADCommon();
			elleria.loadSiteConfiguration();

			//get menu
			HttpRequest.DoGetAsync("http://menu.example/api/mac/menu.json", getMenuFromServer);
		}

		void MainForm_Shown(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Only stores the body when it parses as a JSON object; a non-object body fails the cast
		/// and, like any other error, is swallowed. The labels already built are not rebuilt here,
		/// so a new menu takes effect the next time loadLocalMenu runs.
		/// </summary>
		private void getMenuFromServer(HttpResponse response)
		{
			try
			{
				if(response!=null&&response.StatusCode == System.Net.HttpStatusCode.OK)
				{
					JObject jObj = (JObject)JsonConvert.DeserializeObject(response.Content);
					if (jObj != null)
					{
						Config.SetValue(Config.MAIN_FORM_MENU_KEY, response.Content);
					}
				}
			}
			catch (Exception e) 
			{
			}

		}

		private void loadLocalMenu()
		{
			// A null config value falls back to menu.txt in the current directory, and that
			// content is cached under the same key.
			string content = Config.GetValue(Config.MAIN_FORM_MENU_KEY);
			if (content == null)
			{
				string menuPath = System.IO.Directory.GetCurrentDirectory() + "\\menu.txt";
				content = Util.ReadFile(menuPath);
				Config.SetValue(Config.MAIN_FORM_MENU_KEY, content);
			}

			if (content != null)
			{
				loadMenu(content);
			}
		}

		private void loadMenu(string content)
		{
			// Categories sit at x=25, menu items at x=0 across the panel width; top accumulates
			// heights, e.g. a category at 0 (height 30) puts the next item at 30, and a menu item
			// there (height 25) puts the next at 55.
			int left = 25;
			JObject label = null;
			int top = 0;
			JArray jArr = new JArray();
			try
			{
				JObject jObj = (JObject)JsonConvert.DeserializeObject(content);
				jArr = (JArray)jObj["data"];
			}catch(Exception e){

				// Any parse or cast failure replaces the menu with this built-in list, which is
				// also written back to config so later starts use it.
				string menuStr = "{";
				menuStr += "\"status\":\"success\",";
				menuStr += "\"data\":[";
				menuStr += "{\"title\":\"频道列表\",\"type\":\"category\"},";
				menuStr += "{\"title\":\"电影\",\"type\":\"menu\",\"url\":\"#channel/movie\"},";
				menuStr += "{\"title\":\"电视剧\",\"type\":\"menu\",\"url\":\"#channel/tv\"},";
				menuStr += "{\"title\":\"动漫\",\"type\":\"menu\",\"url\":\"#channel/cartoon\"},";
				menuStr += "{\"title\":\"综艺\",\"type\":\"menu\",\"url\":\"#channel/variety\"},";
				menuStr += "{\"title\":\"体育\",\"type\":\"menu\",\"url\":\"#channel/sport\"},";
				menuStr += "{\"title\":\"游戏\",\"type\":\"menu\",\"url\":\"#channel/game\"},";
				menuStr += "{\"title\":\"音乐\",\"type\":\"menu\",\"url\":\"#channel/music\"},";
				menuStr += "{\"title\":\"科技\",\"type\":\"menu\",\"url\":\"#channel/tech\"},";
				menuStr += "{\"title\":\"我的千寻\",\"type\":\"category\"},";
				menuStr += "{\"title\":\"历史\",\"type\":\"menu\",\"url\":\"#histories\"},";
				menuStr += "{\"title\":\"缓存\",\"type\":\"menu\",\"url\":\"#downloads\"},";
				menuStr += "{\"title\":\"收藏\",\"type\":\"menu\",\"url\":\"#favorites\"}";
				menuStr += "]}";
				Config.SetValue(Config.MAIN_FORM_MENU_KEY, menuStr);

				JObject jObj = (JObject)JsonConvert.DeserializeObject(menuStr);
				jArr = (JArray)jObj["data"];

			}
			labelList = new List<Label>();
			for (int i = 0; i<jArr.Count; i++)
			{
				label = (JObject)jArr[i];
				var lb = new System.Windows.Forms.Label();
				//如果label为分类，则显示字体颜色与按钮不同
				lb.Text = Convert.ToString(label["title"]);
				lb.Name = Convert.ToString(label["title"]);
				lb.AutoSize = false;
				if (Convert.ToString(label["type"]) == "category")
				{
					lb.Height = 30;
					lb.Width = 90;
					lb.Location = new System.Drawing.Point(left, top);
					lb.TextAlign = ContentAlignment.MiddleLeft;
					lb.ForeColor = SystemColors.ControlDarkDark;
				}
				else
				{
					lb.Height = 25;
					lb.Width = channelPanel.Width;
					lb.Location = new System.Drawing.Point(0, top);
					lb.Tag = Convert.ToString(label["url"]);
					lb.TextAlign = ContentAlignment.MiddleCenter;
					lb.Click += new EventHandler(label_Click);
					labelList.Add(lb);
				}

				this.channelPanel.Controls.Add(lb);
				top = lb.Location.Y + lb.Height;
			}

			//默认选中第一个菜单项
			if (labelList != null)
			{
				// Highlights the first clickable item and loads its URL; with no menu items
				// nothing is selected or loaded.
				Label prelb = labelList.FirstOrDefault();
				if (prelb == null) return;
				prelb.BackColor = System.Drawing.Color.FromArgb(64, 64, 64);
				prelb.ForeColor = System.Drawing.Color.White;
				if (prelb.Tag == null) return;
				LoadUrl(Util.WEB_ROOT + (string)prelb.Tag);
			}

		}

		private void label_Click(object sender, EventArgs e)
		{
			//设置label点击时背景色变成黑
			Label clickedlb = (Label)sender;
			foreach (Label lb in labelList)
			{
				// Compares by Name, which is the title, so labels with the same title as the
				// clicked one keep their colours.
				if (lb.Name != clickedlb.Name)
				{
					lb.BackColor = SystemColors.Control;
					lb.ForeColor = SystemColors.ControlText;
				}
			}
			clickedlb.BackColor = System.Drawing.Color.FromArgb(64, 64, 64);
			clickedlb.ForeColor = System.Drawing.Color.White;

			string url = (string)clickedlb.Tag;
			// The downloads entry is rewritten before the prefix check, e.g. "#downloads" becomes
			// WEB_ROOT + "#pcdownloads"; any URL containing "http" is used as it is.
			if(url == "#downloads")
			{
				url = "#pcdownloads";
			}
			if (url.IndexOf("http") < 0)
			{
				url = Util.WEB_ROOT + url;
			}

			// Clicking the entry already shown does nothing.
			if (webView.Address == url)
			{
				return;
			}
			LoadUrl(url);

			if (url.IndexOf("downloads") >= 0)
			{
				webView.Reload();
			}
		}

		private void clientUpgradeCallback(JObject upgradeInfo)
		{
			// Invoke on the first open form creates and shows UpgradeForm on that form's UI
			// thread; with no open form the information is dropped.
			if(Application.OpenForms.Count>0){
				Form f = Application.OpenForms[0];
				f.Invoke(new MethodInvoker(() =>
				{
					UpgradeForm upgradeForm = new UpgradeForm(upgradeInfo);
					upgradeForm.Show();
				}));
			}
		}

		private void upgradeCompletedCallback()
		{
			if (webView.IsBrowserInitialized)
			{
				webView.Reload();
			}
		}

		private void mainForm_FormClosed(object sender, FormClosedEventArgs e)
		{
			// Kills every process with this name, which can include the current process itself.
			Process[] processes = Process.GetProcessesByName("WelneRix");
			foreach (Process p in processes)
			{
				p.Kill();
			}
		}

		#region 浏览器事件

		/// <summary>
		/// webview 加载完成
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="url"></param>
		void webView_LoadCompleted(object sender, EventArgs url)
		{
			//检查是否存在window.DEVICE变量，如果没有则注入
			JObject device = new JObject();
			device["version"] = models.Client.Client_Version;
			device["source"] = models.Client.Client_Source;
			device["udid"] = models.Client.Client_Uid;
			device["model"] = models.Client.Client_Device;
			device["brand"] = models.Client.Client_Brand;
			device["local"] = models.Client.Client_Local;
			device["os_version"] = models.Client.Client_Os;
			// The DEVICE object is injected only when the page has not defined window.DEVICE, so a
			// page value is never overwritten.
			string evaluateScript = "window.DEVICE=" + device.ToString(Formatting.None) + ";";
			string retWindowDevice = Convert.ToString(webView.EvaluateScript("typeof window.DEVICE"));
			if (retWindowDevice == "undefined")
			{
				webView.EvaluateScript(evaluateScript);
			}

			//检查webview是否有bridge，如果没有则注入
			string retBridge = Convert.ToString(webView.EvaluateScript("typeof WebViewJavascriptBridge == 'object'"));
			// EvaluateScript returns a boolean here, and Convert.ToString gives "True", so the
			// bridge script is injected only when it is missing.
			if (retBridge == "True")
			{
				return;
			}
			//WebView 没有javascript bridge 先注入 WebViewJavascriptBridge
			string filePath = System.Environment.CurrentDirectory;
			filePath += "\\WebViewJavascriptBridge.js.txt";
			string contentsOfFile = Util.ReadFile(filePath);

			webView.EvaluateScript(contentsOfFile);
		}
		#endregion

		#region 搜索
		private void searchMenu_Click(object sender, EventArgs e)
		{
			this.searchInputPanel.BringToFront();
			searchInputPanel.Visible = true;
			searchContent.Focus();
		}

		private void searchCancelBtn_Click(object sender, EventArgs e)
		{
			// The first click clears the text, a click on an empty box hides the panel.
			if (searchContent.Text == "")
			{
				searchInputPanel.Visible = false;
			}
			else
			{
				searchContent.Text = "";
			}
		}

		/// <summary>
		/// 按回车时进行搜索操作
		/// </summary>
		private void searchContent_KeyPress(object sender, KeyPressEventArgs e)
		{
			if (e.KeyChar == (char)Keys.Enter)
			{
				// Empty input is ignored and the key is left unhandled; otherwise the text is
				// appended to the search route.
				if(searchContent.Text=="") return;
				searchInputPanel.Visible = false;
				LoadUrl(Util.WEB_ROOT + "#search/" + searchContent.Text);

				e.Handled = true;
			}
		}
		#endregion 搜索

		#region 配置与反馈
		//设置配置
		private void configLabel_Click(object sender, EventArgs e)
		{
			if (configForm == null)
			{
				configForm = new ConfigForm();
			}
			configForm.Show();
			configForm.BringToFront();
		}

		//意见反馈
		private void feedbackLabel_Click(object sender, EventArgs e)
		{
			if (feedbackForm == null)
			{
				feedbackForm = new FeedbackForm();
			}
			feedbackForm.Show();
			feedbackForm.BringToFront();
		}
		#endregion

		#region 接口方法

		public bool GetAuthCredentials(IWebBrowser browser, bool isProxy, string host, int port, string realm, string scheme, ref string username, ref string password)
		{
			return false;
		}

		public bool GetDownloadHandler(IWebBrowser browser, string mimeType, string fileName, long contentLength, ref IDownloadHandler handler)
		{
			return false;
		}

		public bool OnBeforeBrowse(IWebBrowser browser, IRequest request, NavigationType navigationType, bool isRedirect)
		{
			string url = request.Url.Trim();

			// Bridge URLs never navigate: the queue message makes the page's queued calls get
			// fetched and handled by ViewRequest, and every other bridge URL is simply stopped by
			// returning true.
			if (url.StartsWith("wvjbscheme"))
			{
				//HandleJSCallMessage, _fetchQueue
				if (url.IndexOf("__WVJB_QUEUE_MESSAGE__") >= 0)
				{
					string retQueueMessage = Convert.ToString(webView.EvaluateScript("WebViewJavascriptBridge._fetchQueue();"));
					ViewRequest viewRequest = new ViewRequest();
					viewRequest.handleFetchQueue(retQueueMessage, webView);
					return true;
				}
				else
				{
					return true;
				}
			}

			return false;
		}

		public bool OnBeforeResourceLoad(IWebBrowser browser, IRequestResponse requestResponse)
		{
			try
			{
				// Only AbsolutePath is matched, so a query string or host does not affect the
				// lookup, e.g. a request for /a/b.js?x=1 is looked up as "/a/b.js".
				Uri u = new Uri(requestResponse.Request.Url);
				string path = u.AbsolutePath;
				//请求该资源被覆盖
				if (Util.LocalFiles.ContainsKey(path))
				{
					//使用本地文件加载请求
					string filePath = Util.ApplicationDataPath + @"\src" + Util.LocalFiles[path];  
					// A mapped path with no file on disk falls through to the normal network load.
					if (!File.Exists(filePath))
					{
						return false;
					}
					// The whole file is read into memory and served as "text/html" whatever its
					// extension.
					MemoryStream ms = new MemoryStream();
					FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read);
					byte[] data = new byte[fs.Length];
					fs.Read(data, 0, (int)fs.Length);
					ms.Write(data, 0, (int)fs.Length);
					fs.Close();
					ms.Position = 0;
					requestResponse.RespondWith(ms, "text/html");
				}
			}
			catch (Exception e)
			{
				return false;
			}
			return false;
		}

		public void OnResourceResponse(IWebBrowser browser, string url, int status, string statusText, string mimeType, WebHeaderCollection headers)
		{

		}
		#endregion

		public void OnBeforeClose(IWebBrowser browser)
		{

		}

		/// <summary>
		/// Absolute http and https popups are opened through Util.OpenUrl; returning true for every
		/// URL means no popup browser window is created.
		/// </summary>
		public bool OnBeforePopup(IWebBrowser browser, string url, ref int x, ref int y, ref int width, ref int height)
		{
			Uri target;
			if (Uri.TryCreate(url, UriKind.Absolute, out target)
				&& (target.Scheme == Uri.UriSchemeHttp || target.Scheme == Uri.UriSchemeHttps))
			{
				ProcessStartInfo info = new ProcessStartInfo(target.AbsoluteUri);
				Util.OpenUrl(info.FileName, info);
			}
			return true;
		}

	}
}
