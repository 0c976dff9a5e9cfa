/*
 * Gives each help topic a consecutive integer ID, running from Welcome at 1 to RevisionControl at
 * 13.
 */
namespace VenomIDE2
{
    internal enum VenomIdeHelpTopicIDs
    {
      /// <summary>
      /// Starting at 1 leaves 0, the enum's default value, without a named topic.
      /// </summary>
      Welcome = 1,
      Find,
      TerminalSettings,
      SyntaxHighlighting,
      ProjectManager,
      EditorSettings,
      QuickTips,
      VisualDesigner,
      VisualDesignerSettings,
      ResourceManagement,
      FontUtilityDialog,
      LoadFontsUsingUtility,
      RevisionControl,
    }
}
