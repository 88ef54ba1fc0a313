using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace EFL.My{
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
