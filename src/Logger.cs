/*
 * A static logger that writes timestamped lines to one file per launch under the user's roaming
 * application data folder. Initialize creates the folder, picks a file name from the current time,
 * marks the logger ready and writes a header of environment details. Log runs Initialize lazily on
 * first use and appends each line under a shared lock. LogException and LogSystemInfo build on
 * Log, and file errors are swallowed so a logging failure does not stop the app.
 */
using System;
using System.IO;

namespace HardwareManager {
    /// <summary>
    /// Logger centralizzato per diagnostica delle build release.
    /// Scrive nel file startup_*.log nella cartella %AppData%\HardwareManager\logs\
    /// </summary>
    public static class Logger {
        private static readonly object _lock = new object();
        private static string? _logPath;
        /// <summary>
        /// Stays false after a failed setup, so the next Log call retries Initialize.
        /// </summary>
        private static bool _initialized = false;

        public static void Initialize() {
            try {
                string appDataDir = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                    "HardwareManager",
                    "logs"
                );
                Directory.CreateDirectory(appDataDir);
                
                // The name has one-second resolution, so two launches within the same second share
                // a file and append to it.
                string timestamp = DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss");
                _logPath = Path.Combine(appDataDir, $"startup_{timestamp}.log");
                // Set before the header is written, so the nested Log calls below skip Initialize
                // instead of re-entering it.
                _initialized = true;

                Log("=== CORE MONITOR 10 - STARTUP LOG ===");
                Log($"Data/Ora: {DateTime.Now:yyyy-MM-dd HH:mm:ss}");
                Log($"OS: {Environment.OSVersion}");
                Log($".NET Version: {Environment.Version}");
                Log($"Machine: {Environment.MachineName}");
                Log($"User: {Environment.UserName}");
                Log($"64-bit Process: {Environment.Is64BitProcess}");
                Log($"Working Directory: {Environment.CurrentDirectory}");
                Log($"Executable: {Environment.ProcessPath ?? "N/A"}");
                Log("=====================================");
                Log("");
            } catch {
                // Silenzia errori di logging per non crashare l'app
                _initialized = false;
            }
        }

        public static void Log(string message) {
            // Callers need not call Initialize first; while setup keeps failing, every Log call
            // tries it again.
            if (!_initialized) Initialize();
            
            try {
                lock (_lock) {
                    string timestamp = DateTime.Now.ToString("HH:mm:ss.fff");
                    string line = $"[{timestamp}] {message}";
                    
                    // Null only when Initialize failed before choosing a path; the line is then
                    // dropped.
                    if (_logPath != null) {
                        // Each call opens, appends and closes the file, and the lock keeps
                        // concurrent threads from interleaving their lines.
                        File.AppendAllText(_logPath, line + Environment.NewLine);
                    }
                }
            } catch {
                // Silenzia errori di scrittura log
            }
        }

        public static void LogException(string context, Exception ex) {
            Log($"*** EXCEPTION in {context} ***");
            Log($"Type: {ex.GetType().FullName}");
            Log($"Message: {ex.Message}");
            Log($"StackTrace:\n{ex.StackTrace}");
            if (ex.InnerException != null) {
                Log($"--- Inner Exception ---");
                // Recurses once per nesting level, labelling each inner block "Inner" rather than
                // with the outer context.
                LogException("Inner", ex.InnerException);
            }
        }

        public static void LogSystemInfo() {
            try {
                Log("--- SYSTEM INFO ---");
                Log($"Processor Count: {Environment.ProcessorCount}");
                Log($"System Directory: {Environment.SystemDirectory}");
                Log($"Temp Path: {Path.GetTempPath()}");
                
                // Admin check
                using (var identity = System.Security.Principal.WindowsIdentity.GetCurrent()) {
                    var principal = new System.Security.Principal.WindowsPrincipal(identity);
                    bool isAdmin = principal.IsInRole(System.Security.Principal.WindowsBuiltInRole.Administrator);
                    Log($"Running as Admin: {isAdmin}");
                    
                    string configDir = Path.Combine(
                        Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                        "HardwareManager"
                    );
                    Log($"Config Directory: {configDir}");
                    Log($"Config Directory Exists: {Directory.Exists(configDir)}");
                    if (Directory.Exists(configDir)) {
                        // Lists only files directly in the folder, as full paths; the logs
                        // subfolder's contents are not included.
                        var files = Directory.GetFiles(configDir);
                        Log($"Config Files: {string.Join(", ", files)}");
                    }
                    Log("--- END SYSTEM INFO ---");
                }
            } catch (Exception ex) {
                LogException("LogSystemInfo", ex);
            }
        }

        /// <summary>
        /// Restituisce il percorso del file di log corrente.
        /// </summary>
        public static string? GetLogPath() => _logPath;
    }
}
