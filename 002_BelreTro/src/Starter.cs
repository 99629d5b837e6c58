/*
 * Starts the application build that fits the OS as a child process and keeps a WPF message loop
 * alive until that process exits. Main returns early on a leading /preload, picks the executable
 * beside the launcher and hands it to RunAsProcess. RunAsProcess quotes the arguments, appends a
 * launcher identifier and runs an Application whose window starts the process, and
 * appProcess_Exited then shuts that Application down. RunAsDomainPart instead runs an assembly
 * inside a new AppDomain.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Diagnostics;
using System.Reflection;
using System.Security;
using System.Security.Permissions;
using System.Security.Policy;
using System.Windows;
using System.Windows.Input;

namespace BelreTro
{
	class Starter
	{
		// Statics
		static readonly PermissionSet domainRules = new PermissionSet( PermissionState.Unrestricted );
		static readonly Evidence domainEvidence = null;
		static readonly StrongName[] strongNames = null;
		/// <summary>
		/// RunAsProcess sets IsProcess and RunAsDomainPart sets IsDomain, recording which launch
		/// path ran.
		/// </summary>
		public static bool IsProcess = false;
		public static bool IsDomain = false;

		/// <summary>
		/// Set by RunAsDomainPart and still set after AppDomain.Unload.
		/// </summary>
		public static AppDomain ApplicationDomain { get; private set; }

		// Constants 
		const string SW_ILS = "/CERECPremiumCAM";
		/// <summary>
		/// The WPF SplashScreen loads this as a resource of the launcher assembly.
		/// </summary>
		const string IMG_ILS = "Resources/CERECPremiumStackSplashScreen.png";

		/// <summary>
		/// WPF's Mouse, Application and Window need a single-threaded apartment.
		/// </summary>
		[STAThread]
		static void Main( string[] Args )
		{
			// Splashscreen
			SplashScreen sc = new SplashScreen( IMG_ILS );

			// Cursor aussehen aendern
			Mouse.OverrideCursor = Cursors.Wait;

			// App File
			string appFile;

			// Arguments
			List<string> argsParams = new List<string>();

			if ( ( Args != null ) && ( Args.Length > 0 ) )
				argsParams.AddRange( Args );

			// Variable Definition
			bool bCMDPreload = false;

			// Loop through all arguments
			for ( int i = 0; i != Args.Length; i++ )
			{
				// Only the first argument decides: "/preload x" still preloads, while "x /preload"
				// stops the scan and starts the application.
				if ( Args[ i ].Equals( "/preload", StringComparison.OrdinalIgnoreCase ) )
					bCMDPreload = true;
				else
					break;
			}

			// Start Preload
			if ( bCMDPreload )
				return;
					

			// Look at the lookup table
			#region  LOOKUP TABLE
			// OS Version
			int osMajor = Environment.OSVersion.Version.Major;
			// Only major 10 with minor 0 selects the Windows 10 build, and every other version
			// gets the default executable.
			int osMinor = Environment.OSVersion.Version.Minor;
			int osBuild = Environment.OSVersion.Version.Build;

			// OS Win 10 -- Windows 10
			if ( ( osMajor == 10 ) && ( osMinor == 0 ) )
				appFile = Path.GetDirectoryName( typeof( Starter ).Assembly.Location ) + "\\CEREC Premium CAMWin10.exe";
			else
				appFile = Path.GetDirectoryName( typeof( Starter ).Assembly.Location ) + "\\CEREC Premium CAM.exe";


			#endregion

			// run as a process
			RunAsProcess( sc, appFile, argsParams.ToArray() );
		}

		// run as a .net domain
		static void RunAsDomainPart( SplashScreen sp, string asmName, string[] additionalArgs )
		{
			// Show Splashscreen
			sp.Show( true, true );

			// LoadFrom throws before the domain is created if the file is missing or not an
			// assembly.
			Assembly asm = Assembly.LoadFrom( asmName );

			// create the domain
			ApplicationDomain = AppDomain.CreateDomain(
				SW_ILS,
				Starter.domainEvidence,
				AppDomain.CurrentDomain.SetupInformation,
				Starter.domainRules,
				Starter.strongNames
			);

			Starter.IsDomain = true;

			// ExecuteAssembly blocks until the entry point returns, so the unload and the cursor
			// reset wait for it. The ID here carries only the process Id and is sent only when
			// there are no other arguments.
			if ( Starter.ApplicationDomain != null )
			{
				// Cursor aussehen aendern
				Mouse.OverrideCursor = Cursors.Wait;

				// run the library in the domain
				if ( additionalArgs.Length == 0 )
					Starter.ApplicationDomain.ExecuteAssembly( asmName, new string[ 1 ] { "/LauncherID:" + Process.GetCurrentProcess().Id } );
				else
					Starter.ApplicationDomain.ExecuteAssembly( asmName, additionalArgs );

				// unload the domain we created
				AppDomain.Unload( Starter.ApplicationDomain );

				// Cursor aussehen aendern
				Mouse.OverrideCursor = null;
			}

			// Cursor aussehen aendern
			Mouse.OverrideCursor = null;
		}

		// run as a process
		static void RunAsProcess( SplashScreen sp, string asmName, string[] additionalArgs )
		{
			// Show Splashscreen
			sp.Show( false, false );

			// constructge the startup args
			StringBuilder sb = new StringBuilder();
			// first turns true after the first argument is written. For arguments a and b this
			// gives "a" "b" plus a trailing space before the ID.
			bool first = false;

			// enumerate the additional command lines

			foreach ( string arg in additionalArgs )
			{
				if ( first )
					sb.Append( ' ' );

				sb.Append( "\"" + arg + "\"" );

				first = true;
			}

			// add last space
			if ( first )
				sb.Append( ' ' );

			// get the current time & Process
			Process currentProcess = Process.GetCurrentProcess();
			// This is the launcher's running time in 100 ns ticks. With Id 1234 and two seconds
			// up, the tail reads /LauncherID:1234:20000000: and then the start time as binary.
			TimeSpan currentTimeDiff = DateTime.Now - currentProcess.StartTime;

			// create the startup info
			sb.Append( "/LauncherID:" + currentProcess.Id + ":" + currentTimeDiff.Ticks + ":" + currentProcess.StartTime.ToBinary() );
			ProcessStartInfo startInfo = new ProcessStartInfo( asmName, sb.ToString() );

			// setup the process
			Process appProcess = new Process();
			appProcess.StartInfo = startInfo;
			IsProcess = true;
			// Exited fires only with EnableRaisingEvents set, and the handler is attached before
			// the DummyWindow constructor calls Start.
			appProcess.EnableRaisingEvents = true;
			appProcess.Exited += new EventHandler( appProcess_Exited );

			// run the WPF Application
			Application app = new Application();

			// without this window you end up with a bad white window
			Window window = new BelreTro.DummyWindow( appProcess);

			// Run blocks until appProcess_Exited calls Shutdown, and then Main returns.
			try
			{
				// run the application
				app.Run( window );
			}
			catch ( Exception ex )
			{
				MessageBox.Show( ex.Message );
			}
		}

		// delegates

		// called when the process we created terminates
		static void appProcess_Exited( object sender, EventArgs e )
		{
			// Exited comes on a thread-pool thread, so Shutdown goes through the UI dispatcher.
			Application.Current.Dispatcher.Invoke( new Action( () => { Application.Current.Shutdown(); } ) );
		}
	}
}
