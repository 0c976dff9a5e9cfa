/*
 * Logs in by installing DesignerHelper.vnm in the target and returning whether that succeeded.
 */
using System;
using System.Windows.Forms;
using System.Threading.Tasks;


namespace VenomIDE2
{
    partial class VenomIdeMDI : Form
    {
        internal async Task<bool> Login()
        {
            return await InstallHelperInTarget("DesignerHelper.vnm");
        }
    }
}
