/*
 * Keeps the mesh monitor to one running copy per user, and brings the existing window forward when
 * the app is launched again. On startup it creates a global and a per-user named mutex. If another
 * process of the same user already holds the per-user one, it asks that process over .NET Remoting
 * IPC to bring its main window to the front, then exits. Otherwise it reads the command-line
 * switches, loads theme and language resources, publishes an IpcMessage on a per-user IPC port,
 * checks the license and shows the main window. OnExit releases the channel and both mutexes.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Microsoft.Win32;
using Garlatix.Landerex;
using Garlatix.MeshMonitor.Properties;
using System.IO;
using System.Security.Principal;
using System.Security.AccessControl;
using System.CodeDom.Compiler;
using System.ComponentModel.Design;
using System.Windows.Markup;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Remoting.Channels;
using System.Runtime.Serialization.Formatters;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using Rectangle = System.Windows.Shapes.Rectangle;

namespace Garlatix.MeshMonitor {
	/// <summary>
	/// App.xaml の相互作用ロジック
	/// </summary>
	public partial class App : System.Windows.Application {
		/// <summary>
		/// ユニークなプロセスを確認するための名称を取得
		/// </summary>
		private const string uniqueName = @"Global\GARLATIX_AMC_MESH_MONITOR";
		/// <summary>
		/// OnStartup appends the user name to this name. The result names both the per-user mutex
		/// and the IPC port, which lets a second instance find the first.
		/// </summary>
		private const string localName = @"Local\GARLATIX_AMC_MESH_MONITOR";

		/// <summary>
		/// Used only for the -D switch, and placed under the system drive root.
		/// </summary>
		private const string debugPath = @"garlatix\AMC Manager\Plugins\Mesh Monitor";
		private const string debugFile = @"MeshMonitor.txt";

		public static string AssemblyName { get; } =
			Assembly.GetExecutingAssembly().GetName().Name;

		public static string Title { get; } = Garlatix.MeshMonitor.Properties.Resources.Title_Application;

		/// <summary>
		/// Both mutexes are held for the life of the process and closed in OnExit.
		/// </summary>
		static System.Threading.Mutex _mutex;
		static System.Threading.Mutex _localMutex;

		/// <summary>
		/// Set only in the instance that registers the server channel, so OnExit unregisters it
		/// only there.
		/// </summary>
		IpcServerChannel _serverChannel;

		[DllImport("user32.dll")]
		private static extern bool SetForegroundWindow(IntPtr hWnd);

		[DllImport("user32.dll")]
		private static extern bool ShowWindowAsync(IntPtr hWnd, int nCmdShow);

		/// <summary>
		/// 最小化(アイコン化)されているかどうかを判定する
		/// </summary>
		/// <param name="hWnd">ウィンドウハンドル</param>
		/// <returns>true:最小化(アイコン化)されている / false:最小化(アイコン化)されていない</returns>
		[DllImport("user32.dll")]
		[return: MarshalAs(UnmanagedType.Bool)]
		private static extern bool IsIconic(IntPtr hWnd);

		/// <summary>hWnd で示されたウィンドウの作成者 (スレッド) の ID を返す。</summary>
		[DllImport("user32.dll")]
		private static extern int GetWindowThreadProcessId(IntPtr hWnd, IntPtr ProcessId);

		/// <summary>
		/// ForegroundWindowの情報が格納される
		/// </summary>
		[DllImport("user32.dll")]
		private static extern IntPtr GetForegroundWindow();

		/// <summary>
		/// ねんごろにしたいスレッドを結婚させ独立可能な 1 つのスレッドにする
		/// </summary>
		/// <param name="idAttach">ねんごろにしたいスレッドのID(呼び出し元)</param>
		/// <param name="idAttachTo">ねんごろにしたいスレッドのID(呼び出し先)</param>
		/// <param name="fAttach">動作(true:ねんごろにする/false:ねんごろを解除する)</param>
		/// <returns>成功かどうか</returns>
		[DllImport("user32.dll")]
		private static extern bool AttachThreadInput(int idAttach, int idAttachTo, bool fAttach);
		/// <summary>
		/// Passing 9 to ShowWindowAsync restores a minimized window.
		/// </summary>
		private const int SW_RESTORE = 9;
		/// <summary>
		/// Attaches the window's input thread to the thread that owns the current foreground
		/// window, so that SetForegroundWindow can take focus from it, and detaches right after so
		/// the two threads stop sharing input state.
		/// </summary>
		public static void WakeupWindow(IntPtr hWnd) {
			if (IsIconic(hWnd))
				ShowWindowAsync(hWnd, SW_RESTORE);   // ウィンドウを元のサイズに戻す
			// With IntPtr.Zero as the second argument, only the thread ID is returned and the
			// process ID is not written.
			int nForeThread = GetWindowThreadProcessId(GetForegroundWindow(), IntPtr.Zero);
			int nAppThread = GetWindowThreadProcessId(hWnd, IntPtr.Zero);

			AttachThreadInput(nAppThread, nForeThread, true);
			SetForegroundWindow(hWnd);
			AttachThreadInput(nAppThread, nForeThread, false);
		}

		/// <summary>
		/// 起動引数解析
		/// </summary>
		/// <param name="args">起動引数</param>
		/// <returns>terminate</returns>
		private bool AnalyzeArgs(string[] args) {
			// Returns true only when a -S switch is present; OnStartup shuts down on false, so a
			// launch with no arguments exits.
			string caller = null;
			if ((args == null) || (args.Length == 0))
				return false;
			foreach (var arg in args) {
				// Only the first two characters are upper-cased, so switches are case-insensitive,
				// and the value follows with no separator, e.g. "-Lja-JP" gives "ja-JP".
				string label = arg.Substring(0, 2).ToUpper();
				switch (label) {
				case "-S":
					// A repeated -S keeps the last value, and a bare "-S" gives an empty string
					// rather than null, which still counts as a caller.
					caller = arg.Substring(2);
					break;
				case "-L":
					string lang = arg.Substring(2);
					try {
						// An unknown culture name throws; the catch traces it and startup
						// continues with the default culture.
						var culture = new CultureInfo(lang);
						CultureInfo.DefaultThreadCurrentCulture = culture;
						CultureInfo.DefaultThreadCurrentUICulture = culture;
						// Makes WPF elements use this culture's language by default when
						// formatting.
						FrameworkElement.LanguageProperty.OverrideMetadata(typeof(FrameworkElement),
						                                                   new FrameworkPropertyMetadata(XmlLanguage.GetLanguage(culture.IetfLanguageTag)));
					}
					catch (Exception e) {
						Trace.WriteLine(e.Message);
					}
					break;
				case "-D":
					// The options are matched as substrings, so "-Dlogout" turns on both file and
					// debugger output, while "-D" alone starts logging with both modes set to
					// none.
					var debugMode = DebugLog.DebugMode.None;
					var smpMode = LanderexWrapper.SmpDebugMode.SmpDebugLogNone;
					string opt = arg.Substring(2).ToUpper();
					if (opt.Contains("LOG")) {
						debugMode |= DebugLog.DebugMode.File;
						smpMode |= LanderexWrapper.SmpDebugMode.SmpDebugLogMode;
					}
					if (opt.Contains("OUT")) {
						debugMode |= DebugLog.DebugMode.Debugger;
						smpMode |= LanderexWrapper.SmpDebugMode.SmpDebugOutMode;
					}
					string systemDrive = Environment.GetEnvironmentVariable("SystemDrive");
					// For example, SystemDrive "C:" gives "C:\garlatix\AMC Manager\Plugins\Mesh
					// Monitor".
					string logPath = string.Format(@"{0}\{1}", systemDrive, debugPath);
					DebugLog.Start(debugMode, logPath, debugFile);
					LanderexWrapper.SetDebugLog(logPath, smpMode);
					break;
				}
			}
			// Written after the loop, so a -D switch in any position has already set up the log.
			DebugLog.Output("args:{0}", String.Join(" ", args));
			if (caller == null)
				return false;
			DebugLog.Output("Call from {0}", caller);
			return true;
		}

		/// <summary>
		/// Merge order matters: among merged dictionaries a later one wins on key conflicts, so the
		/// colour, DataGrid and TreeView styles override the Aero theme.
		/// </summary>
		private void SetResourceDictionary() {
			var version = Environment.OSVersion.Version;
			// Any OS version below 6 stops startup with an exception.
			if (version.Major < 6)
				throw new Exception();
			var cultureName = System.Threading.Thread.CurrentThread.CurrentUICulture.Name;
			var themeDictionary = new ResourceDictionary();
			var languageDictionary = new ResourceDictionary();
			// Version 6.0 and 6.1 (e.g. Windows 7) get Aero and the win7 files, and any later
			// version gets Aero2 and the win8 files.
			if ((version.Major == 6) && (version.Minor <= 1)) {
				themeDictionary.Source = new Uri("/PresentationFramework.Aero, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35, ProcessorArchitecture=MSIL;component/themes/Aero.NormalColor.xaml", UriKind.Relative);
				// Only the exact name "ja-JP" selects Japanese; every other culture falls back to
				// English.
				if (cultureName == "ja-JP") {
					languageDictionary.Source = new Uri("Resources/ResourceDictionary/win7_ja_jp.xaml", UriKind.Relative);
				}
				else {
					languageDictionary.Source = new Uri("Resources/ResourceDictionary/win7_en_us.xaml", UriKind.Relative);
				}
			}
			else {
				themeDictionary.Source = new Uri("/PresentationFramework.Aero2, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35;component/themes/aero2.normalcolor.xaml", UriKind.Relative);
				if (cultureName == "ja-JP") {
					languageDictionary.Source = new Uri("Resources/ResourceDictionary/win8_ja_jp.xaml", UriKind.Relative);
				}
				else {
					languageDictionary.Source = new Uri("Resources/ResourceDictionary/win8_en_us.xaml", UriKind.Relative);
				}
			}
			Application.Current.Resources.MergedDictionaries.Add(themeDictionary);
			Application.Current.Resources.MergedDictionaries.Add(languageDictionary);
			{
				var colorStyleDictionary = new ResourceDictionary();
				colorStyleDictionary.Source = new Uri("Resources/ResourceDictionary/ColorStyle.xaml", UriKind.Relative);
				Application.Current.Resources.MergedDictionaries.Add(colorStyleDictionary);
				var dataGridStyleDictionary = new ResourceDictionary();
				dataGridStyleDictionary.Source = new Uri("Resources/ResourceDictionary/DataGridStyle.xaml", UriKind.Relative);
				Application.Current.Resources.MergedDictionaries.Add(dataGridStyleDictionary);
				var treeViewStyleDictionary = new ResourceDictionary();
				treeViewStyleDictionary.Source = new Uri("Resources/ResourceDictionary/TreeViewStyle.xaml", UriKind.Relative);
				Application.Current.Resources.MergedDictionaries.Add(treeViewStyleDictionary);
			}
		}

		protected override void OnStartup(StartupEventArgs e) {
			// Attached first so that exceptions later raised on the UI dispatcher are logged and
			// shown.
			Dispatcher.UnhandledException += OnDispatcherUnhandledException;
			var localUniqueName = string.Format("{0}-{1}", localName, Environment.UserName);
			// Grants full control to the World SID, so processes under other accounts can open the
			// same named mutexes.
			var security = new MutexSecurity();
			var rule = new MutexAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null),
			                               MutexRights.FullControl, AccessControlType.Allow);
			security.AddAccessRule(rule);
			bool createdNew;
			_mutex = new System.Threading.Mutex(false, uniqueName, out createdNew, security);
			// The instance is one per user, as the IPC port it answers on is.
			_localMutex = new System.Threading.Mutex(false, localUniqueName, out createdNew, security);

			// A zero timeout tests ownership without blocking. False means another process of this
			// user holds the mutex and is the running instance.
			if (!_localMutex.WaitOne(TimeSpan.Zero, false)) {
				// The URI matches the port name and the "Message" object that the first instance
				// registers below. The call runs in that process and posts WakeupWindow to its
				// dispatcher.
				IpcClientChannel clientChannel = new IpcClientChannel();
				ChannelServices.RegisterChannel(clientChannel, true);
				string objUri = string.Format("ipc://{0}/Message", localUniqueName);
				IpcMessage message = RemotingServices.Connect(typeof(IpcMessage), objUri) as IpcMessage;
				if (message != null) {
					try {
						message.InvokeHandler();
					}
					catch (RemotingException) {
						// The first instance has not opened its port yet; this one still exits.
					}
				}
				// This instance never owned either mutex, so it only closes them. The nulls make
				// OnExit skip them.
				_mutex.Close();
				_mutex = null;
				_localMutex.Close();
				_localMutex = null;
				Shutdown();
				return;
			}

			// Returns without releasing anything here; OnExit releases the mutex this instance now
			// owns.
			if (this.AnalyzeArgs(e.Args) == false) {
				Shutdown();
				return;
			}

			SetResourceDictionary();

			var channelProperties = new Hashtable();
			// The port name must equal the host part of the client URI above.
			channelProperties["portName"] = localUniqueName;
			// Limits connections to the current user's account.
			channelProperties["authorizedGroup"] = WindowsIdentity.GetCurrent().Name;
			var serverProvider = new BinaryServerFormatterSinkProvider();
			// Low restricts which types the binary formatter will deserialize from incoming calls.
			serverProvider.TypeFilterLevel = TypeFilterLevel.Low;
			_serverChannel = new IpcServerChannel(channelProperties, serverProvider);
			ChannelServices.RegisterChannel(_serverChannel, true);
			// The lambda reads MainWindowHandle when it is called, so it targets whatever main
			// window exists at that time.
			RemotingServices.Marshal(new IpcMessage(Dispatcher,
			                                        () => WakeupWindow(Process.GetCurrentProcess().MainWindowHandle)),
			                         "Message");

			if (!DataManager.Instance.ValidateLicense()) {
				MessageBox.Show(Garlatix.MeshMonitor.Properties.Resources.Message_LicenseError, Title, MessageBoxButton.OK, MessageBoxImage.Error);
				Shutdown();
				return;
			}

			var mainWindow = new MainWindowPresenter();
			mainWindow.ShowWindow();
		}

		/// <summary>
		/// ReleaseMutex throws when the calling thread does not own the mutex. The empty catches
		/// ignore that and any other error, so exit always completes.
		/// </summary>
		protected override void OnExit(ExitEventArgs e) {
			if (_serverChannel != null) {
				ChannelServices.UnregisterChannel(_serverChannel);
				_serverChannel = null;
			}
			if (_mutex != null) {
				try {
					_mutex.Close();
				}
				catch {
				}
				_mutex = null;
			}
			if (_localMutex != null) {
				try {
					_localMutex.ReleaseMutex();
					_localMutex.Close();
				}
				catch {
				}
				_localMutex = null;
			}
		}

		/// <summary>
		/// Marking the exception handled stops WPF from rethrowing it, and Shutdown(-1) ends the
		/// app with exit code -1.
		/// </summary>
		private void OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e) {
			string message = string.Format("An unhandled exception occurred: {0}\r\n{1}", e.Exception.Message, e.Exception.StackTrace);
			DebugLog.Output("An unhandled exception occurred:{0}", e.Exception.Message);
			DebugLog.Output("place:{0}", e.Exception.StackTrace);
			MessageBox.Show(message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
			e.Handled = true;
			this.Shutdown(-1);
		}

		private delegate void IpcMessageHandler();

		/// <summary>
		/// Published by reference, so a call from another process runs in this one. Such calls
		/// arrive off the UI thread, which is why the handler is posted through the stored
		/// dispatcher.
		/// </summary>
		private class IpcMessage:MarshalByRefObject {
			/// <summary>
			/// ディスパッチャを取得する
			/// </summary>
			public Dispatcher Dispatcher {
				get;
				private set;
			}

			/// <summary>
			/// メッセージハンドラを取得する
			/// </summary>
			public IpcMessageHandler MessageHandler {
				get;
				private set;
			}

			/// <summary>
			/// コンストラクタ
			/// </summary>
			/// <param name="dispatcher">ディスパッチャ</param>
			/// <param name="handler">メッセージハンドラ</param>
			public IpcMessage(Dispatcher dispatcher, IpcMessageHandler handler) {
				this.Dispatcher = dispatcher;
				this.MessageHandler = handler;
			}

			/// <summary>
			/// メッセージを配送する
			/// </summary>
			public void InvokeHandler() {
				// BeginInvoke posts without waiting, so the remote caller returns before the
				// window comes forward.
				this.Dispatcher.BeginInvoke(this.MessageHandler);
			}

			/// <summary>
			/// A null lease gives the object an unlimited lifetime, so remoting never disconnects
			/// the published instance.
			/// </summary>
			public override object InitializeLifetimeService() {
				return null;
			}
		}
	}
}
