/*
 * Tests the melody and door editor, sound groups, the disc list lookup and the ini reader. Editor
 * tests queue their whole script with Answer before clicking the button that opens the editor
 * modally. They then assert on values captured inside the editor and on the main form once it
 * closes. Each nested dialog gets its own Answer, since each one is used up by a single form.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace Dokobell.Tests
{
    public class ListTests : ProgramFolderTest
    {
        /// <summary>
        /// Fills the input box and closes it with the given result by setting DialogResult.
        /// </summary>
        static void Type(Form form, string text, DialogResult result)
        {
            Get<TextBox>(form, "textBoxInput").Text = text;
            form.DialogResult = result;
        }

        [Fact]
        public void EditorSavesAndDeletesEntriesAndTheMainListFollows()
        {
            string wav = Wav("m.wav", 2000);
            frmMain main = StartMain();
            bool moved = false;
            string[] afterSave = null, afterDelete = null;
            Answer("frmEdit", edit => {
                var drop = new DataObject(DataFormats.FileDrop, new[] { wav });
                // The drop handler is called directly with a file-drop payload holding the new wav
                // path.
                Call(edit, "txtFile_DragDrop", edit, new DragEventArgs(drop, 0, 0, 0, DragDropEffects.All, DragDropEffects.All));
                Get<NumericBox>(edit, "txtPlay").Text = "100";
                Get<NumericBox>(edit, "txtStop").Text = "1500";
                // Queued before the click that opens the name box; the second save needs a fresh
                // Answer.
                Answer("FormMyInputBox", box => Type(box, "発車1", DialogResult.OK));
                Get<Button>(edit, "btnSaveTitle").PerformClick();
                Answer("FormMyInputBox", box => Type(box, "発車2", DialogResult.OK));
                Get<Button>(edit, "btnSaveTitle").PerformClick();
                ComboBox title = Get<ComboBox>(edit, "cmbTitle");
                afterSave = title.Items.Cast<string>().ToArray();

                Get<Button>(edit, "btnPlyStp").PerformClick();
                // The label holds the position in ms; playback from 100 must pass 300 within the
                // default wait.
                moved = Until(() => int.Parse(Get<Label>(edit, "labelTmTime").Text) > 300);
                Get<Button>(edit, "btnPlyStp").PerformClick();

                Answer("MessageBoxForm", box => box.DialogResult = DialogResult.Yes);
                Get<Button>(edit, "btnDelTitle").PerformClick();
                afterDelete = title.Items.Cast<string>().ToArray();
                title.Text = "発車1";
                // Setting Text raises no commit event, so the handler is called to load the
                // remaining entry.
                Call(edit, "cmbTitle_SelectionChangeCommitted", title, EventArgs.Empty);
                edit.Close();
            });
            Get<Button>(main, "btnEditMel").PerformClick();

            // (なし) leads, then the saved names in save order.
            Assert.Equal(new[] { "(なし)", "発車1", "発車2" }, afterSave);
            Assert.True(moved);
            Assert.Equal(new[] { "(なし)", "発車1" }, afterDelete);
            ComboBox melody = Get<ComboBox>(main, "cmbMelody");
            Assert.Equal(new object[] { "(なし)", "発車1" }, melody.Items.Cast<object>());
            Assert.Equal("発車1", melody.Text);
            // The main player picked up the stop point saved as 1500.
            Assert.Equal(1500u, Get<SoundPlayer>(main, "soundPlayerMel").TimeTo);
            // The ini keeps the dropped path exactly as it was given.
            Assert.Equal(wav, IniFile.getIni("発車1", "melody_file", IniFileDkbl.FullPathMelodyIni()));
        }

        [Fact]
        public void DoorPreviewStopsByItselfAtItsStopPoint()
        {
            Wav("d.wav", 1000);
            // The door entry plays from 100 and stops at 400; selecteddor makes the editor open on
            // it.
            Ini("door.ini", "[D1]\ndoor_file=d.wav\ntime_play_door=100\ntime_stop_door=400\n");
            Ini("dokobell.ini", "[system]\nselecteddor=D1\n");
            frmMain main = StartMain();
            bool stopped = false;
            string position = null;
            Answer("frmEdit", edit => {
                Button play = Get<Button>(edit, "btnPlyStp");
                play.PerformClick();
                // The button caption returning to its play text shows that playback ended without
                // a second click.
                stopped = Until(() => play.Text == "再生(&P)");
                position = Get<Label>(edit, "labelTmTime").Text;
                edit.Close();
            });
            Get<Button>(main, "btnEditDor").PerformClick();
            Assert.True(stopped);
            // Playback halts exactly at the stop point, not at the 1000 ms end of the file.
            Assert.Equal("400", position);
        }

        [Fact]
        public void SoundGroupIsRegisteredChosenRestoredAndDeleted()
        {
            Ini("melody.ini", "[M1]\nmelody_file=m.wav\n");
            Ini("door.ini", "[D1]\ndoor_file=d.wav\n");
            // soundgrp=true turns on the group controls used below.
            Ini("dokobell.ini", "[option]\nsoundgrp=true\n");
            frmMain main = StartMain();
            ComboBox melody = Get<ComboBox>(main, "cmbMelody"), door = Get<ComboBox>(main, "cmbDoor"), group = Get<ComboBox>(main, "cmbSoundGrp");
            melody.Text = "M1";
            Call(main, "cmbMelody_SelectionChangeCommitted", melody, EventArgs.Empty);
            door.Text = "D1";
            Call(main, "cmbDoor_SelectionChangeCommitted", door, EventArgs.Empty);
            Answer("FormMyInputBox", box => Type(box, "G1", DialogResult.OK));
            Get<Button>(main, "btnSaveGrp").PerformClick();
            Assert.Equal("G1", group.Text);

            // The melody is cleared first so that choosing G1 must restore it.
            melody.SelectedIndex = 0;
            Call(main, "cmbMelody_SelectionChangeCommitted", melody, EventArgs.Empty);
            group.Text = "G1";
            Call(main, "cmbSoundGrp_SelectionChangeCommitted", group, EventArgs.Empty);
            Assert.Equal("M1", melody.Text);
            Assert.Equal("D1", door.Text);
            main.Close();

            // A fresh form shows the group and its melody, so closing saved the choice.
            main = StartMain();
            group = Get<ComboBox>(main, "cmbSoundGrp");
            Assert.Equal("G1", group.Text);
            Assert.Equal("M1", Get<ComboBox>(main, "cmbMelody").Text);
            Answer("MessageBoxForm", box => box.DialogResult = DialogResult.Yes);
            Get<Button>(main, "btnDelGrp").PerformClick();
            Assert.Equal(new object[] { "(なし)" }, group.Items.Cast<object>());
            Assert.Equal("(なし)", Get<ComboBox>(main, "cmbDoor").Text);
            // Deleting the only group leaves soundgrp.ini with no sections.
            Assert.Empty(IniFile.getIniSections(Path.Combine(Dir, "soundgrp.ini")));
        }

        [Fact]
        public void CdListFileIsFoundByExactNameThenBySuffix()
        {
            // Only a name with a suffix after the length exists yet, so the list is found by
            // suffix.
            Ini("dokobell_cdmel_5000_disc.ini", "[曲1]\ntime_play_melody=1000\n");
            var cd = new IniFileDkbl { DkblIniType = IniFileDkbl.EnumDkblIniType.MELCDINI, CdLength = 5000 };
            Assert.Equal(new[] { "曲1" }, cd.getMelDorIniSounds());
            Assert.Equal(1000u, cd.getTimeFrom("曲1"));
            // Now the exact name exists and wins over the suffixed file.
            Ini("dokobell_cdmel_5000.ini", "[曲2]\n");
            cd.CdLength = 5000;
            Assert.Equal(new[] { "曲2" }, cd.getMelDorIniSounds());
            // No file for 4000 gives an empty list.
            cd.CdLength = 4000;
            Assert.Empty(cd.getMelDorIniSounds());
        }

        [Fact]
        public void IniFileFollowsTheProfileRules()
        {
            // Spaces around section names, keys and values are trimmed, and the lookups below
            // differ in case.
            var text = new StringBuilder("[ Sec ]\n Key = 12ab \nother=x\n\n[Next]\nk=v\n");
            for (int i = 0; i < 100; i++) text.Append("[section number " + i + "]\n");
            string path = Ini("rules.ini", text.ToString());
            Assert.Equal("12ab", IniFile.getIni("sec", "KEY", path));
            // Only leading digits count: 12ab reads as 12 and x as 0.
            Assert.Equal(12u, IniFile.getIniInt("Sec", "Key", path));
            Assert.Equal(0u, IniFile.getIniInt("Sec", "other", path));
            // Two sections plus the hundred appended ones.
            Assert.Equal(102, IniFile.getIniSections(path).Length);
            Assert.Equal("section number 99", IniFile.getIniSections(path).Last());

            IniFile.writeIni("Sec", "added", "1", path);
            IniFile.delIniKey("Sec", "key", path);
            IniFile.delIniSection("Next", path);
            Assert.Equal(string.Empty, IniFile.getIni("Sec", "Key", path));
            Assert.Equal("1", IniFile.getIni("Sec", "added", path));
            Assert.Equal(string.Empty, IniFile.getIni("Next", "k", path));
            Assert.Equal(101, IniFile.getIniSections(path).Length);
            // The new key follows the section's last key, lines end in CRLF, and a blank line
            // still separates the next section.
            Assert.Contains("other=x\r\nadded=1\r\n\r\n", File.ReadAllText(path));
        }
    }
}
