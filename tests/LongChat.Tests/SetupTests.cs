/*
 * Checks that new Global(), run without a settings file, fills Global.Setup with defaults. Values
 * edited in a FormSetup and written with WriteSetupFile must come back when a later Global reads
 * the file.
 */
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LongChat.Tests
{
    /// <summary>
    /// Tests run one at a time, as the assembly attribute sets, because they share static Global
    /// state and one settings file.
    /// </summary>
    public class SetupTests
    {
        [Fact]
        public void WithoutSettingsFile_GlobalTakesWorkingDefaults()
        {
            File.Delete(Global.SetupFileName);

            new Global();

            Assert.Equal(8000, Global.Setup.sampleRate);
            Assert.Equal(16, Global.Setup.chirpRate);
            Assert.Equal(4, Global.Setup.bitsPerSymbol);
            Assert.Equal(7, Global.Setup.dataOnlyBL);
            Assert.Equal("<none>", Global.Setup.portName);
            Assert.Null(Global.Setup.callSign);
        }

        [Fact]
        public void ValueEditedInFormSetup_IsSavedAndComesBackFromNewGlobal()
        {
            File.Delete(Global.SetupFileName);
            new Global();
            using (FormSetup setup = new FormSetup(Global.Setup))
            {
                setup.SetupHolder.callSign = "PA3XYZ";
                setup.SetupHolder.chirpRate = 32;
                // The edits so far changed only the clone inside FormSetup.
                Assert.Null(Global.Setup.callSign);

                // As FormMain.Setup does on OK.
                Global.Setup = (Setables)setup.SetupHolder.Clone();
                Global.WriteSetupFile();
            }
            // Cleared, so the asserts below can pass only if new Global() loads the file again.
            Global.Setup = null;

            new Global();

            Assert.Equal("PA3XYZ", Global.Setup.callSign);
            Assert.Equal(32, Global.Setup.chirpRate);
            Assert.Equal(8000, Global.Setup.sampleRate);
            // Removed again so later tests start from defaults.
            File.Delete(Global.SetupFileName);
        }
    }
}
