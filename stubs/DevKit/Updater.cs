// Stand-in for DevKit's updater: reads an appcast (RSS items whose enclosure carries url and sparkle:version),
// compares the newest version with the entry assembly's, and offers to download and start its installer.
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Xml;

namespace DevKit.Updates
{
	public class Updater
	{
		const string SparkleNamespace = "http://www.andymatuschak.org/xml-namespaces/sparkle";

		#region Properties
		public static Updater Shared { get; } = new Updater ();

		public string InstallerArguments { get; set; }

		string AppcastURL { get; set; }

		bool automaticallyCheckForUpdates;
		public bool AutomaticallyCheckForUpdates {
			get { return automaticallyCheckForUpdates; }
			set {
				automaticallyCheckForUpdates = value;
				if (value && AppcastURL != null) {
					Check (false);
				}
			}
		}
		#endregion

		#region Public Methods
		public static bool ShouldSelfUpdate ()
		{
			return DesktopBridgePackage.UpdateMethod == DesktopBridgePackage.UpdateMethods.Automatic;
		}

		public void Setup (string appcastURL)
		{
			AppcastURL = appcastURL;
		}

		public void CheckForUpdates ()
		{
			Check (true);
		}
		#endregion

		#region Private Methods
		void Check (bool userInitiated)
		{
			var dispatcher = Application.Current.Dispatcher;
			Task.Run (() => {
				try {
					var document = new XmlDocument ();
					document.XmlResolver = null;
					document.Load (AppcastURL);
					Version newest = null;
					string url = null;
					foreach (XmlElement enclosure in document.SelectNodes ("//item/enclosure")) {
						var version = Version.Parse (enclosure.GetAttribute ("version", SparkleNamespace));
						if (newest == null || version > newest) {
							newest = version;
							url = enclosure.GetAttribute ("url");
						}
					}
					var current = Assembly.GetEntryAssembly ().GetName ().Version;
					dispatcher.BeginInvoke (new Action (() => {
						if (newest != null && newest > current) {
							var alert = new Alert ("Update Available", "Version " + newest + " is available (you have " + current + "). Install it now?", AlertButtonText: "Install", SecondAlertButtonText: "Later");
							alert.Show (Application.Current.MainWindow, (Alert.Result result) => {
								if (result == Alert.Result.FirstButton) {
									Install (url);
								}
							});
						} else if (userInitiated) {
							new Alert ("No Update Available", "You are running the newest version (" + current + ").", AlertButtonText: "OK", SecondAlertButtonText: null).Show (Application.Current.MainWindow);
						}
					}));
				} catch (Exception e) {
					if (userInitiated) {
						Fail (dispatcher, e);
					}
				}
			});
		}

		void Install (string url)
		{
			var dispatcher = Application.Current.Dispatcher;
			Task.Run (() => {
				try {
					var path = Path.Combine (Path.GetTempPath (), Path.GetFileName (new Uri (url).LocalPath));
					using (var client = new WebClient ()) {
						client.DownloadFile (url, path);
					}
					Process.Start (path, InstallerArguments);
					dispatcher.BeginInvoke (new Action (() => Application.Current.Shutdown ()));
				} catch (Exception e) {
					Fail (dispatcher, e);
				}
			});
		}

		static void Fail (System.Windows.Threading.Dispatcher dispatcher, Exception e)
		{
			dispatcher.BeginInvoke (new Action (() => {
				new Alert ("Update Failed", "The update could not be completed: " + e.Message, AlertButtonText: "OK", SecondAlertButtonText: null).Show (Application.Current.MainWindow);
			}));
		}
		#endregion
	}
}
