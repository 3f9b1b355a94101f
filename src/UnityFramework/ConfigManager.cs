/*
 * The game's settings, read once from the settings file Resources/Config (JSON): the width the UI
 * was built for, the content server's address head, the game's version and the feedback mail
 * server with its account's password.
 */
using LitJson;
using UnityEngine;

namespace UnityFramework
{
    public class ConfigManager
    {
        private static ConfigManager _instance;

        public static ConfigManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ConfigManager();
                }
                return _instance;
            }
        }

        public float BuildWidth { get; private set; }
        public string HttpURLHead { get; private set; }
        public string Version { get; private set; }
        public string SmtpHost { get; private set; }
        public int SmtpPort { get; private set; }
        public string SmtpPassword { get; private set; }

        private ConfigManager()
        {
            JsonData config = JsonMapper.ToObject(Resources.Load<TextAsset>("Config").text);
            BuildWidth = (int)config["BuildWidth"];
            HttpURLHead = (string)config["HttpURLHead"];
            Version = (string)config["Version"];
            SmtpHost = (string)config["SmtpHost"];
            SmtpPort = (int)config["SmtpPort"];
            SmtpPassword = (string)config["SmtpPassword"];
            Debug.Log("ConfigManager: settings read, content server " + HttpURLHead);
        }
    }
}
