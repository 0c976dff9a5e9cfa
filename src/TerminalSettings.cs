using System;
using System.IO.Ports;
using System.Linq;
using System.Windows.Forms;

namespace VenomIDE2
{
    /// <summary>
    /// The terminal's settings: the serial port and the alternative port, the display, the
    /// download options and the main form's reset and strip-comments flags. OK applies them; they
    /// are saved when the IDE closes.
    /// </summary>
    internal partial class TerminalSettings : Form
    {
        private readonly TerminalForm terminalForm;
        private readonly VenomIdeMDI venomIdeMDI;

        internal TerminalSettings(TerminalForm terminalForm)
        {
            InitializeComponent();
            this.terminalForm = terminalForm;
            venomIdeMDI = terminalForm.venomIdeMDI;

            ComPortSettings mainPort = terminalForm.GetMainPortSettings();
            portComboBox.Items.AddRange(SerialPort.GetPortNames().Prepend(mainPort.PortName).Distinct().ToArray());
            handshakeComboBox.Items.AddRange(Enum.GetValues(typeof(Handshake)).Cast<object>().ToArray());
            ShowPortSettings(mainPort);
            clearAltPortButton.Enabled = terminalForm.AltPortAvailable();

            columnsTextBox.Text = terminalForm.TerminalColumns.ToString();
            historyTextBox.Text = terminalForm.HistoryLength.ToString();
            clearOnDownloadCheckBox.Checked = terminalForm.ClearOnDownload;
            codeAnalysisCheckBox.Checked = terminalForm.ShowCodeAnalysis;
            warningsCheckBox.Checked = terminalForm.ShowWarnings;
            proceduresCheckBox.Checked = terminalForm.ShowProceduresDownloading;
            syntaxErrorsCheckBox.Checked = terminalForm.DontDownloadIfSyntaxErrors;
            logToFileCheckBox.Checked = terminalForm.LogToAFile;
            resetBeforeDownloadCheckBox.Checked = venomIdeMDI.ResetBeforeDownload;
            stripCommentsCheckBox.Checked = venomIdeMDI.StripCommentsBeforeDownload;
        }

        private void ShowPortSettings(ComPortSettings portSettings)
        {
            portComboBox.Text = portSettings.PortName;
            baudComboBox.Text = portSettings.BaudRate.ToString();
            handshakeComboBox.SelectedItem = portSettings.Handshake;
        }

        /// <summary>
        /// The port fields; a baud rate that is not a number falls back to the main port's.
        /// </summary>
        private ComPortSettings ReadPortSettings()
        {
            int baudRate = VenomIdeMDI.ReadIntPromptForDefault(baudComboBox.Text, terminalForm.GetMainPortSettings().BaudRate, "baud rate");
            return new ComPortSettings(portComboBox.Text.Trim(), baudRate, (Handshake)handshakeComboBox.SelectedItem);
        }

        /// <summary>
        /// The fields become the alternative port, which is opened at once; the fields show the
        /// main port again.
        /// </summary>
        private void altPortButton_Click(object sender, EventArgs e)
        {
            terminalForm.UseAltPortSettings(1, ReadPortSettings());
            ShowPortSettings(terminalForm.GetMainPortSettings());
            clearAltPortButton.Enabled = true;
        }

        private void clearAltPortButton_Click(object sender, EventArgs e)
        {
            terminalForm.ClearAltPorts();
            clearAltPortButton.Enabled = false;
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            terminalForm.TerminalColumns = VenomIdeMDI.ReadIntPromptForDefault(columnsTextBox.Text, terminalForm.TerminalColumns, "columns");
            terminalForm.HistoryLength = VenomIdeMDI.ReadIntPromptForDefault(historyTextBox.Text, terminalForm.HistoryLength, "history length");
            terminalForm.ClearOnDownload = clearOnDownloadCheckBox.Checked;
            terminalForm.ShowCodeAnalysis = codeAnalysisCheckBox.Checked;
            terminalForm.ShowWarnings = warningsCheckBox.Checked;
            terminalForm.ShowProceduresDownloading = proceduresCheckBox.Checked;
            terminalForm.DontDownloadIfSyntaxErrors = syntaxErrorsCheckBox.Checked;
            terminalForm.LogToAFile = logToFileCheckBox.Checked;
            venomIdeMDI.ResetBeforeDownload = resetBeforeDownloadCheckBox.Checked;
            venomIdeMDI.StripCommentsBeforeDownload = stripCommentsCheckBox.Checked;
            terminalForm.ValidateSettings();

            // The main port is reopened only when its settings changed; an alternative port in
            // use stays in use.
            ComPortSettings mainPort = terminalForm.GetMainPortSettings();
            ComPortSettings newPort = ReadPortSettings();
            if (newPort.PortName != mainPort.PortName || newPort.BaudRate != mainPort.BaudRate || newPort.Handshake != mainPort.Handshake)
                terminalForm.UseAltPortSettings(0, newPort);

            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
