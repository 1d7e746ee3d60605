using CPFormsControlsLib.Language;

namespace XrtConfigurationTool
{
    /// <summary>
    /// The current user's settings, kept in CommonPaths.CurrentUserSettingsPath: the chosen
    /// language, from the language packs under CommonPaths.LangPackPath.
    /// </summary>
    public class XrtCurrentUserSettings
    {
        public static readonly XrtCurrentUserSettings Instance = new XrtCurrentUserSettings();

        private XrtCurrentUserSettings()
        {
            LangSelMgr = new LanguageSelectionManager(CommonPaths.CurrentUserSettingsPath, CommonPaths.LangPackPath);
        }

        public LanguageSelectionManager LangSelMgr { get; }
    }
}
