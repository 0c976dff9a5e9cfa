using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Security.Permissions;
namespace VenomIDE2
{
	/// <summary>
	/// A replacement for default ContextMenuStrip, overriding processing of hot keys
	/// </summary>
	internal class AutocompletionMenuStrip : ContextMenuStrip
	{
		[UIPermissionAttribute(SecurityAction.Demand, Window = UIPermissionWindow.AllWindows)]
		protected override bool ProcessMnemonic(char inputChar)
		{
			// ▬ Do not allow to open menu item on keyboard HotKey
			return false;
		}

		internal AutocompletionMenuStrip(IContainer container)
			 : base(container)
		{ }
	}
}
