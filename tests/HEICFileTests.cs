using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ImageMagick;
using Xunit;

namespace pelbeTo.Tests
{
	public class HEICFileTests : IDisposable
	{
		readonly string target = Directory.CreateTempSubdirectory ().FullName;

		public void Dispose ()
		{
			Directory.Delete (target, true);
		}

		#region Jobs
		[Fact]
		public async Task PhotoToJPEGKeepsSizeAndEXIF ()
		{
			Assert.Equal ("completed", await Convert (target, Defaults (), false, "photo.heic"));
			using (var image = new MagickImage (Path.Combine (target, "photo.jpg"))) {
				Assert.Equal (MagickFormat.Jpeg, image.Format);
				Assert.Equal ((64u, 48u), (image.Width, image.Height));
				Assert.Equal ("HEIC Converter", image.GetExifProfile ()?.GetValue (ExifTag.Artist)?.Value);
			}
		}

		[Fact]
		public async Task PhotoToPNGAtHalfSizeDropsEXIF ()
		{
			var parameters = Defaults ();
			parameters.imageFormat = (HEICFile.HEICImageOutputFormat)1;
			parameters.imageDownscale = 0.5f;
			parameters.keepExif = false;
			Assert.Equal ("completed", await Convert (target, parameters, false, "photo.heic"));
			using (var image = new MagickImage (Path.Combine (target, "photo.png"))) {
				Assert.Equal (MagickFormat.Png, image.Format);
				Assert.Equal ((32u, 24u), (image.Width, image.Height));
				Assert.Null (image.GetExifProfile ());
			}
		}

		[Fact]
		public async Task VideoToMP4IsH264AtDownscaledSize ()
		{
			var parameters = Defaults ();
			parameters.videoDownscale = 0.5f;
			Assert.Equal ("completed", await Convert (target, parameters, false, "video.mov"));
			var probe = Process.Start (new ProcessStartInfo ("ffprobe", "-v error -show_entries stream=codec_name,width,height -of csv=p=0 " + Path.Combine (target, "video.mp4")) { RedirectStandardOutput = true });
			Assert.Equal ("h264,32,24\naac", probe.StandardOutput.ReadToEnd ().Trim ());

			// Into its own folder and container, named another way, the video is refused and kept
			var copy = Path.Combine (target, "video.mov");
			File.Copy (Sample ("video.mov"), copy);
			parameters.videoFormat = HEICFile.HEICVideoOutputFormat.MOV;
			Assert.StartsWith ("failed", await Convert (Path.Combine (target, "."), parameters, false, copy));
			Assert.Equal (HEICType.Video, new HEICFile (copy).Type);
		}
		#endregion

		#region Recognition and errors
		[Fact]
		public void RecognisesPhotosAndHEVCVideosOnly ()
		{
			Assert.True (new [] { ".HEIC", ".heif", ".MOV", ".mp4" }.All (HEICFile.IsCompatibleExtension));
			Assert.False (HEICFile.IsCompatibleExtension (".jpg"));
			Assert.Equal (HEICType.Image, new HEICFile (Sample ("photo.heic")).Type);
			Assert.Equal (HEICType.Video, new HEICFile (Sample ("video.mov")).Type);
			Assert.Equal (HEICType.None, new HEICFile (Sample ("h264.mov")).Type);

			var jpeg = Path.Combine (target, "jpeg.heic");
			using (var image = new MagickImage (MagickColors.White, 8, 8)) {
				image.Write (jpeg, MagickFormat.Jpeg);
			}
			Assert.Equal (HEICType.None, new HEICFile (jpeg).Type);

			var unreadable = Path.Combine (target, "unreadable.heic");
			File.WriteAllText (unreadable, "not a photo");
			Assert.ThrowsAny<Exception> (() => new HEICFile (unreadable));
		}

		[Fact]
		public async Task MissingTargetFolderFailsNamingTheFile ()
		{
			var result = await Convert (Path.Combine (target, "missing"), Defaults (), false, "video.mov");
			Assert.StartsWith ("failed", result);
			Assert.Contains ("video.mov", result);
		}

		[Fact]
		public async Task CancelStopsTheRunAndLeavesNoFile ()
		{
			SynchronizationContext.SetSynchronizationContext (null);
			Assert.Equal ("cancelled", await Convert (target, Defaults (), true, "video.mov", "photo.heic"));
			Assert.Empty (Directory.GetFiles (target));
		}
		#endregion

		#region Helpers
		static string Sample (string name)
		{
			return Path.Combine (AppContext.BaseDirectory, "data", name);
		}

		// The window's parameters with the default settings
		static HEICFile.HEICConversionParams Defaults ()
		{
			HEICFile.HEICConversionParams parameters;
			parameters.imageFormat = (HEICFile.HEICImageOutputFormat)0;
			parameters.keepExif = true;
			parameters.imageQuality = 90;
			parameters.imageDownscale = 1;
			parameters.videoFormat = (HEICFile.HEICVideoOutputFormat)(1 - 0);
			parameters.videoQuality = 60;
			parameters.videoDownscale = 1;
			return parameters;
		}

		// Converts the samples and waits for the run to end: "completed", "cancelled" or "failed: " and the message
		static async Task<string> Convert (string targetPath, HEICFile.HEICConversionParams parameters, bool cancel, params string [] names)
		{
			var result = new TaskCompletionSource<string> (TaskCreationOptions.RunContinuationsAsynchronously);
			var files = names.Select (name => new HEICFile (Sample (name))).ToList ();
			HEICFile.ConvertFiles (files, targetPath, parameters, (double progress, string message) => {
				if (cancel) {
					HEICFile.CancelConverters ();
				}
			}, () => result.TrySetResult ("cancelled"), (string error) => result.TrySetResult ("failed: " + error), (bool success) => result.TrySetResult (success ? "completed" : "not completed"));
			return await result.Task.WaitAsync (TimeSpan.FromMinutes (2));
		}
		#endregion
	}
}
