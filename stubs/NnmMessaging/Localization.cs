// Stand-in for the maker's NnmMessaging library: the string table reader over an assembly's
// main resources (<assembly name>.Properties.Resources); a missing key reads as the key itself.
using System.Reflection;
using System.Resources;

namespace NnmMessaging.Localization
{
    public class ProjResourceMgr
    {
        private readonly ResourceManager resources;

        public ProjResourceMgr(Assembly assembly)
        {
            resources = new ResourceManager(assembly.GetName().Name + ".Properties.Resources", assembly);
        }

        public string GetString(string key)
        {
            try
            {
                return resources.GetString(key) ?? key;
            }
            catch (MissingManifestResourceException)
            {
                return key;
            }
        }

        /// <summary>The text for a string the framework produces, such as a bool's "True".</summary>
        public string GetDotNetGeneratedString(string key)
        {
            return GetString(key);
        }
    }
}
