/*
 * Tests the static Logger against a real log file under a temporary application-data folder. Each
 * test instance saves XDG_CONFIG_HOME, points it at a fresh temporary directory, and restores it
 * and deletes that directory in Dispose. The tests expect the log under that folder. They read
 * back the file named by GetLogPath and match its lines with patterns built on one shared
 * timestamp pattern.
 */
using System;
using System.IO;
using Xunit;

namespace HardwareManager.Tests {
    /// <summary>
    /// Logger is static: its tests stay in this one class so they run one after another.
    /// Each test points the application-data folder (XDG_CONFIG_HOME) at a temporary folder of its own.
    /// </summary>
    public class LoggerTests : IDisposable {
        /// <summary>
        /// Matches the time prefix on each log line, such as "[09:05:03.042] ", with milliseconds
        /// always three digits.
        /// </summary>
        private const string Stamp = @"\[\d{2}:\d{2}:\d{2}\.\d{3}\] ";
        /// <summary>
        /// Read before the constructor changes the variable, so it holds the outside value; null
        /// when unset, and setting null in Dispose removes the variable again.
        /// </summary>
        private readonly string? _previousConfigHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
        /// <summary>
        /// xUnit builds a new instance for every test, so each test gets its own folder.
        /// </summary>
        private readonly string _root = Directory.CreateTempSubdirectory().FullName;

        public LoggerTests() {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _root);
        }

        public void Dispose() {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _previousConfigHome);
            // Recursive delete also removes the log folder and files written beneath the root.
            Directory.Delete(_root, true);
        }

        private static string ReadLog() => File.ReadAllText(Logger.GetLogPath()!);

        [Fact]
        public void Initialize_WritesHeaderAndLogAddsStampedLine() {
            Logger.Initialize();
            Logger.Log("hello log");

            string path = Logger.GetLogPath()!;
            Assert.Equal(Path.Combine(_root, "HardwareManager", "logs"), Path.GetDirectoryName(path));
            Assert.Matches(@"^startup_\d{4}-\d{2}-\d{2}_\d{2}-\d{2}-\d{2}\.log$", Path.GetFileName(path));
            string[] lines = File.ReadAllLines(path);
            // The first line is the stamped header and the last line is the newest entry.
            Assert.Matches("^" + Stamp + "=== .+ - STARTUP LOG ===$", lines[0]);
            Assert.Matches("^" + Stamp + "hello log$", lines[^1]);
        }

        [Fact]
        public void LogException_WritesContextTypeMessageAndInner() {
            Logger.Initialize();
            Logger.LogException("Loading", new InvalidOperationException("outer fault", new ArgumentException("inner fault")));

            string log = ReadLog();
            Assert.Contains("*** EXCEPTION in Loading ***", log);
            Assert.Contains("Type: System.InvalidOperationException", log);
            Assert.Contains("Message: outer fault", log);
            // Inner details are matched only after this marker, so the outer Type and Message
            // lines can't satisfy the check, and [^*]* stops the match from running into a later
            // starred block.
            int inner = log.IndexOf("--- Inner Exception ---", StringComparison.Ordinal);
            Assert.True(inner >= 0);
            Assert.Matches("Type: System.ArgumentException[^*]*Message: inner fault", log.Substring(inner));
        }

        [Fact]
        public void LogSystemInfo_WritesBlockWithProcessorCount() {
            Logger.Initialize();
            Logger.LogSystemInfo();

            string log = ReadLog();
            Assert.Contains("--- SYSTEM INFO ---", log);
            Assert.Contains($"Processor Count: {Environment.ProcessorCount}", log);
            // Off Windows the test expects the processor count to be logged first, and the
            // platform exception to be logged rather than thrown.
            if (OperatingSystem.IsWindows()) {
                Assert.Contains("--- END SYSTEM INFO ---", log);
            } else {
                Assert.Contains("*** EXCEPTION in LogSystemInfo ***", log);
                Assert.Contains("Type: System.PlatformNotSupportedException", log);
            }
        }

        [Fact]
        public void InitializeAndLog_ThrowNothingWhenLogFolderCannotBeMade() {
            // A plain file where the application folder belongs makes creating the logs directory
            // fail.
            File.WriteAllText(Path.Combine(_root, "HardwareManager"), "a file where the folder would go");

            // Record.Exception returns null only when the lambda throws nothing.
            Assert.Null(Record.Exception(() => {
                Logger.Initialize();
                Logger.Log("nowhere to go");
            }));
        }
    }
}
