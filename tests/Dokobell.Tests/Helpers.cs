/*
 * Shared base for the tests: it empties the program folder of ini and wav files around each test,
 * writes fixtures there, reaches private members by reflection and pumps the message loop. Answer
 * queues a timer that acts on a modal form once it shows. Until polls while pumping, so timers and
 * handlers keep running.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;

namespace Dokobell.Tests
{
    /// <summary>
    /// Each test starts and ends with no ini or wav files beside Dokobell.exe.
    /// </summary>
    public abstract class ProgramFolderTest : IDisposable
    {
        protected static readonly string Dir = Path.GetDirectoryName(typeof(frmMain).Assembly.Location);

        protected ProgramFolderTest() { Clean(); }

        public void Dispose()
        {
            // Copied to an array first because disposing a form removes it from OpenForms, which
            // would break the enumeration.
            foreach (Form form in Application.OpenForms.Cast<Form>().ToArray()) form.Dispose();
            Clean();
        }

        static void Clean()
        {
            // Deletes every ini and wav file in the folder, not just those a test wrote.
            foreach (string f in Directory.GetFiles(Dir, "*.ini").Concat(Directory.GetFiles(Dir, "*.wav"))) File.Delete(f);
        }

        protected static string Ini(string name, string text)
        {
            string path = Path.Combine(Dir, name);
            File.WriteAllText(path, text, new UTF8Encoding(false));
            return path;
        }

        /// <summary>Writes a silent 8 kHz, 8-bit mono WAV file of the given length.</summary>
        protected static string Wav(string name, int ms)
        {
            string path = Path.Combine(Dir, name);
            // One byte per frame at 8000 frames a second gives 8 bytes per ms: 2000 ms makes 16000
            // data bytes and a RIFF size of 16036.
            int frames = ms * 8;
            using (var w = new BinaryWriter(File.Create(path))) {
                w.Write(Encoding.ASCII.GetBytes("RIFF")); w.Write(36 + frames); w.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
                w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(8000); w.Write(8000); w.Write((short)1); w.Write((short)8);
                // 128 is the midpoint of unsigned 8-bit samples, so the data is silent.
                w.Write(Encoding.ASCII.GetBytes("data")); w.Write(frames); w.Write(Enumerable.Repeat((byte)128, frames).ToArray());
            }
            return path;
        }

        protected static T Get<T>(object o, string field)
        {
            // Only private instance fields declared on the object's own type are found; an unknown
            // name makes GetField return null and this line throw.
            return (T)o.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        protected static object Call(object o, string method, params object[] args)
        {
            return o.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, args);
        }

        protected static string Status(SoundPlayer player)
        {
            return Get<object>(player, "playerStatus").ToString();
        }

        /// <summary>Pumps messages until the condition holds or the time runs out.</summary>
        protected static bool Until(Func<bool> condition, int ms = 5000)
        {
            var watch = Stopwatch.StartNew();
            while (!condition()) {
                if (watch.ElapsedMilliseconds > ms) return false;
                Application.DoEvents();
                System.Threading.Thread.Sleep(5);
            }
            return true;
        }

        protected static void Pump(int ms)
        {
            // The condition never holds, so this pumps for the full time.
            Until(() => false, ms);
        }

        /// <summary>Answers the next modal form of the given type name with the action.</summary>
        protected static void Answer(string typeName, Action<Form> action)
        {
            var timer = new Timer { Interval = 100 };
            // A Windows Forms timer ticks on the UI thread, also inside a modal dialog's loop. It
            // is disposed before the action runs so it acts once, and the action may queue further
            // answers.
            timer.Tick += (s, e) => {
                Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == typeName && f.Visible);
                if (form != null) {
                    timer.Dispose();
                    action(form);
                }
            };
            timer.Start();
        }

        protected static frmMain StartMain()
        {
            var main = new frmMain();
            main.Show();
            Application.DoEvents();
            return main;
        }
    }
}
