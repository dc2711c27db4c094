using System.Windows;
using Utilities.ApplicationSettings;

namespace ControlLibrary.Example
{
    /// <summary>
    /// The application keeps the modules' settings (here the panes' states) in memory only.
    /// </summary>
    public partial class App : Application, IModulesSettings
    {
        private readonly ModulesSettings modulesSettings = new ModulesSettings();

        public ModulesSettings ModulesSettings
        {
            get { return modulesSettings; }
        }

        public void Save()
        {
        }
    }
}
