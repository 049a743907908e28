// Stand-in for DevKit's Store-package check: this build is never a Store package, so it updates itself.
namespace DevKit
{
	public static class DesktopBridgePackage
	{
		public enum UpdateMethods { Automatic }

		public static UpdateMethods UpdateMethod {
			get { return UpdateMethods.Automatic; }
		}
	}
}
