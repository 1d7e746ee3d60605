using NnmMessaging.Localization;

namespace XrtConfigurationTool
{
    /// <summary>
    /// The program's own string table, read through ProjResourceMgr like ProjResourceMgrFact.
    /// </summary>
    public static class Translator
    {
        public static readonly ProjResourceMgr Lang = new ProjResourceMgr(typeof(Translator).Assembly);
    }
}
