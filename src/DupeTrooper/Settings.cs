/*
 * The per-user folder where the window keeps its list templates. loadSettings makes sure the
 * folder exists, so files can be created in it.
 */
using System;
using System.IO;

namespace DupeTrooper
{
    sealed class Settings
    {
        internal static readonly Settings ins = new Settings();

        internal static string getSettingsDirectory()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "DupeTrooper");
        }

        internal void loadSettings()
        {
            Directory.CreateDirectory(getSettingsDirectory());
        }
    }
}
