using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace VenomIDE2
{
    /// <summary>
    /// The editor's font, font size, tab width and tabs or spaces, and the code styles: each style
    /// is shown in its own colours, and the one picked gets its fore and back colour and bold /
    /// italic changed, or all go back to the defaults. The styles are changed where the main
    /// window keeps them; Cancel puts back the copies taken when the dialog opened. OK stores the
    /// editor settings and applies everything to every open editor.
    /// </summary>
    internal class EditorSettingsForm : Form
    {
        private readonly VenomIdeMDI venomIdeMDI;
        private readonly List<VenomCodeStyle> savedStyles;
        private readonly List<Label> styleLabels = new List<Label>();
        private VenomCodeStyle selectedStyle;
        private bool showingStyle;
        internal ComboBox FontNameBox;
        internal TextBox FontSizeBox;
        internal TextBox TabWidthBox;
        internal CheckBox UseTabsBox;
        internal TextBox SampleBox;
        internal CheckBox BoldBox;
        internal CheckBox ItalicBox;
        internal Button ForeColourButton;
        internal Button BackColourButton;
        internal Button DefaultStylesButton;
        internal ColorDialog ColourDialog = new ColorDialog { FullOpen = true };

        internal EditorSettingsForm(VenomIdeMDI venomIdeMDI)
        {
            this.venomIdeMDI = venomIdeMDI;
            Properties.Settings settings = venomIdeMDI.settings;
            savedStyles = venomIdeMDI.VenomCodeStyleList.Select(style => style.Copy()).ToList();

            Text = "Editor settings";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(560, 428);

            var editorGroup = new GroupBox { Text = "Editor", Location = new Point(12, 8), Size = new Size(536, 84) };
            FontNameBox = new ComboBox { Location = new Point(84, 20), Width = 220, Sorted = true };
            FontNameBox.Items.AddRange(FontFamily.Families.Select(family => family.Name).ToArray());
            FontNameBox.Text = settings.EditorFontName;
            FontSizeBox = new TextBox { Text = settings.EditorFontSize.ToString(), Location = new Point(360, 20), Width = 50 };
            TabWidthBox = new TextBox { Text = settings.EditorTabWidth.ToString(), Location = new Point(84, 50), Width = 50 };
            UseTabsBox = new CheckBox { Text = "Indent with tabs (else spaces)", Checked = settings.EditorUseTabs, Location = new Point(160, 50), AutoSize = true };
            editorGroup.Controls.AddRange(new Control[]
            {
                new Label { Text = "Font:", Location = new Point(12, 23), AutoSize = true }, FontNameBox,
                new Label { Text = "Size:", Location = new Point(320, 23), AutoSize = true }, FontSizeBox,
                new Label { Text = "Tab width:", Location = new Point(12, 53), AutoSize = true }, TabWidthBox, UseTabsBox
            });

            var stylesGroup = new GroupBox { Text = "Code styles", Location = new Point(12, 100), Size = new Size(536, 284) };
            var stylePanel = new Panel { Location = new Point(12, 20), Size = new Size(252, 252), AutoScroll = true, BorderStyle = BorderStyle.Fixed3D, BackColor = Color.White };
            foreach (VenomCodeStyle style in venomIdeMDI.VenomCodeStyleList)
            {
                var label = new Label { Tag = style, Location = new Point(2, 2 + styleLabels.Count * 24), Size = new Size(226, 22), TextAlign = ContentAlignment.MiddleLeft };
                label.Click += styleLabel_Click;
                styleLabels.Add(label);
            }
            stylePanel.Controls.AddRange(styleLabels.ToArray());
            // The sample shows the picked style in the editor's font.
            SampleBox = new TextBox { ReadOnly = true, TabStop = false, Location = new Point(276, 20), Width = 248,
                                      Font = new Font(settings.EditorFontName, settings.EditorFontSize) };
            ForeColourButton = new Button { Text = "Fore colour...", Location = new Point(276, 64), Width = 120 };
            BackColourButton = new Button { Text = "Back colour...", Location = new Point(404, 64), Width = 120 };
            BoldBox = new CheckBox { Text = "Bold", Location = new Point(276, 98), AutoSize = true };
            ItalicBox = new CheckBox { Text = "Italic", Location = new Point(356, 98), AutoSize = true };
            DefaultStylesButton = new Button { Text = "Default styles", Location = new Point(276, 246), Width = 120 };
            ForeColourButton.Click += (sender, e) => ChooseColour(ref selectedStyle.ForeArgb);
            BackColourButton.Click += (sender, e) => ChooseColour(ref selectedStyle.BackArgb);
            BoldBox.CheckedChanged += fontStyleBox_CheckedChanged;
            ItalicBox.CheckedChanged += fontStyleBox_CheckedChanged;
            DefaultStylesButton.Click += defaultStylesButton_Click;
            stylesGroup.Controls.AddRange(new Control[] { stylePanel, SampleBox, ForeColourButton, BackColourButton, BoldBox, ItalicBox, DefaultStylesButton });

            var okButton = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(392, 394) };
            var cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(473, 394) };
            okButton.Click += okButton_Click;
            Controls.AddRange(new Control[] { editorGroup, stylesGroup, okButton, cancelButton });
            AcceptButton = okButton;
            CancelButton = cancelButton;

            SelectStyle(venomIdeMDI.VenomCodeStyleList[0]);
        }

        /// <summary>
        /// Every style in its own colours, the picked one framed and in the sample, and the bold /
        /// italic boxes set from it.
        /// </summary>
        private void SelectStyle(VenomCodeStyle style)
        {
            selectedStyle = style;
            showingStyle = true;
            BoldBox.Checked = (style.FontStyle & FontStyle.Bold) != 0;
            ItalicBox.Checked = (style.FontStyle & FontStyle.Italic) != 0;
            showingStyle = false;
            foreach (Label label in styleLabels)
            {
                ((VenomCodeStyle)label.Tag).ApplyTo(label);
                label.BorderStyle = label.Tag == style ? BorderStyle.FixedSingle : BorderStyle.None;
            }
            style.ApplyTo(SampleBox);
        }

        private void styleLabel_Click(object sender, EventArgs e)
        {
            SelectStyle((VenomCodeStyle)((Label)sender).Tag);
        }

        private void ChooseColour(ref int argb)
        {
            ColourDialog.Color = Color.FromArgb(argb);
            if (ColourDialog.ShowDialog(this) != DialogResult.OK) return;
            argb = ColourDialog.Color.ToArgb();
            SelectStyle(selectedStyle);
        }

        /// <summary>
        /// Bold and italic are taken from the boxes; any other font style the style has stays.
        /// </summary>
        private void fontStyleBox_CheckedChanged(object sender, EventArgs e)
        {
            if (showingStyle) return;
            FontStyle others = selectedStyle.FontStyle & ~(FontStyle.Bold | FontStyle.Italic);
            selectedStyle.FontStyle = others | (BoldBox.Checked ? FontStyle.Bold : 0) | (ItalicBox.Checked ? FontStyle.Italic : 0);
            SelectStyle(selectedStyle);
        }

        /// <summary>
        /// Each style takes the default of its style number.
        /// </summary>
        private void defaultStylesButton_Click(object sender, EventArgs e)
        {
            List<VenomCodeStyle> defaults = VenomStyleLexer.DefaultCodeStyleList();
            foreach (VenomCodeStyle style in venomIdeMDI.VenomCodeStyleList)
            {
                VenomCodeStyle defaultStyle = defaults.Find(d => d.StyleNumber == style.StyleNumber);
                if (defaultStyle != null) style.CopyFrom(defaultStyle);
            }
            SelectStyle(selectedStyle);
        }

        /// <summary>
        /// A number field that does not read falls back to the setting's default value. The main
        /// window saves the settings and the styles when it closes.
        /// </summary>
        private void okButton_Click(object sender, EventArgs e)
        {
            Properties.Settings settings = venomIdeMDI.settings;
            settings.EditorFontName = FontNameBox.Text;
            settings.EditorFontSize = VenomIdeMDI.ReadIntPromptForDefault(FontSizeBox.Text, DefaultValueOf("EditorFontSize"), "font size");
            settings.EditorTabWidth = VenomIdeMDI.ReadIntPromptForDefault(TabWidthBox.Text, DefaultValueOf("EditorTabWidth"), "tab width");
            settings.EditorUseTabs = UseTabsBox.Checked;
            venomIdeMDI.ApplyEditorSettings();
            venomIdeMDI.ApplyCodeStyles();
        }

        private int DefaultValueOf(string settingName)
        {
            return int.Parse((string)venomIdeMDI.settings.Properties[settingName].DefaultValue);
        }

        /// <summary>
        /// Closed other than by OK, the styles are put back as they were.
        /// </summary>
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            if (DialogResult != DialogResult.OK)
            {
                for (int i = 0; i < savedStyles.Count; i++) venomIdeMDI.VenomCodeStyleList[i].CopyFrom(savedStyles[i]);
            }
            base.OnFormClosed(e);
        }
    }
}
