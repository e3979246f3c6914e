using System;

namespace HardwareManager {
    /// <summary>
    /// Example: prints the UI texts of the given keys in the given language and writes them to the startup log.
    /// Usage: dotnet run --project example -- [language] [key ...]
    /// </summary>
    public static class Program {
        public static void Main(string[] args) {
            Logger.Initialize();
            try {
                if (args.Length > 0) Localization.CurrentLanguage = args[0];

                for (int i = 1; i < args.Length; i++) {
                    string text = Localization.Get(args[i]);
                    Console.WriteLine(text);
                    Logger.Log($"{args[i]}: {text}");
                }
                Logger.LogSystemInfo();
            } catch (Exception ex) {
                Logger.LogException("Example", ex);
            }
            Console.WriteLine(Logger.GetLogPath());
        }
    }
}
