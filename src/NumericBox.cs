/*
 * Keeps the box's text always parseable as an unsigned 32-bit number by rewriting Text inside its
 * own change handler, and remembers the last accepted string to fall back on.
 */
using System;
using System.Globalization;
using System.Windows.Forms;

namespace Dokobell
{
    /// <summary>
    /// ミリ秒を入力するテキストボックス．数字のみ受け付け，空にされると 0 になる
    /// </summary>
    public class NumericBox : TextBox
    {
        //最後に受け付けた文字列
        private string validText = "0";

        /// <summary>
        /// 空にされたときは "0" にし、数字以外が入力・貼り付けされたとき、または uint の範囲を
        /// 超えたときは元に戻す。Text は常に uint として解釈できる
        /// </summary>
        protected override void OnTextChanged(EventArgs e)
        {
            uint value;
            if (Text == string.Empty)
            {
                Text = "0";
                SelectAll();
                return;
            }
            if (!uint.TryParse(Text, NumberStyles.None, CultureInfo.InvariantCulture, out value))
            {
                // Moves the caret back by the inserted length. Typing x at 2 in 1500 gives 15x00
                // with the caret at 3, so the caret becomes 3-(5-4)=2.
                int caret = Math.Max(0, SelectionStart - (Text.Length - validText.Length));
                Text = validText;
                SelectionStart = Math.Min(caret, validText.Length);
                return;
            }
            validText = Text;
            base.OnTextChanged(e);
        }
    }
}
