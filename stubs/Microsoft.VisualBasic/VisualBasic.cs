// Stand-in for the Visual Basic runtime (Microsoft.VisualBasic.dll), which Debian's Mono lacks.
// It holds only the members that EFL calls, written from those callers.
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace Microsoft.VisualBasic
{
    public enum MsgBoxStyle
    {
        OkOnly = 0
    }

    public sealed class HideModuleNameAttribute : Attribute
    {
    }

    public sealed class Interaction
    {
        // Shows the prompt in a message box and returns when the user closes it.
        public static void MsgBox(object Prompt, MsgBoxStyle Buttons = MsgBoxStyle.OkOnly, object Title = null)
        {
            MessageBox.Show(Convert.ToString(Prompt), Convert.ToString(Title), MessageBoxButtons.OK);
        }
    }

    public sealed class Conversion
    {
        public static double Int(double Number)
        {
            return Math.Floor(Number);
        }

        // The number at the start of the text, 0 when there is none.
        public static double Val(string InputStr)
        {
            // Unlike Visual Basic's Val, which strips blanks inside the digits and reads &H and &O
            // prefixes, this regex stops at them: "1 5" gives 1 here, 15 there.
            Match number = Regex.Match(InputStr ?? "", @"^\s*[-+]?(\d+\.?\d*|\.\d+)");
            return number.Success ? double.Parse(number.Value, CultureInfo.InvariantCulture) : 0;
        }
    }
}

namespace Microsoft.VisualBasic.CompilerServices
{
    public sealed class StandardModuleAttribute : Attribute
    {
    }

    public sealed class Conversions
    {
        // The text's number, rounded to the nearest integer.
        public static int ToInteger(string Value)
        {
            return (int)Math.Round(double.Parse(Value, CultureInfo.InvariantCulture));
        }
    }
}

namespace Microsoft.VisualBasic.ApplicationServices
{
    public class ApplicationBase
    {
    }
}

namespace Microsoft.VisualBasic.Devices
{
    public class Computer
    {
    }
}
