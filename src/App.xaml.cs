using System.Windows;

namespace pelbeTo
{
	/// <summary>
	/// Interaction logic for App.xaml
	/// </summary>
	public partial class App : Application
	{
		#region Overrides
		protected override void OnStartup (StartupEventArgs e)
		{
			DevKit.About.AboutWindowController.Shared.Acknowledgements = pelbeTo.Properties.Resources.Acknowledgements;
			base.OnStartup (e);
		}

		protected override void OnExit (ExitEventArgs e)
		{
			try {
				pelbeTo.Properties.Settings.Default.FirstLaunch = false;
				pelbeTo.Properties.Settings.Default.Save ();
			} catch {
			}
			base.OnExit (e);
		}
		#endregion
	}
}
