/*
 * Main window of a WPF converter that collects files, converts them and saves the user's choices
 * to application settings. Files arrive by drag and drop, an open-file dialog or a folder dialog;
 * AddFiles scans them on a background task and adds them to the bound Files collection on the UI
 * thread. Convert asks for a destination folder, builds a parameter struct from the settings and
 * hands the list to HEICFile.ConvertFiles, whose four callbacks drive progress, cancel, error and
 * success. Most dependency properties write their new value back to the settings, and LoadPromo
 * replaces the default promo image in the background.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Microsoft.Win32;
using DevKit;
using About = DevKit.About;
using Tracking = DevKit.Tracking;
using Updates = DevKit.Updates;

namespace pelbeTo
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow : Window
	{
		#region Constructors
		/// <summary>
		/// Builds the collection and its view, wires the window events, loads the saved settings,
		/// sets up or removes the update menu, and starts the promo download.
		/// </summary>
		public MainWindow ()
		{
			Files = new ObservableCollection<HEICFile> ();
			// CollectionView is the default view of the collection made on the line above and is
			// not rebuilt here if Files is later replaced.
			CollectionView = CollectionViewSource.GetDefaultView(Files);

			// Subscribed before InitializeComponent, which raises Initialized, so the handler
			// runs. The banner is hidden when a file named cydaTra.exe sits next to the running
			// assembly; any error leaves the banner visible.
			Initialized += delegate (object o, EventArgs a) {
				try {
					var currentAssembly = System.Reflection.Assembly.GetExecutingAssembly ();
					if (currentAssembly != null) {
						var currentLocation = currentAssembly.Location;
						if (currentLocation != null && currentLocation.Length > 0 && File.Exists (System.IO.Path.Combine (System.IO.Path.GetDirectoryName (currentLocation), "cydaTra.exe"))) {
							BannerVisibility = Visibility.Collapsed;
						}
					}
				} catch {
				}
			};

			// The named menu items used further down exist only after this call.
			InitializeComponent ();

			AllowDrop = true;

			Drop += delegate (object o, DragEventArgs a) {
				string [] files = null;
				// Only file-system drops are used; other data leaves files null and the drop only
				// clears the Dragging flag.
				if (a.Data.GetDataPresent (DataFormats.FileDrop)) {
					files = a.Data.GetData (DataFormats.FileDrop, true) as string [];
				} 

				if (files != null && files.Length > 0) {
					AddFiles (new List<string> (files));
				}

				// Reset after every drop, because DragLeave is not raised when the drop completes.
				Dragging = false;
			};

			DragEnter += delegate (object o, DragEventArgs a) { Dragging = true; };
			DragLeave += delegate (object o, DragEventArgs a) { Dragging = false; };

			// Get settings
			ImageFormat = Properties.Settings.Default.ImageFormat;
			// Each assignment runs the property's change callback only when the saved value
			// differs from the registered default; that callback writes the same value back and
			// saves it.
			ImageQuality = Properties.Settings.Default.ImageQuality;
			ImageDownscale = Properties.Settings.Default.ImageDownscale;
			KeepEXIF = Properties.Settings.Default.KeepEXIF;
			VideoFormat = Properties.Settings.Default.VideoFormat;
			VideoQuality = Properties.Settings.Default.VideoQuality;
			VideoDownscale = Properties.Settings.Default.VideoDownscale;
			TargetPath = Properties.Settings.Default.TargetPath;

			// Closing
			Closed += delegate (object o, EventArgs a) {
				// Closing the main window ends the whole application.
				App.Current.Shutdown ();
			};

			// Automatic Updates
			if (Updates.Updater.ShouldSelfUpdate ()) {
				// Self-update is configured only when the updater allows it; otherwise the three
				// update menu entries are removed from their parent menu.
				Updates.Updater.Shared.Setup ("https://downloads.heicapp.example/appcast.xml");
				Updates.Updater.Shared.InstallerArguments = "/SP- /silent /noicons";
				// On first launch the updater does not check automatically, even if the saved
				// setting says it should.
				if (Properties.Settings.Default.FirstLaunch) {
					Updates.Updater.Shared.AutomaticallyCheckForUpdates = false;
				} else {
					Updates.Updater.Shared.AutomaticallyCheckForUpdates = Properties.Settings.Default.AutomaticallyCheckForUpdate;
				}

				// The toggle shown in the menu still reflects the saved setting, including on
				// first launch.
				this.AutomaticallyCheckForUpdates = Properties.Settings.Default.AutomaticallyCheckForUpdate;
			} else {
				// The Parent check guards the cast, because Items.Remove needs the parent
				// MenuItem.
				if (_CheckForUpdatesSeparator.Parent is MenuItem) {
					((MenuItem)_CheckForUpdatesSeparator.Parent).Items.Remove (_CheckForUpdatesSeparator);
				}
				if (_CheckForUpdatesMenuItem.Parent is MenuItem) {
					((MenuItem)_CheckForUpdatesMenuItem.Parent).Items.Remove (_CheckForUpdatesMenuItem);
				}
				if (_CheckForUpdatesAutomaticallyMenuItem.Parent is MenuItem) {
					((MenuItem)_CheckForUpdatesAutomaticallyMenuItem.Parent).Items.Remove (_CheckForUpdatesAutomaticallyMenuItem);
				}
			}

			// Promo
			try {
				PromoURL = "https://www.heicapp.example?utm_source=heic-converter&utm_medium=app";
				// A default image and link are set first, so the banner has content if LoadPromo
				// fails or finds nothing.
				PromoImage = new System.Windows.Media.Imaging.BitmapImage (new Uri ("pack://application:,,,/cydaTra Converter/images/DefaultPromo.png"));
				LoadPromo ();
			} catch { }
		}
		#endregion

		#region Callbacks
		private void ShowAboutWindow (Object sender, RoutedEventArgs e)
		{
			Tracking.Event.Track ("Show About Window");
			About.AboutWindowController.Shared.Show ();
		}

		private void OpenFiles (Object sender, RoutedEventArgs e)
		{
			OpenFileDialog dialog = new OpenFileDialog ();
			dialog.CheckFileExists = false;
			dialog.CheckPathExists = true;
			dialog.Multiselect = true;
			var result = dialog.ShowDialog ();
			if (result == true) {
				AddFiles (new List<string> (dialog.FileNames));
			}
		}

		private void OpenDirectory (Object sender, RoutedEventArgs e)
		{
			using (var dialog = new System.Windows.Forms.FolderBrowserDialog ()) {
				var result = dialog.ShowDialog ();
				if (result == System.Windows.Forms.DialogResult.OK) {
					AddFiles (new List<string> (new string [] { dialog.SelectedPath }));
				}
			}
		}

		private void CheckForUpdates (Object sender, RoutedEventArgs e)
		{
			// The updater is asked for updates only when the package reports the automatic update
			// method; otherwise the menu command does nothing.
			if (DesktopBridgePackage.UpdateMethod == DesktopBridgePackage.UpdateMethods.Automatic) {
				Updates.Updater.Shared.CheckForUpdates ();
			}
		}

		private void ToggleAutoUpdate (Object sender, RoutedEventArgs e)
		{
			// Flipping the property runs its change callback, which writes the new value to the
			// settings.
			AutomaticallyCheckForUpdates = !AutomaticallyCheckForUpdates;
		}

		private void Quit (Object sender, RoutedEventArgs e)
		{
			Close ();
		}

		private void Cancel (Object sender, RoutedEventArgs e)
		{
			// Stops running conversions; the cancel callback passed in Convert then clears
			// Converting.
			HEICFile.CancelConverters();
		}

		/// <summary>
		/// Asks for a destination, rejects a folder that holds any listed file, builds the
		/// parameters and starts the conversion; progress and outcome arrive through the callbacks
		/// passed to ConvertFiles.
		/// </summary>
		private void Convert (Object sender, RoutedEventArgs e)
		{
			using (var dialog = new System.Windows.Forms.FolderBrowserDialog()) {
			    // The dialog opens at the last folder used.
			    dialog.SelectedPath = TargetPath;
                
				var result = dialog.ShowDialog();
				if (result != System.Windows.Forms.DialogResult.OK) {
					return;
				}
                
				// A cancelled dialog or a missing folder returns before Converting is set, so the
				// UI never enters the converting state.
				if (dialog.SelectedPath == null || !Directory.Exists(dialog.SelectedPath)) {
					return;
				}
				
				Converting = true;
                foreach (var file in Files) {
                    // Ordinal string equality against each file's parent FullName; any match
                    // resets Converting and aborts before anything is converted.
                    var dir = Directory.GetParent(file.Path).FullName;
                    if (dialog.SelectedPath == dir) {
                        Converting = false;
                        var alert = new Alert("Invalid Destination Folder", "Please select a destination folder that does not contain any of the files to convert.", AlertButtonText: "OK", SecondAlertButtonText: null);
                        alert.Show(this);
                        return;
                    }
                }
                
				String outputFormatString;
				DateTime prev;
				// Only the PNG choice is reported as PNG; every other format value is reported as
				// JPEG.
				if (ImageFormat == (int)HEICFile.HEICImageOutputFormat.PNG) {
					outputFormatString = "PNG";
				} else {
					outputFormatString = "JPEG";
				}
				Tracking.Event.Track ("Convert Files", new Dictionary<string, string> () { { "Count", Files.Count.ToString () }, { "Format", outputFormatString } });
				// Starting from year one makes the first progress message always pass the 250 ms
				// check below.
				prev = new DateTime (0);

				// The local is used without new, so it is a struct, and every field must be
				// assigned before the call or compilation fails.
				HEICFile.HEICConversionParams parameters;
				parameters.imageFormat = (HEICFile.HEICImageOutputFormat)ImageFormat;
				parameters.keepExif = Properties.Settings.Default.KeepEXIF;
				parameters.imageQuality = (UInt32)Properties.Settings.Default.ImageQuality;
				parameters.imageDownscale = Properties.Settings.Default.ImageDownscale;
				// The stored index is inverted: a saved 0 becomes enum value 1 and a saved 1
				// becomes 0.
				parameters.videoFormat = (HEICFile.HEICVideoOutputFormat)(1 - VideoFormat);
				parameters.videoQuality = (UInt32)Properties.Settings.Default.VideoQuality;
				parameters.videoDownscale = Properties.Settings.Default.VideoDownscale;
				
				// Setting TargetPath already saves through its callback; the explicit save below
				// also covers the case where the value did not change.
				TargetPath = dialog.SelectedPath;
				try {
					Properties.Settings.Default.TargetPath = dialog.SelectedPath;
					Properties.Settings.Default.Save ();
				} catch {
				}
				// Progress is applied on every call, but the message only when more than 250 ms
				// have passed since the last one shown, e.g. calls at 0, 100 and 300 ms show the
				// first and third messages.
				HEICFile.ConvertFiles(Files.ToList(), dialog.SelectedPath, parameters, (double progress, string message) => {
					this.ConversionProgress = progress;
					var current = DateTime.Now;
					if ((current - prev).TotalMilliseconds > 250) {
						this.ConversionMessage = message;
						prev = current;
					}
				}, () => {
					// Cancel callback: records the event and leaves the file list as it was.
					Tracking.Event.Track ("Convert Cancel", new Dictionary<string, string> () { { "Count", Files.Count.ToString () }, { "Format", outputFormatString } });
					Converting = false;
				}, (string error) => {
					// Failure
					Tracking.Event.Track ("Convert Error", new Dictionary<string, string> () { { "Count", Files.Count.ToString () }, { "Format", outputFormatString } });
					// Error callback: the list is kept so the user can retry, and the error text
					// is shown as is.
					Converting = false;
					var alert = new Alert ("Conversion Failed", error, AlertButtonText: "OK", SecondAlertButtonText: null);
					alert.Show (this);
				}, (bool success) => {
					// Success
					if (success) {
						// Only a true result clears the list and ends the converting state; the
						// second alert button opens the destination folder.
						Tracking.Event.Track ("Convert Success", new Dictionary<string, string> () { { "Count", Files.Count.ToString () }, { "Format", outputFormatString } });
						var alert = new Alert("Conversion Successfull", "All your files were successfully converted.", AlertButtonText: "OK", SecondAlertButtonText: "Show Files");
						alert.Show(this, (Alert.Result result) => {
							if (result == Alert.Result.SecondButton) {
								System.Diagnostics.Process.Start(dialog.SelectedPath);
							}
						});
						Files.Clear();
						Converting = false;
					}
				});
			}
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// Scans the given paths on a background task; folders are walked recursively, and only
		/// files with a compatible extension whose detected Type is not None are kept.
		/// </summary>
		private void AddFiles (List<string> paths)
		{
			if (paths == null || paths.Count == 0) {
				return;
			}

			// Loading stays true until the dispatcher callback below resets it.
			Loading = true;

			new System.Threading.Tasks.Task(() => {
				var filesToAdd = new List<HEICFile>();
				bool error = false;
				foreach (var path in paths) {

					// A path that is neither an existing folder nor an existing file is skipped
					// without setting error.
					if (Directory.Exists(path)) {
						foreach (var file in GetReadableFiles(path, ref error)) {
							try {
								if (HEICFile.IsCompatibleExtension(System.IO.Path.GetExtension(file))) {
									var f = new HEICFile(file);
									// A file with a matching extension but no recognized type is
									// dropped silently; only exceptions set error.
									if (f.Type != HEICType.None) {
										filesToAdd.Add(f);
									}
								}
							} catch {
								error = true;
							}
						}
					} else if (File.Exists(path)) {
						try {
							if (HEICFile.IsCompatibleExtension(System.IO.Path.GetExtension(path))) {
								var f = new HEICFile(path);
								if (f.Type != HEICType.None) {
									filesToAdd.Add(f);
								}
							}
						} catch {
							error = true;
						}
					}
				}
				
				// The count covers accepted files only, e.g. 5 paths with 2 unreadable report 3.
				Tracking.Event.Track ("Add Files", new Dictionary<string, string> () { { "Count", filesToAdd.Count.ToString () } });

				// Files is bound to the UI, so it is changed on the dispatcher thread, and all
				// files are added in one pass after the scan ends.
				this.Dispatcher.Invoke(() => {
					Loading = false;
					foreach (var file in filesToAdd) {
						Files.Add(file);
					}
					// One warning covers every failure in the batch, including unreadable folders.
					if (error) {
						var alert = new Alert("Warning", "Some files were not recognized as valid HEIC files.", AlertButtonText: "OK", SecondAlertButtonText: null);
						alert.Show(this, (Alert.Result result) => {

						});
					}
				});
			}).Start();
		}

		// The files of a folder and its subfolders; a folder that can't be read is left out and sets error
		private static List<string> GetReadableFiles (string path, ref bool error)
		{
			// Nested folders add their files after the files of this folder, so the order is depth
			// first.
			var files = new List<string> ();
			try {
				files.AddRange (Directory.GetFiles (path));
				foreach (var directory in Directory.GetDirectories (path)) {
					files.AddRange (GetReadableFiles (directory, ref error));
				}
			} catch {
				// If GetDirectories fails after GetFiles succeeded, the files already found here
				// are still returned.
				error = true;
			}
			return files;
		}
		#endregion

		#region Dependency Properties
		/// <summary>
		/// Converting and Loading are set only from this class and have no change callback.
		/// </summary>
		static readonly DependencyProperty ConvertingProperty = DependencyProperty.Register("Converting", typeof(Boolean), typeof(MainWindow),
			new PropertyMetadata(false));
		public bool Converting {
			get { return (bool)GetValue(ConvertingProperty); }
			private set { SetValue(ConvertingProperty, value); }
		}
		static readonly DependencyProperty LoadingProperty = DependencyProperty.Register("Loading", typeof(Boolean), typeof(MainWindow),
			new PropertyMetadata(false));
		public bool Loading {
			get { return (bool)GetValue(LoadingProperty); }
			private set { SetValue(LoadingProperty, value); }
		}
		/// <summary>
		/// Persisted properties share one pattern: the change callback copies the value into the
		/// settings and saves, swallowing any failure so a settings error never reaches the UI.
		/// </summary>
		static readonly DependencyProperty ImageFormatProperty = DependencyProperty.Register("ImageFormat", typeof(int), typeof(MainWindow),
			new PropertyMetadata(0, delegate (DependencyObject o, DependencyPropertyChangedEventArgs e) {
				try {
					Properties.Settings.Default.ImageFormat = (int)e.NewValue;
					Properties.Settings.Default.Save ();
				} catch {
				}
			}));
		public int ImageFormat {
			get { return (int)GetValue(ImageFormatProperty); }
			private set { SetValue(ImageFormatProperty, value); }
		}
		static readonly DependencyProperty VideoFormatProperty = DependencyProperty.Register("VideoFormat", typeof(int), typeof(MainWindow),
			new PropertyMetadata(0, delegate (DependencyObject o, DependencyPropertyChangedEventArgs e) {
				try {
					Properties.Settings.Default.VideoFormat = (int)e.NewValue;
					Properties.Settings.Default.Save ();
				} catch {
				}
			}));
		public int VideoFormat {
			get { return (int)GetValue(VideoFormatProperty); }
			private set { SetValue(VideoFormatProperty, value); }
		}
		static readonly DependencyProperty KeepEXIFProperty = DependencyProperty.Register("KeepEXIF", typeof(bool), typeof(MainWindow),
			new PropertyMetadata(false, delegate (DependencyObject o, DependencyPropertyChangedEventArgs e) {
				try {
					Properties.Settings.Default.KeepEXIF = (bool)e.NewValue;
					Properties.Settings.Default.Save ();
				} catch {
				}
			}));
		public bool KeepEXIF {
			get { return (bool)GetValue(KeepEXIFProperty); }
			private set { SetValue(KeepEXIFProperty, value); }
		}
		static readonly DependencyProperty ImageQualityProperty = DependencyProperty.Register("ImageQuality", typeof(int), typeof(MainWindow),
			new PropertyMetadata(0, delegate (DependencyObject o, DependencyPropertyChangedEventArgs e) {
				try {
					Properties.Settings.Default.ImageQuality = (int)e.NewValue;
					Properties.Settings.Default.Save ();
				} catch {
				}
			}));
		public int ImageQuality {
			get { return (int)GetValue(ImageQualityProperty); }
			private set { SetValue(ImageQualityProperty, value); }
		}
		/// <summary>
		/// Downscale factors default to 1.0, and their type must match the float settings because
		/// the callback casts to float.
		/// </summary>
		static readonly DependencyProperty ImageDownscaleProperty = DependencyProperty.Register("ImageDownscale", typeof(float), typeof(MainWindow),
			new PropertyMetadata(1.0f, delegate (DependencyObject o, DependencyPropertyChangedEventArgs e) {
				try {
					Properties.Settings.Default.ImageDownscale = (float)e.NewValue;
					Properties.Settings.Default.Save ();
				} catch {
				}
			}));
		public float ImageDownscale {
			get { return (float)GetValue(ImageDownscaleProperty); }
			private set { SetValue(ImageDownscaleProperty, value); }
		}
		static readonly DependencyProperty VideoDownscaleProperty = DependencyProperty.Register("VideoDownscale", typeof(float), typeof(MainWindow),
			new PropertyMetadata(1.0f, delegate (DependencyObject o, DependencyPropertyChangedEventArgs e) {
				try {
					Properties.Settings.Default.VideoDownscale = (float)e.NewValue;
					Properties.Settings.Default.Save ();
				} catch {
				}
			}));
		public float VideoDownscale {
			get { return (float)GetValue(VideoDownscaleProperty); }
			private set { SetValue(VideoDownscaleProperty, value); }
		}
		static readonly DependencyProperty TargetPathProperty = DependencyProperty.Register("TargetPath", typeof(string), typeof(MainWindow),
			new PropertyMetadata("", delegate (DependencyObject o, DependencyPropertyChangedEventArgs e) {
				try {
					Properties.Settings.Default.TargetPath = (string)e.NewValue;
					Properties.Settings.Default.Save ();
				} catch {
				}
			}));
		public string TargetPath {
			get { return (string)GetValue(TargetPathProperty); }
			private set { SetValue(TargetPathProperty, value); }
		}
		static readonly DependencyProperty VideoQualityProperty = DependencyProperty.Register("VideoQuality", typeof(int), typeof(MainWindow),
			new PropertyMetadata(0, delegate (DependencyObject o, DependencyPropertyChangedEventArgs e) {
				try {
					Properties.Settings.Default.VideoQuality = (int)e.NewValue;
					Properties.Settings.Default.Save ();
				} catch {
				}
			}));
		public int VideoQuality {
			get { return (int)GetValue(VideoQualityProperty); }
			private set { SetValue(VideoQualityProperty, value); }
		}
		static readonly DependencyProperty DraggingProperty = DependencyProperty.Register("Dragging", typeof(Boolean), typeof(MainWindow),
			new PropertyMetadata(false));
		public bool Dragging { 
			get { return (bool)GetValue (DraggingProperty); }
			private set { SetValue (DraggingProperty, value); }
		}
		/// <summary>
		/// Files and CollectionView are public and settable; both are filled once in the
		/// constructor.
		/// </summary>
		public static readonly DependencyProperty FilesProperty = DependencyProperty.Register("Files", typeof(ObservableCollection<HEICFile>), typeof(MainWindow), 
			new PropertyMetadata(null));
		public ObservableCollection<HEICFile> Files {
			get { return GetValue (FilesProperty) as ObservableCollection<HEICFile>; }
			set { SetValue (FilesProperty, value); }
		}
		public static readonly DependencyProperty CollectionViewProperty = DependencyProperty.Register("CollectionView", typeof(ICollectionView), typeof(MainWindow),
			new PropertyMetadata(null));
		public ICollectionView CollectionView {
			get { return GetValue(CollectionViewProperty) as ICollectionView; }
			set { SetValue(CollectionViewProperty, value); }
		}
		public static readonly DependencyProperty ConversionProgressProperty = DependencyProperty.Register("ConversionProgress", typeof(double), typeof(MainWindow),
			new PropertyMetadata(0.0));
		public double ConversionProgress {
			get { return (double)GetValue(ConversionProgressProperty); }
			set { SetValue(ConversionProgressProperty, value); }
		}
		public static readonly DependencyProperty ConversionMessageProperty = DependencyProperty.Register("ConversionMessage", typeof(string), typeof(MainWindow),
			new PropertyMetadata(""));
		public string ConversionMessage {
			get { return GetValue(ConversionMessageProperty) as string; }
			set { SetValue(ConversionMessageProperty, value); }
		}
		/// <summary>
		/// Unlike the other persisted properties, this callback only updates the settings value and
		/// does not call Save.
		/// </summary>
		public static readonly DependencyProperty AutomaticallyCheckForUpdatesProperty = DependencyProperty.Register("AutomaticallyCheckForUpdates", typeof(bool), typeof(MainWindow),
			new PropertyMetadata(false, delegate (DependencyObject o, DependencyPropertyChangedEventArgs e) {
				Properties.Settings.Default.AutomaticallyCheckForUpdate = (bool)e.NewValue;
			}));
		public bool AutomaticallyCheckForUpdates {
			get { return (bool)GetValue(AutomaticallyCheckForUpdatesProperty); }
			set { SetValue(AutomaticallyCheckForUpdatesProperty, value); }
		}
		/// <summary>
		/// Collapsed by the Initialized handler when cydaTra.exe is found next to the assembly.
		/// </summary>
		public static readonly DependencyProperty BannerVisibilityProperty = DependencyProperty.Register("BannerVisibility", typeof(Visibility), typeof(MainWindow),
	        new PropertyMetadata(Visibility.Visible));
		public Visibility BannerVisibility {
			get { return (Visibility)GetValue(BannerVisibilityProperty); }
			set { SetValue(BannerVisibilityProperty, value); }
		}
		public static readonly DependencyProperty PromoImageProperty = DependencyProperty.Register("PromoImage", typeof(System.Windows.Media.ImageSource), typeof(MainWindow),
			new PropertyMetadata(null));
		public System.Windows.Media.ImageSource PromoImage {
			get { return GetValue(PromoImageProperty) as System.Windows.Media.ImageSource; }
			set { SetValue(PromoImageProperty, value); }
		}
		#endregion
		#region Promo
		/// <summary>
		/// Starts as the default link and changes only together with a downloaded promo image.
		/// </summary>
		string PromoURL { get; set; }

		private void OpenPromo (Object sender, RoutedEventArgs e)
		{
			Tracking.Event.Track ("About cydaTra");
			URL.Open (PromoURL);
		}

		/// <summary>
		/// Fetches a promo description and its image on a background task; any failure, including a
		/// missing imageURL or url node that makes InnerText throw, keeps the default promo.
		/// </summary>
		private void LoadPromo ()
		{
			new System.Threading.Tasks.Task (() => {
				try {
					var document = new System.Xml.XmlDocument ();
					// With no resolver, external DTDs and entities referenced by the downloaded
					// XML are not fetched.
					document.XmlResolver = null;
					document.Load ("https://downloads.heicapp.example/promos/converter.xml");

					if (document == null || document.SelectSingleNode ("//promo") == null) {
						return;
					}
					var imageURL = document.SelectSingleNode ("//imageURL").InnerText;
					var url = document.SelectSingleNode ("//url").InnerText;
					// Empty values leave the defaults in place.
					if (imageURL == null || url == null || imageURL.Length == 0 || url.Length == 0) {
						return;
					}

					using (var wc = new WebClient ()) {
						var bytes = wc.DownloadData (imageURL);
						if (bytes == null || bytes.Length == 0) {
							return;
						}

						using (var stream = new MemoryStream (bytes)) {
							stream.Position = 0;
							var bitmapImage = new System.Windows.Media.Imaging.BitmapImage ();
							bitmapImage.BeginInit ();
							bitmapImage.StreamSource = stream;
							// OnLoad reads the whole stream during EndInit, so disposing the
							// stream afterwards does not affect the image.
							bitmapImage.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
							bitmapImage.EndInit ();
							// A frozen bitmap can be used from the UI thread even though it was
							// made on this task's thread.
							bitmapImage.Freeze ();
							// Image and link are swapped together on the UI thread, so the banner
							// never shows a new image with the old link.
							this.Dispatcher.BeginInvoke (new Action (() => {
								PromoImage = bitmapImage;
								PromoURL = url;
							}));
						}
					}
				} catch { }
			}).Start ();
		}
		#endregion
	}
}
