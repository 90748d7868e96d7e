using System.Windows.Forms;
using Xunit;

namespace Dokobell.Tests
{
    public class DialogTests : ProgramFolderTest
    {
        [Fact]
        public void VersionButtonShowsFileVersionAndCopyright()
        {
            frmMain main = StartMain();
            string version = null, copyright = null;
            Answer("frmVer", f => {
                version = Get<Label>(f, "labelVersion").Text;
                copyright = Get<Label>(f, "labelCopyright").Text;
                f.Close();
            });
            Get<Button>(main, "btnVer").PerformClick();
            Assert.Equal("Version 1.00", version);
            Assert.StartsWith("Copyright (C) ", copyright);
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
