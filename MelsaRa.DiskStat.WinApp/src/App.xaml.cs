/*
 * Starts the WPF application: it loads configuration, turns on logging if enabled, and checks the
 * .NET version. It then makes sure only one instance runs, applies command-line options and
 * culture, and asks portable installs to accept the EULA before showing a splash screen and the
 * main window. Each failed startup check logs a reason and calls SafeShutdown, which releases the
 * single-instance guard before shutting down. Unhandled dispatcher exceptions are logged and shown
 * in a message box. Exit logs a message and tears down the logger.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using MelsaRa.DiskStat.LibEngine.Configuration;
using MelsaRa.DiskStat.WinApp.Dialogs;
using MelsaRa.DiskStat.WinApp.Helpers;
using MelsaRa.DiskStat.WinApp.Main;
using MelsaRa.DiskStat.WinApp.Properties;
using MelsaRa.DiskStat.WinApp.Support;
using MelsaRa.Shared.Lib.Base.Config;
using MelsaRa.Shared.Lib.Base.Logging;
using MelsaRa.Shared.Lib.Base.Support;
using MelsaRa.Shared.Lib.UI.Support;
using MelsaRa.License.ClientLib.Crypto;
using MelsaRa.DiskStat.FileSystem;
using Logging = MelsaRa.Shared.Lib.Base.Logging.Internals;

namespace MelsaRa.DiskStat.WinApp
{
	/// <summary>
	/// Interaction logic for App.xaml
	/// </summary>
	public partial class App : System.Windows.Application
	{
		public MainWindow wnd;
		/// <summary>
		/// Guard keyed by AppConfig.SingleInstanceGuid; SafeShutdown releases it before any
		/// shutdown.
		/// </summary>
		readonly SingleInstance SingleInstance = new SingleInstance(AppConfig.SingleInstanceGuid);
		/// <summary>
		/// Kept so Restart can relaunch the process with the same command-line arguments.
		/// </summary>
		private string[] Args;
		/// <summary>
		/// Static so other code can close the splash once the main window is ready.
		/// </summary>
		public static SplashScreen StaticSplash;

		private void ShowSplashScreen()
		{
			StaticSplash = new SplashScreen(((HighDPI.IsHighDPI) ? @"Resources/splash-big.png" : @"Resources/splash.png"));
			// autoClose is false and topMost is true, so the splash stays until CloseSplashScreen
			// is called.
			StaticSplash.Show(false, true);
		}

		public void CloseSplashScreen()
		{
			// A zero TimeSpan closes the splash at once without fading; the null check covers
			// startups that ended before the splash was shown.
			StaticSplash?.Close(new TimeSpan());
		}

		private void Application_Startup(object sender, StartupEventArgs e)
		{
			CryptoClient.PK = "<RSA_KEY_PLACEHOLDER>";

			if (!AppConfig.Init())
			{
				// The logger is only created after configuration loads, so this message is written
				// only if a logger already exists.
				Logging.Log?.Info("Application configuration failed to initialize: application will be shut down");
				SafeShutdown();
				return;
			}

			if (AppConfig.UserSettings.LogEnabled)
			{
				Logging.Log = new Log();
				Logging.Log?.Initialize(AppConfig.LoggingFilenamePath, "OODSUI", AppConfig.UserSettings.LogLevel, false, false, true);
			}

			if (!NetVersion.CheckDotNetVersion(NetVersion.ReleaseVersion.DotNet48orLater))
			{
				Logging.Log?.Error(".NET Version is too low: application will be shut down");
				SafeShutdown();
				return;
			}

			// Registered after the early checks, so failures before this point are not reported
			// through the message box.
			Dispatcher.UnhandledException += OnDispatcherUnhandledException;

			// handle startup with another instance running
			if (!SingleInstance.IsFirstInstanceOfApplication(true))
			{
				Logging.Log?.Info("Another instance of this application is running: this instance will be shut down");
				SafeShutdown();
				return;
			}

			// look for commandline parameters
			AppStartUI asUI = new AppStartUI();
			asUI.ParseParameters(e.Args);
			Args = e.Args;
			AppConfig.StartInBackground = asUI.Param.StartInBackground;
			FileSystem.Config.DatabasePath = AppConfig.StartupPath;

			// language settings
			UICulture.SetCurrentCulture((!string.IsNullOrEmpty(asUI.Param.LangCode)) ? asUI.Param.LangCode : AppConfig.LanguageCulture);

			// Only portable installs ask for the EULA here.
			if (PortableApp.IsPortable && !EULA_Init())
			{
				Logging.Log?.Error("EULA was rejected: application will be shut down");
				SafeShutdown();
				return;
			}

			ShowSplashScreen();

			Logging.Log?.Info(global::MelsaRa.DiskStat.WinApp.Properties.Resources.Log_AppStart, Product.VersionString);

			// now for the MainWindow
			wnd = new MainWindow();
			wnd.Show();
		}

		private void OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
		{
			var msg = string.Format(global::MelsaRa.DiskStat.WinApp.Properties.Resources.Main_UnhandledException, e.Exception.Message, e.Exception.HResult,
				e.Exception.GetType(), e.Exception.StackTrace, Product.VersionStringComplete, SystemInfo.ProductName, SystemInfo.Build);
			Logging.Log?.Error(msg, e.Exception);
			var capt = $"{Product.ProductName} {Product.VersionStringComplete}";
			MessageBox.Show(msg, capt, MessageBoxButton.OK, MessageBoxImage.Error);
		}

		protected override void OnExit(ExitEventArgs e)
		{
			try
			{
				Logging.Log?.Info(global::MelsaRa.DiskStat.WinApp.Properties.Resources.Log_AppExits, "Contoso DiskStat", Product.VersionString);
				Logging.Log?.DeInitialize();
#pragma warning disable RECS0022
			}
			catch
			{
				// Logging may not be available on exit, so catch errors and ignore
			}
#pragma warning restore RECS0022
			base.OnExit(e);
		}

		public void SafeShutdown()
		{
			SingleInstance.DeInitialize();
			Shutdown();
		}

		public void Restart()
		{
			ProcessStart.StartApp(false, Args);
		}

		static bool EULA_Init()
		{
			if (AppConfig.Settings.EULAWasAcceptedByUser)
			{
				return true;
			}

			// The dialog is the first window, so closing it would otherwise end the application;
			// explicit shutdown keeps it alive until the result is known.
			Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;
			var dlg = new EULADialog(false);
			bool? ret = dlg.ShowDialog();
			const bool positiveAccept = true;
			// ShowDialog returns false or null when the dialog is declined or closed, so only true
			// counts as acceptance.
			if (ret == positiveAccept)
			{
				// Restored only on acceptance; after a rejection the caller ends the app through
				// SafeShutdown.
				Current.ShutdownMode = ShutdownMode.OnMainWindowClose;
				AppConfig.Settings.EULAWasAcceptedByUser = true;
				AppConfig.Save(true);
				return true;
			}

			return false;
		}
	}

	public static class ApplicationEx
	{
		public static void DoEvents(this System.Windows.Application app)
		{
			// do nothing if the app is not defined
			app?.Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate { }));
		}
	} // class
} // ns
