/*
 * Loads and saves the program's settings as XML beside the executable, and holds static values
 * that the other classes read. Constructing Global fills Setup, so it must happen before anything
 * reads Setup. WriteSetupFile saves changes for the next start.
 */
using System;
using System.IO;
using System.Resources;
using System.Xml.Serialization;

namespace LongChat
{
    /// <summary>
    /// Program-wide state: the settings, the localized strings and the values that the modem's
    /// parts share. Creating it loads the settings saved by WriteSetupFile, or the defaults when
    /// there is no settings file yet.
    /// </summary>
    public class Global
    {
        public enum ProgramStates { startup, connected, ready, disconnected }

        /// <summary>
        /// The path is built from the program's base directory, not the working directory, so the
        /// same file is found however the program is started.
        /// </summary>
        public static readonly string SetupFileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Setup.xml");

        public static Setables Setup;
        public static ResourceManager LocRM = new ResourceManager("LongChat.Strings", typeof(Global).Assembly);
        /// <summary>
        /// Modulator passes this to GenericGF as the field's primitive polynomial, so it must be
        /// set before CreateBlockAudio is called.
        /// </summary>
        public static int PrimPoly;
        public static bool DecodeResult;
        public static bool isTxOn;

        public Global()
        {
            if (File.Exists(SetupFileName))
            {
                using (FileStream stream = File.OpenRead(SetupFileName))
                {
                    // XmlSerializer throws InvalidOperationException on a malformed file. The
                    // whole Setup object is replaced.
                    Setup = (Setables)new XmlSerializer(typeof(Setables)).Deserialize(stream);
                }
            }
            else
            {
                Setup = new Setables
                {
                    sampleRate = 8000,
                    bits = 16,
                    channels = 1,
                    chirpRate = 16,
                    f0 = 300,
                    f1 = 2700,
                    bitsPerSymbol = 4,
                    dataOnlyBL = 7,
                    threshold = 0.5,
                    portName = "<none>",
                    rigModel = "IC-7300"
                };
            }
        }

        public static void WriteSetupFile()
        {
            using (FileStream stream = File.Create(SetupFileName))
            {
                new XmlSerializer(typeof(Setables)).Serialize(stream, Setup);
            }
        }
    }
}
