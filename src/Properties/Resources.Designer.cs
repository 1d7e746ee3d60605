namespace XrtConfigurationTool.Properties {
    /// <summary>
    ///   The program's resources (Properties/Resources.resx).
    /// </summary>
    internal class Resources {

        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("XrtConfigurationTool.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Drawing.Icon XrtCtMainIcon {
            get {
                return (global::System.Drawing.Icon)ResourceManager.GetObject("XrtCtMainIcon");
            }
        }
    }
}
