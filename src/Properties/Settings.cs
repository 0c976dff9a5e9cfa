/*
 * Gives typed access to the IDE's user settings. Each property reads or writes the base indexer
 * under its own name and casts the stored object to the property's type. When nothing has been
 * saved for a setting, its value comes from the DefaultSettingValue text converted to that type:
 * "115200" becomes the int 115200, and "None" becomes Handshake.None. Callers share the one
 * instance behind Default. Save writes each property back to itself before the base class persists
 * them, so those two steps must stay in that order.
 */
namespace VenomIDE2.Properties
{
    /// <summary>
    /// The user's settings, kept per user by the framework's settings provider and saved when the
    /// main window closes (unless this is a secondary instance).
    /// </summary>
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the new object so that its member access is locked and it can be read
        /// from more than one thread. The cast is needed because Synchronized returns the base
        /// type. The field is set once, when the class is first used.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        /// <summary>
        /// Every caller gets this same object, so a value set through it anywhere is the value that
        /// Save later writes.
        /// </summary>
        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// Mono saves a setting that was not assigned in this run as an empty value, whatever its
        /// default: each is given its own value first.
        /// </summary>
        public override void Save()
        {
            // Reading a property gives its saved value, or its default if none was saved.
            // Assigning that value back counts as setting it in this run, so each setting reaches
            // the provider with its real value rather than an unassigned one.
            foreach (global::System.Configuration.SettingsProperty property in Properties)
                this[property.Name] = this[property.Name];
            // This runs only after the loop has reassigned every property. If the order were
            // reversed, settings left unassigned would be written before the loop could give them
            // their values.
            base.Save();
        }

        /// <summary>
        /// Each property pairs user scope, which makes it writable and stored per user, with a
        /// default text. The key string used in the getter and setter must match the property name
        /// exactly, because the indexer looks the setting up by that name.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("115200")]
        public int BaudRate
        {
            // The indexer returns object, and this cast unboxes it to int. The stored value has
            // the property's declared type because both the default conversion and the setter go
            // through that type.
            get { return ((int)(this["BaudRate"])); }
            set { this["BaudRate"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("COM1")]
        public string SerialPortName
        {
            get { return ((string)(this["SerialPortName"])); }
            set { this["SerialPortName"] = value; }
        }

        /// <summary>
        /// The default text is converted to the enum by member name, so an unsaved setting reads as
        /// Handshake.None.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("None")]
        public global::System.IO.Ports.Handshake Handshake
        {
            get { return ((global::System.IO.Ports.Handshake)(this["Handshake"])); }
            set { this["Handshake"] = value; }
        }

        /// <summary>
        /// Nothing here checks the range, so any int assigned to this property is kept and saved as
        /// it stands.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("160")]
        public int TerminalColumns
        {
            get { return ((int)(this["TerminalColumns"])); }
            set { this["TerminalColumns"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("500")]
        public int TerminalHistoryLength
        {
            get { return ((int)(this["TerminalHistoryLength"])); }
            // As with the other int settings, zero or a negative number is stored exactly as
            // given, and no limit is applied here.
            set { this["TerminalHistoryLength"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ClearOnDownload
        {
            get { return ((bool)(this["ClearOnDownload"])); }
            set { this["ClearOnDownload"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool TerminalShowCodeAnalysis
        {
            get { return ((bool)(this["TerminalShowCodeAnalysis"])); }
            set { this["TerminalShowCodeAnalysis"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool TerminalShowWarnings
        {
            get { return ((bool)(this["TerminalShowWarnings"])); }
            set { this["TerminalShowWarnings"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool TerminalShowProcedures
        {
            get { return ((bool)(this["TerminalShowProcedures"])); }
            set { this["TerminalShowProcedures"] = value; }
        }

        /// <summary>
        /// This setting defaults to True, unlike most of the bool settings in this class, which
        /// default to False.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool DontDownloadIfSyntaxErrors
        {
            get { return ((bool)(this["DontDownloadIfSyntaxErrors"])); }
            set { this["DontDownloadIfSyntaxErrors"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool LogToAFile
        {
            get { return ((bool)(this["LogToAFile"])); }
            set { this["LogToAFile"] = value; }
        }

        /// <summary>
        /// The value is kept as one opaque string. Its contents and format are decided by whatever
        /// code assigns it.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string ChildWindowState
        {
            get { return ((string)(this["ChildWindowState"])); }
            set { this["ChildWindowState"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string VenomCodeStyles
        {
            get { return ((string)(this["VenomCodeStyles"])); }
            set { this["VenomCodeStyles"] = value; }
        }

        /// <summary>
        /// The default text is matched to the TargetType member named VM2. Renaming that member
        /// means this attribute text must be changed as well.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("VM2")]
        public global::VenomIDE2.TargetType TargetType
        {
            get { return ((global::VenomIDE2.TargetType)(this["TargetType"])); }
            set { this["TargetType"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ResetBeforeDownload
        {
            get { return ((bool)(this["ResetBeforeDownload"])); }
            set { this["ResetBeforeDownload"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool StripCommentsBeforeDownload
        {
            get { return ((bool)(this["StripCommentsBeforeDownload"])); }
            set { this["StripCommentsBeforeDownload"] = value; }
        }

        /// <summary>
        /// Recent entries are kept together in this single string. How they are joined and split is
        /// left to the code that reads and sets it.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string RecentFiles
        {
            get { return ((string)(this["RecentFiles"])); }
            set { this["RecentFiles"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string RecentProjects
        {
            get { return ((string)(this["RecentProjects"])); }
            set { this["RecentProjects"] = value; }
        }

        /// <summary>
        /// The font name is stored as text. Only the name is kept here, and the size is stored
        /// separately in EditorFontSize below.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Courier New")]
        public string EditorFontName
        {
            get { return ((string)(this["EditorFontName"])); }
            set { this["EditorFontName"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("10")]
        public int EditorFontSize
        {
            get { return ((int)(this["EditorFontSize"])); }
            set { this["EditorFontSize"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("4")]
        public int EditorTabWidth
        {
            get { return ((int)(this["EditorTabWidth"])); }
            set { this["EditorTabWidth"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool EditorUseTabs
        {
            get { return ((bool)(this["EditorUseTabs"])); }
            set { this["EditorUseTabs"] = value; }
        }
    }
}
