// Stand-in for the maker's tool launcher (Quaneno.Tools), as MainViewModel.CheckForUpdates uses it:
// it finds AutoUpdate.exe beside the running exe, starts it and waits for it to end.
//
// Command line handed to AutoUpdate.exe (001's start parses it; keep exactly this format):
//   "<app name and version>" [-check] [-open "<path>"]
//   1. the app name-and-version string as ONE argument, e.g. "Q-LCD 1.13 [Build: 220630.00]";
//   2. -check, when CheckForUpdates is true;
//   3. -open and then the file to open as one argument, when the second constructor argument
//      is not null.
// Example: "Q-LCD 1.13 [Build: 220630.00]" -check
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace Quaneno.Tools
{
    /// <summary>
    /// The tools that the launcher knows.
    /// </summary>
    public enum ToolId
    {
        AutoUpdate
    }

    /// <summary>
    /// A tool found on this machine.
    /// </summary>
    public interface IToolInfo
    {
        void Invoke(AutoUpdateInvokeParameter parameter);

        void WaitForExit();
    }

    /// <summary>
    /// What Q-LCD hands to the updater.
    /// </summary>
    public class AutoUpdateInvokeParameter
    {
        public AutoUpdateInvokeParameter(string appNameAndVersion, string openFilePath)
        {
            this.AppNameAndVersion = appNameAndVersion;
            this.OpenFilePath = openFilePath;
        }

        public string AppNameAndVersion { get; }

        public string OpenFilePath { get; }

        public bool CheckForUpdates { get; set; }

        /// <summary>
        /// The command line in the format given at the top of this file.
        /// </summary>
        internal string ToArguments()
        {
            var args = new List<string> { Quote(this.AppNameAndVersion ?? string.Empty) };
            if (this.CheckForUpdates)
            {
                args.Add("-check");
            }

            if (this.OpenFilePath != null)
            {
                args.Add("-open");
                args.Add(Quote(this.OpenFilePath));
            }

            return string.Join(" ", args);
        }

        /// <summary>
        /// Quotes one argument so that the Windows command-line parser gives it back whole:
        /// backslashes before a quote and at the end are doubled, quotes are escaped.
        /// </summary>
        private static string Quote(string arg)
        {
            var sb = new StringBuilder("\"");
            int backslashes = 0;
            foreach (char c in arg)
            {
                if (c == '\\')
                {
                    backslashes++;
                    continue;
                }

                sb.Append('\\', c == '"' ? backslashes * 2 + 1 : backslashes);
                backslashes = 0;
                sb.Append(c);
            }

            sb.Append('\\', backslashes * 2);
            return sb.Append('"').ToString();
        }
    }

    /// <summary>
    /// Finds the tools beside the running exe.
    /// </summary>
    public static class ToolInfoManager
    {
        /// <summary>
        /// Returns null when the tool's exe is not there.
        /// </summary>
        public static IToolInfo GetInfo(ToolId id)
        {
            string path = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, id + ".exe");
            return File.Exists(path) ? new ToolInfo(path) : null;
        }

        private class ToolInfo : IToolInfo
        {
            private readonly string _path;

            private Process _process;

            public ToolInfo(string path)
            {
                this._path = path;
            }

            public void Invoke(AutoUpdateInvokeParameter parameter)
            {
                var info = new ProcessStartInfo(this._path, parameter.ToArguments())
                {
                    UseShellExecute = false,
                    WorkingDirectory = Path.GetDirectoryName(this._path)
                };
                this._process = Process.Start(info);
            }

            public void WaitForExit()
            {
                this._process?.WaitForExit();
            }
        }
    }
}
