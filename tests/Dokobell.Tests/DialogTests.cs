/*
 * Drives the About dialog, the input dialog and the number box through private fields and handlers
 * reached by reflection. Each modal dialog is answered by a callback queued with Answer before the
 * click or ShowDialog that opens it. So every read happens inside the modal loop, and the
 * assertions run after the dialog returns.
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
    public class DialogTests : ProgramFolderTest
    {
        [Fact]
        public void VersionButtonShowsFileVersionAndCopyrightAndTheLinksHandTheirAddressesOn()
        {
            // An xdg-open first on PATH that records what it is handed.
            string bin = Path.Combine(Dir, "bin-xdg"), record = Path.Combine(bin, "record");
            Directory.CreateDirectory(bin);
            File.Delete(record);
            // The fake xdg-open appends its first argument to the record file, so every address
            // the links hand on becomes one line.
            File.WriteAllText(Path.Combine(bin, "xdg-open"), "#!/bin/sh\necho \"$1\" >> \"" + record + "\"\n");
            Process.Start("chmod", "+x " + Path.Combine(bin, "xdg-open")).WaitForExit();
            string path = Environment.GetEnvironmentVariable("PATH");
            // Prepended so this folder is searched first; the finally block restores the old PATH
            // even when an assertion fails.
            Environment.SetEnvironmentVariable("PATH", bin + ":" + path);
            try {
                frmMain main = StartMain();
                string version = null, copyright = null;
                Answer("frmVer", f => {
                    version = Get<Label>(f, "labelVersion").Text;
                    copyright = Get<Label>(f, "labelCopyright").Text;
                    foreach (string link in new[] { "linkWebURL", "linkMailAd" }) {
                        LinkLabel label = Get<LinkLabel>(f, link);
                        // OnLinkClicked is protected, so it is invoked by reflection with the
                        // label's first link, as a click would.
                        typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.NonPublic | BindingFlags.Instance)
                            .Invoke(label, new object[] { new LinkLabelLinkClickedEventArgs(label.Links[0]) });
                    }
                    f.Close();
                });
                Get<Button>(main, "btnVer").PerformClick();
                Assert.Equal("Version 1.00", version);
                Assert.StartsWith("Copyright (C) ", copyright);
                // The links are handed to another process that writes later, so this polls for
                // both lines; their order is not fixed, hence the sort below.
                Assert.True(Until(() => File.Exists(record) && File.ReadAllLines(record).Length == 2));
                Assert.Equal(new[] { "http://bellmaker.example/software/", "mailto:author@bellmaker.example" },
                    File.ReadAllLines(record).OrderBy(l => l));
            } finally {
                Environment.SetEnvironmentVariable("PATH", path);
            }
        }

        [Fact]
        public void InputBoxKeepsOkDisabledWhileEmptyAndCancelGivesNothing()
        {
            var box = new FormMyInputBox("名前", "題", string.Empty);
            Button ok = Get<Button>(box, "buttonOK");
            TextBox input = Get<TextBox>(box, "textBoxInput");
            bool atStart = true, typed = false, emptied = true;
            Answer("FormMyInputBox", f => {
                atStart = ok.Enabled;
                input.Text = "A";
                typed = ok.Enabled;
                input.Text = string.Empty;
                emptied = ok.Enabled;
                input.Text = "B";
                // B is typed before cancelling, so the empty result shows that Cancel discards the
                // text rather than the box merely being empty.
                f.DialogResult = DialogResult.Cancel;
            });
            Assert.Equal(DialogResult.Cancel, box.ShowDialog());
            Assert.False(atStart);
            Assert.True(typed);
            Assert.False(emptied);
            Assert.Equal(string.Empty, box.getInputedText());
        }

        [Fact]
        public void NumericBoxRefusesNonDigitsAndReadsZeroWhenEmptied()
        {
            var box = new NumericBox();
            box.Text = "1500";
            // Each bad value falls back to 1500: a letter, a sign, and 4294967296, one past the
            // largest uint.
            box.Text = "15x00";
            Assert.Equal("1500", box.Text);
            box.Text = "-1";
            Assert.Equal("1500", box.Text);
            box.Text = "4294967296";
            Assert.Equal("1500", box.Text);
            box.Text = string.Empty;
            Assert.Equal("0", box.Text);
        }
    }
}
