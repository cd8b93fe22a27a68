// Working replacement for the online version check, which can't be reached here: the latest
// published version is read from the file LatestVersion.txt beside the program.
using System;
using System.IO;

namespace LongChat
{
    public class GoogleAPI
    {
        private static readonly string versionFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LatestVersion.txt");

        /// <summary>
        /// Returns the published version when it is newer than the running one, else null (also
        /// with no file).
        /// </summary>
        public string GetVersion(Version runningVersion)
        {
            if (!File.Exists(versionFile))
            {
                return null;
            }
            Version published = new Version(File.ReadAllText(versionFile).Trim());
            return published > runningVersion ? published.ToString() : null;
        }
    }
}
