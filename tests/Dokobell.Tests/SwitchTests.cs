/*
 * Tests turning the bell on and off by button, tray menu, disc mode and a file-based external
 * switch, plus hiding to the tray and single-instance start. Bell writes a shared set of wavs and
 * ini entries. The players' status names, positions, and auto-repeat and auto-stop events show
 * what they do, polled with Until while the message loop runs. Turning on waits the pre-play
 * interval and then loops the melody; turning off stops it and plays the door sound once up to its
 * stop point.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace Dokobell.Tests
{
    public class SwitchTests : ProgramFolderTest
    {
        /// <summary>
        /// Melody files are 300 and 400 ms, the door plays 0 to 200 of a 300 ms file, and the
        /// pauses are 200 for the melody and 100 for the door; extra lines join the system section.
        /// </summary>
        void Bell(string extra)
        {
            Wav("m1.wav", 300);
            Wav("m2.wav", 400);
            Wav("d.wav", 300);
            Ini("melody.ini", "[M1]\nmelody_file=m1.wav\n[M2]\nmelody_file=m2.wav\n");
            Ini("door.ini", "[D1]\ndoor_file=d.wav\ntime_play_door=0\ntime_stop_door=200\n");
            Ini("dokobell.ini", "[system]\nselectedmel=M1\nselecteddor=D1\nintervalmel=200\nintervaldor=100\n" + extra);
        }

        [Fact]
        public void OnPlaysTheMelodyAfterItsPauseAndRepeatsOffPlaysTheDoorOnce()
        {
            Bell(string.Empty);
            frmMain main = StartMain();
            SoundPlayer mel = Get<SoundPlayer>(main, "soundPlayerMel"), dor = Get<SoundPlayer>(main, "soundPlayerDor");
            int repeats = 0, doorStops = 0;
            mel.AutoRepeated += (s, e) => repeats++;
            dor.AutoStopped += (s, e) => doorStops++;

            var watch = Stopwatch.StartNew();
            Get<Button>(main, "btnOnBtn").PerformClick();
            Assert.Equal("ON", Get<Label>(main, "labelSwchSt").Text);
            Assert.Equal("INTERVALPRE", Status(mel));
            Assert.True(Until(() => Status(mel) == "PLAYING"));
            // At least the 200 ms pause passed, less a little timer slack.
            Assert.InRange(watch.ElapsedMilliseconds, 180, 2000);
            // Two repeats of the 300 ms melody show that it loops until turned off.
            Assert.True(Until(() => repeats == 2));
            Assert.Equal("PLAYING", Status(mel));

            // Entering the dummy box turns the bell off; the handler is called directly.
            Call(main, "txtDummy_Enter", null, EventArgs.Empty);
            Assert.Equal("OFF", Get<Label>(main, "labelSwchSt").Text);
            Assert.Equal("STOPPED", Status(mel));
            Assert.Equal("INTERVALPRE", Status(dor));
            Assert.True(Until(() => Status(dor) == "PLAYING"));
            Assert.True(Until(() => doorStops == 1));
            Assert.Equal(200u, dor.GetPosition());
            Assert.Equal("STOPPED", Status(dor));
            // Half a second more shows that the door does not play again.
            Pump(500);
            Assert.Equal(1, doorStops);
            Assert.Equal("STOPPED", Status(mel));
        }

        [Fact]
        public void MelodyChosenFromTheTrayWhileOnStartsAtOnce()
        {
            Bell(string.Empty);
            frmMain main = StartMain();
            SoundPlayer mel = Get<SoundPlayer>(main, "soundPlayerMel");
            Get<Button>(main, "btnOnBtn").PerformClick();
            var menu = Get<ToolStripMenuItem>(main, "menuItemMelody");
            // The menu is built when it opens, ticking the current melody.
            Call(main, "menuItemMelody_DropDownOpening", menu, EventArgs.Empty);
            var items = menu.DropDownItems.Cast<ToolStripMenuItem>().ToArray();
            Assert.Equal(new[] { "(なし)", "M1", "M2" }, items.Select(i => i.Text));
            Assert.Equal(new[] { false, true, false }, items.Select(i => i.Checked));

            // Picking a melody while on loads and plays it at once, with no pause.
            items[2].PerformClick();
            Assert.Equal("M2", Get<ComboBox>(main, "cmbMelody").Text);
            Assert.EndsWith("m2.wav", mel.FileName);
            Assert.Equal(400u, mel.GetLength());
            Assert.Equal("PLAYING", Status(mel));
        }

        [Fact]
        public void CdModeListsTheRangesForTheDiscAndADiscChangeRebuildsThem()
        {
            // DOKOBELL_CD names the wav the program reads as the disc; its 5000 ms length picks
            // dokobell_cdmel_5000.ini.
            Environment.SetEnvironmentVariable("DOKOBELL_CD", Wav("disc.wav", 5000));
            Ini("dokobell_cdmel_5000.ini", "[曲1]\ntime_play_melody=1000\ntime_stop_melody=2000\n");
            // This file is for a 3000 ms disc and is not listed yet.
            Ini("dokobell_cdmel_3000_b.ini", "[曲2]\n");
            try {
                frmMain main = StartMain();
                ComboBox list = Get<ComboBox>(main, "cmbMelCD");
                Get<CheckBox>(main, "chkUseCD").Checked = true;
                Assert.Equal(new object[] { "(なし)", "曲1" }, list.Items.Cast<object>());
                list.Text = "曲1";
                Call(main, "cmbMelCD_SelectionChangeCommitted", list, EventArgs.Empty);
                SoundPlayer mel = Get<SoundPlayer>(main, "soundPlayerMel");
                Get<Button>(main, "btnOnBtn").PerformClick();
                Assert.True(Until(() => Status(mel) == "PLAYING"));
                // Disc playback stays inside the 1000 to 2000 range of the chosen entry.
                Assert.InRange(mel.GetPosition(), 1000u, 2000u);

                // The disc shrinks to 3000 ms; after the message reaches WndProc, the list is
                // rebuilt from the suffixed 3000 file.
                Wav("disc.wav", 3000);
                var message = new object[] { Message.Create(main.Handle, 0x0219, (IntPtr)0x8000, IntPtr.Zero) };
                typeof(frmMain).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(main, message);
                Assert.Equal(new object[] { "(なし)", "曲2" }, list.Items.Cast<object>());
            } finally {
                Environment.SetEnvironmentVariable("DOKOBELL_CD", null);
            }
        }

        /// <summary>
        /// Writes a file used as the serial port, holding 0, and saves its path with the external
        /// switch ticked.
        /// </summary>
        string FileSwitch()
        {
            string port = Path.Combine(Dir, "switch.ini");
            File.WriteAllText(port, "0");
            Bell("extswitch=True\nserialport=" + port + "\n");
            return port;
        }

        [Fact]
        public void FileSwitchOnTheSavedPortTurnsTheBellOnAndOffAndIsClosedWhileEditing()
        {
            string port = FileSwitch();
            frmMain main = StartMain();
            // The saved port is shown with a trailing asterisk.
            Assert.Equal(port + "*", Get<ComboBox>(main, "cmbSerial").Text);
            SoundPlayer mel = Get<SoundPlayer>(main, "soundPlayerMel"), dor = Get<SoundPlayer>(main, "soundPlayerDor");
            Label state = Get<Label>(main, "labelSwchSt");

            // Writing 1 to the file turns the bell on, and 0 turns it off.
            File.WriteAllText(port, "1");
            Assert.True(Until(() => state.Text == "ON"));
            Assert.True(Until(() => Status(mel) == "PLAYING"));
            File.WriteAllText(port, "0");
            Assert.True(Until(() => state.Text == "OFF"));
            Assert.Equal("STOPPED", Status(mel));
            Assert.True(Until(() => Status(dor) == "PLAYING"));

            string whileEditing = null;
            Answer("frmEdit", edit => {
                // While the editor is open the switch is not read, so the state stays OFF; the 1
                // left in the file turns the bell on after the editor closes.
                File.WriteAllText(port, "1");
                Pump(300);
                whileEditing = state.Text;
                edit.Close();
            });
            Get<Button>(main, "btnEditDor").PerformClick();
            Assert.Equal("OFF", whileEditing);
            Assert.True(Until(() => state.Text == "ON"));
            main.Close();
            // Closing saves the port path without the asterisk.
            Assert.Equal(port, IniFile.getIni("system", "serialport", Path.Combine(Dir, "dokobell.ini")));
        }

        [Fact]
        public void SavedPortIsLeftClosedUntilTheExternalSwitchIsTicked()
        {
            string port = Path.Combine(Dir, "switch.ini");
            // The file already reads 1, yet without extswitch the port stays closed until the box
            // is ticked.
            File.WriteAllText(port, "1");
            Bell("serialport=" + port + "\n");
            frmMain main = StartMain();
            Label state = Get<Label>(main, "labelSwchSt");
            Pump(500);
            Assert.Equal("OFF", state.Text);
            Get<CheckBox>(main, "chkSerial").Checked = true;
            Assert.True(Until(() => state.Text == "ON"));
        }

        [Fact]
        public void MinimisingWithTheSwitchInUseHidesToTheTrayAndTheTrayBringsItBack()
        {
            FileSwitch();
            // Minimising needs a window manager; Xvfb has none of its own.
            using (Process wm = Process.Start(new ProcessStartInfo("openbox") { UseShellExecute = false, RedirectStandardError = true })) {
                try {
                    // Gives the window manager time to start.
                    System.Threading.Thread.Sleep(1000);
                    frmMain main = StartMain();
                    NotifyIcon icon = Get<NotifyIcon>(main, "notifyIconDoko");
                    // With the switch in use, minimising hides the form and shows the tray icon.
                    main.WindowState = FormWindowState.Minimized;
                    Assert.True(Until(() => !main.Visible));
                    Assert.True(icon.Visible);
                    // A left click on the icon restores the form and hides the icon.
                    Call(main, "notifyIconDoko_MouseClick", null, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
                    Assert.True(Until(() => main.Visible && main.WindowState == FormWindowState.Normal));
                    Assert.False(icon.Visible);

                    main.WindowState = FormWindowState.Minimized;
                    Assert.True(Until(() => !main.Visible));
                    Get<ToolStripMenuItem>(main, "menuItemDispWindow").PerformClick();
                    Assert.True(Until(() => main.Visible && main.WindowState == FormWindowState.Normal));

                    main.WindowState = FormWindowState.Minimized;
                    Assert.True(Until(() => !main.Visible));
                    // Exiting from the tray disposes the form, hides the icon and still saves the
                    // ini.
                    Get<ToolStripMenuItem>(main, "menuItemExit").PerformClick();
                    Assert.True(main.IsDisposed);
                    Assert.False(icon.Visible);
                    Assert.Equal("1.00", IniFile.getIni("system", "version", Path.Combine(Dir, "dokobell.ini")));
                } finally {
                    wm.Kill();
                }
            }
        }

        [Fact]
        public void SecondStartExitsWhileTheFirstRuns()
        {
            // Runs Dokobell.exe in separate processes from the program folder; the second must
            // exit within 10 s while the first keeps running, and the first is killed afterwards.
            var start = new ProcessStartInfo("mono", "Dokobell.exe") { WorkingDirectory = Dir, UseShellExecute = false };
            using (Process first = Process.Start(start)) {
                try {
                    System.Threading.Thread.Sleep(3000);
                    using (Process second = Process.Start(start)) {
                        Assert.True(second.WaitForExit(10000));
                    }
                    Assert.False(first.HasExited);
                } finally {
                    first.Kill();
                    first.WaitForExit();
                }
            }
        }
    }
}
