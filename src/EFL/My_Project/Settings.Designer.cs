using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace EFL.My{
	internal sealed partial class MySettings : System.Configuration.ApplicationSettingsBase{
		private static MySettings defaultInstance = ((MySettings)(System.Configuration.ApplicationSettingsBase.Synchronized(new MySettings())));

		public static MySettings Default {
			get {
				return defaultInstance;
			}
		}
	}

	[HideModuleName()]
	[StandardModule()]
	[DebuggerNonUserCode()]
	internal sealed class MySettingsProperty{
		[System.ComponentModel.Design.HelpKeyword("My.Settings")]
		internal static MySettings Settings {
			get {
				return MySettings.Default;
			}
		}
	}
}
