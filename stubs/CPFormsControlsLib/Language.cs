// Stand-in for the maker's CPFormsControlsLib: language selection (manager and window).
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;

namespace CPFormsControlsLib.Language
{
    /// <summary>
    /// Holds the user's chosen display language, kept in the settings file: English, or one of
    /// the language packs (a folder named by culture) under the language pack folder.
    /// </summary>
    public class LanguageSelectionManager
    {
        private readonly string settingsPath;
        private readonly string langPackPath;
        private CultureInfo selectedCulture;

        public LanguageSelectionManager(string settingsPath, string langPackPath)
        {
            this.settingsPath = settingsPath;
            this.langPackPath = langPackPath;
            string name = "en";
            try
            {
                name = XDocument.Load(settingsPath).Root.Element("Language").Value;
            }
            catch (System.Exception)
            {
            }
            selectedCulture = CultureInfo.GetCultureInfo(name);
        }

        /// <summary>Setting it saves the choice, which applies from the next start.</summary>
        public CultureInfo SelectedCulture
        {
            get { return selectedCulture; }
            set
            {
                selectedCulture = value;
                Directory.CreateDirectory(Path.GetDirectoryName(settingsPath));
                new XDocument(new XElement("UserSettings", new XElement("Language", value.Name))).Save(settingsPath);
            }
        }

        public List<CultureInfo> AvailableCultures()
        {
            List<CultureInfo> cultures = new List<CultureInfo> { CultureInfo.GetCultureInfo("en") };
            if (Directory.Exists(langPackPath))
            {
                foreach (string dir in Directory.GetDirectories(langPackPath))
                {
                    try
                    {
                        cultures.Add(CultureInfo.GetCultureInfo(Path.GetFileName(dir)));
                    }
                    catch (CultureNotFoundException)
                    {
                    }
                }
            }
            return cultures.Distinct().ToList();
        }
    }

    /// <summary>Lets the user pick the display language: English or an installed language pack.</summary>
    public class LanguageSelectorForm : Form
    {
        private readonly LanguageSelectionManager langSelMgr;
        private readonly ListBox lstLanguages = new ListBox { Height = 120, DisplayMember = "NativeName" };

        public LanguageSelectorForm(LanguageSelectionManager langSelMgr)
        {
            this.langSelMgr = langSelMgr;
            foreach (CultureInfo c in langSelMgr.AvailableCultures())
            {
                lstLanguages.Items.Add(c);
            }
            lstLanguages.SelectedItem = lstLanguages.Items.Cast<CultureInfo>()
                .FirstOrDefault(c => c.Name == langSelMgr.SelectedCulture.Name);
            Dialogs.Layout(this, "Language", new object[] {
                null, new Label { Text = "The chosen language applies from the next start.", Height = 20 },
                null, lstLanguages },
                Dialogs.Button("&OK", (s, e) => Choose()), Dialogs.Button("&Cancel", (s, e) => Close()));
        }

        private void Choose()
        {
            CultureInfo chosen = lstLanguages.SelectedItem as CultureInfo;
            if (chosen != null && chosen.Name != langSelMgr.SelectedCulture.Name)
            {
                langSelMgr.SelectedCulture = chosen;
            }
            Close();
        }
    }
}
