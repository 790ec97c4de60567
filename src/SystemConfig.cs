/*
 * The program's settings, kept in one JSON file under the user's local application data. Load
 * gives the defaults when the file is missing or unreadable.
 */
using System;
using System.IO;
using Newtonsoft.Json;

namespace ValvoLio
{
    public class SystemConfig
    {
        /// <summary>
        /// 0 Celsius, 1 Fahrenheit.
        /// </summary>
        public int TemperatureType = 0;
        public string Language = "English";
        public bool MinStart = false;

        public static string FilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ValvoLio", "settings.json");

        public static SystemConfig Load()
        {
            try
            {
                return JsonConvert.DeserializeObject<SystemConfig>(File.ReadAllText(FilePath)) ?? new SystemConfig();
            }
            catch (Exception)
            {
                return new SystemConfig();
            }
        }

        public void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(this, Formatting.Indented));
        }
    }
}
