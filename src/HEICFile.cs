using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using ImageMagick;

namespace pelbeTo
{
	public enum HEICType { None, Image, Video }

	/// <summary>
	/// A HEIC photo or HEVC video, and its conversion to JPEG, PNG or H.264
	/// </summary>
	public class HEICFile
	{
		public enum HEICImageOutputFormat { JPEG, PNG }
		public enum HEICVideoOutputFormat { MOV, MP4 }

		public struct HEICConversionParams
		{
			public HEICImageOutputFormat imageFormat;
			public bool keepExif;
			public UInt32 imageQuality;
			public float imageDownscale;
			public HEICVideoOutputFormat videoFormat;
			public UInt32 videoQuality;
			public float videoDownscale;
		}

		#region Constructors
		public HEICFile (string path)
		{
			Path = path;
			if (IsImageExtension (System.IO.Path.GetExtension (path))) {
				var format = new MagickImageInfo (path).Format;
				Type = format == MagickFormat.Heic || format == MagickFormat.Heif ? HEICType.Image : HEICType.None;
			} else {
				var codec = Run ("ffprobe", "-v error -select_streams v:0 -show_entries stream=codec_name -of csv=p=0 " + Quote (path));
				Type = codec.Trim () == "hevc" ? HEICType.Video : HEICType.None;
			}
		}
		#endregion

		#region Properties
		public string Path { get; }
		public HEICType Type { get; }

		static readonly object converterLock = new object ();
		static Process converter;
		static bool cancelling;
		#endregion

		#region Public Methods
		public static bool IsCompatibleExtension (string extension)
		{
			extension = extension.ToLowerInvariant ();
			return IsImageExtension (extension) || extension == ".mov" || extension == ".mp4";
		}

		public static void ConvertFiles (List<HEICFile> files, string targetPath, HEICConversionParams parameters, Action<double, string> progress, Action cancelled, Action<string> failed, Action<bool> completed)
		{
			var context = SynchronizationContext.Current;
			Action<Action> post = (Action callback) => {
				if (context != null) {
					context.Post (state => callback (), null);
				} else {
					callback ();
				}
			};
			lock (converterLock) {
				cancelling = false;
			}

			Task.Run (() => {
				for (int i = 0; i < files.Count; i++) {
					var file = files [i];
					var name = System.IO.Path.GetFileName (file.Path);
					var fraction = (double)i / files.Count;
					post (() => progress (fraction, "Converting " + name + "..."));
					if (IsCancelled ()) {
						post (cancelled);
						return;
					}

					var output = System.IO.Path.Combine (targetPath, System.IO.Path.GetFileNameWithoutExtension (file.Path));
					try {
						if (file.Type == HEICType.Image) {
							output += parameters.imageFormat == HEICImageOutputFormat.PNG ? ".png" : ".jpg";
							ConvertImage (file.Path, output, parameters);
						} else {
							output += parameters.videoFormat == HEICVideoOutputFormat.MOV ? ".mov" : ".mp4";
							if (files.Exists (f => string.Equals (System.IO.Path.GetFullPath (f.Path), System.IO.Path.GetFullPath (output), StringComparison.OrdinalIgnoreCase))) {
								post (() => failed ("Could not convert " + name + ": it would replace a file to convert"));
								return;
							}
							ConvertVideo (file.Path, output, parameters);
						}
					} catch (Exception e) {
						if (!IsCancelled ()) {
							post (() => failed ("Could not convert " + name + ": " + e.Message));
							return;
						}
					}
					if (IsCancelled ()) {
						File.Delete (output);
						post (cancelled);
						return;
					}
				}
				post (() => progress (1, "Done"));
				post (() => completed (true));
			});
		}

		public static void CancelConverters ()
		{
			lock (converterLock) {
				cancelling = true;
				try {
					converter?.Kill ();
				} catch {
				}
			}
		}
		#endregion

		#region Private Methods
		static bool IsImageExtension (string extension)
		{
			extension = extension.ToLowerInvariant ();
			return extension == ".heic" || extension == ".heif";
		}

		static bool IsCancelled ()
		{
			lock (converterLock) {
				return cancelling;
			}
		}

		static void ConvertImage (string path, string output, HEICConversionParams parameters)
		{
			using (var image = new MagickImage (path)) {
				if (parameters.imageDownscale < 1) {
					image.Resize (new Percentage (parameters.imageDownscale * 100));
				}
				if (!parameters.keepExif) {
					image.RemoveProfile ("exif");
				}
				image.Quality = parameters.imageQuality;
				image.Write (output, parameters.imageFormat == HEICImageOutputFormat.PNG ? MagickFormat.Png : MagickFormat.Jpeg);
			}
		}

		static void ConvertVideo (string path, string output, HEICConversionParams parameters)
		{
			var crf = Math.Round (51 * (100 - (int)parameters.videoQuality) / 100.0);
			var scale = parameters.videoDownscale.ToString (CultureInfo.InvariantCulture);
			Run ("ffmpeg", "-nostdin -y -v error -i " + Quote (path) + " -c:v libx264 -crf " + crf + " -vf scale=trunc(iw*" + scale + "/2)*2:trunc(ih*" + scale + "/2)*2 -c:a aac " + Quote (output));
		}

		// Runs a tool to its end and returns what it printed; throws with what it said when it fails
		static string Run (string tool, string arguments)
		{
			var info = new ProcessStartInfo (tool, arguments) { UseShellExecute = false, CreateNoWindow = true, RedirectStandardOutput = true, RedirectStandardError = true };
			using (var process = new Process { StartInfo = info }) {
				lock (converterLock) {
					if (tool == "ffmpeg") {
						converter = process;
					}
					process.Start ();
				}
				var error = process.StandardError.ReadToEndAsync ();
				var output = process.StandardOutput.ReadToEnd ();
				process.WaitForExit ();
				lock (converterLock) {
					if (converter == process) {
						converter = null;
					}
				}
				if (process.ExitCode != 0) {
					throw new IOException (error.Result.Trim ());
				}
				return output;
			}
		}

		static string Quote (string path)
		{
			return "\"" + path + "\"";
		}
		#endregion
	}
}
