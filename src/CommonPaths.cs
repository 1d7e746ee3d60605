/*
 * Builds the application's fixed folder and file paths once, as static fields: a shared
 * program-data folder under common application data named by company and product, with language
 * and log subfolders, and a per-user settings file under My Documents.
 */
using System;
using System.IO;

namespace XrtConfigurationTool
{
  public static class CommonPaths
  {
    private static string CommonApplicationDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
    private static string Manufacturer = System.Windows.Forms.Application.CompanyName;
    private static string ProductName = System.Windows.Forms.Application.ProductName;

    public static string LangPackSubDirName = "Language";

    private static string CllLogFolderName = "CllLogs";
    private static string CllLogConfigFileName = "config.xml";

    /// <summary>
    /// Static initializers run in textual order, so each path must stay below the fields it
    /// combines; moved above them it would see null and Path.Combine would throw.
    /// </summary>
    public static string ProgramDataPath = Path.Combine(CommonApplicationDataFolder, Manufacturer, ProductName);
    public static string LangPackPath = Path.Combine(ProgramDataPath, LangPackSubDirName);
    public static string CllLogFolderPath = Path.Combine(ProgramDataPath, CllLogFolderName);
    public static string CllLogConfigFilePath = Path.Combine(CllLogFolderPath, CllLogConfigFileName);
    /// <summary>
    /// An embedded resource name rather than a file path, built from the same file name as the
    /// on-disk log config.
    /// </summary>
    public static string CllLogConfigFileResourcesPath = "XrtConfigurationTool.Resources." + CllLogConfigFileName;

    private static string UserMyDocumentsAppSubfolderName = "XRT Configuration Tool";
    public static string UserMyDocumentsPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), UserMyDocumentsAppSubfolderName);
    public static string UserMyDocumentsLangSubfolderName = "User Settings";

    private static string CurrentUserSettingsFolder   = Path.Combine(UserMyDocumentsPath, UserMyDocumentsLangSubfolderName);
    public  static string CurrentUserSettingsPath     = Path.Combine(CurrentUserSettingsFolder, "XRTCT_UserSettings.config");
  }
}
