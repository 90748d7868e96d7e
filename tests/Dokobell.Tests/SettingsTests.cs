/*
 * Checks that starting the main form reads the saved lists and choices, and that closing it writes
 * the system keys back unless memlock is set.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Dokobell.Tests
{
    public class SettingsTests : ProgramFolderTest
    {
        [Fact]
        public void StartListsEntriesAndRestoresTheSavedChoices()
        {
            // Only b.wav exists, the file of the entry chosen in selectedmel.
            Wav("b.wav", 300);
            Ini("melody.ini", "[発車A]\nmelody_file=a.wav\n[発車B]\nmelody_file=b.wav\ntime_play_melody=100\ntime_stop_melody=200\n");
            Ini("door.ini", "[ドア]\ndoor_file=d.wav\n");
            // Intervals of 1500 and 700 become the players' pre-play pauses.
            Ini("dokobell.ini", "[system]\nselectedmel=発車B\nselecteddor=ドア\nintervalmel=1500\nintervaldor=700\n");
            frmMain main = StartMain();
            ComboBox melody = Get<ComboBox>(main, "cmbMelody");
            Assert.Equal(new object[] { "(なし)", "発車A", "発車B" }, melody.Items.Cast<object>());
            Assert.Equal("発車B", melody.Text);
            Assert.Equal("ドア", Get<ComboBox>(main, "cmbDoor").Text);
            SoundPlayer mel = Get<SoundPlayer>(main, "soundPlayerMel");
            Assert.EndsWith("b.wav", mel.FileName);
            Assert.Equal(100u, mel.TimeFrom);
            // The length is the whole 300 ms file, not the 100 to 200 range.
            Assert.Equal(300u, mel.GetLength());
            Assert.Equal(1500u, mel.IntervalPreLength);
            Assert.Equal(700u, Get<SoundPlayer>(main, "soundPlayerDor").IntervalPreLength);
        }

        [Fact]
        public void CloseSavesTheSystemKeysUnlessMemlock()
        {
            Ini("melody.ini", "[発車A]\nmelody_file=a.wav\n");
            // edtlock hides the edit buttons, as the first assertion checks.
            string prg = Ini("dokobell.ini", "[option]\nedtlock=true\n");
            frmMain main = StartMain();
            Assert.False(Get<Button>(main, "btnEditMel").Visible);
            Get<ComboBox>(main, "cmbMelody").Text = "発車A";
            Get<NumericBox>(main, "txtIntvBM").Text = "250";
            main.Close();
            Assert.Equal("発車A", IniFile.getIni("system", "selectedmel", prg));
            Assert.Equal("250", IniFile.getIni("system", "intervalmel", prg));
            // The unticked external switch is stored as the text False.
            Assert.Equal("False", IniFile.getIni("system", "extswitch", prg));
            Assert.Equal("1.00", IniFile.getIni("system", "version", prg));

            // With memlock set, closing leaves the stored 250 in place even though 900 was typed.
            IniFile.writeIni("option", "memlock", "true", prg);
            main = StartMain();
            Get<NumericBox>(main, "txtIntvBM").Text = "900";
            main.Close();
            Assert.Equal("250", IniFile.getIni("system", "intervalmel", prg));
        }
    }
}
