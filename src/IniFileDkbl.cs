/*
 * Reads and writes per-sound playback settings in INI files kept in the executing assembly's
 * directory, and DkblIniType chooses which file. Each public method switches on that type: MELINI
 * uses melody.ini, DORINI uses door.ini, and MELCDINI uses a file found by CdLength. Each sound is
 * an INI section holding a file name and two time values. For MELCDINI the file is located lazily
 * by MelCDPathCheck and the path is cached. Setting DkblIniType or CdLength clears that cache, so
 * the next call searches again. When no CD file is found, writes and deletes do nothing and reads
 * return empty values or zero.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.IO;
using System.Reflection;

namespace Dokobell
{
    public class IniFileDkbl : System.ComponentModel.Component
    {
        const string FileNameMelodyIni = "melody.ini";
        const string FileNameDoorIni = "door.ini";

        const string IniKeyMelFile = "melody_file";
        const string IniKeyDorFile = "door_file";
        const string IniKeyMelPlay = "time_play_melody";
        const string IniKeyMelStop = "time_stop_melody";
        const string IniKeyDorPlay = "time_play_door";
        const string IniKeyDorStop = "time_stop_door";

        /// <summary>
        /// Becomes true once a search has run, even one that found nothing, so a failed search is
        /// not repeated until the type or length changes.
        /// </summary>
        bool melCDPathPrepared = false;
        /// <summary>
        /// Cached result of MelCDPathCheck; empty means no matching CD file was found or no search
        /// has run yet.
        /// </summary>
        string fullPathMelCDIni = String.Empty;

        private System.ComponentModel.IContainer components = null;

        public IniFileDkbl()
        {
            InitializeComponent();
        }

        private EnumDkblIniType _dkblIniType;
        [Description("操作するINIファイルのタイプを示します。")]
        public EnumDkblIniType DkblIniType
        {
            get { return this._dkblIniType; }
            set
            {
                this._dkblIniType = value;
                // Clearing both fields makes the next MELCDINI call run MelCDPathCheck again
                // instead of reusing a path chosen for another type.
                this.melCDPathPrepared = false;
                this.fullPathMelCDIni = String.Empty;
            }
        }

        private UInt32 _cdLength = 0;
        [Description("発車メロディー(CD)のCDの長さをミリ秒で表します。")]
        public UInt32 CdLength
        {
            get { return this._cdLength; }
            set
            {
                this._cdLength = value;
                // The CD file name contains the length, so a path cached for the old length would
                // point at the wrong file.
                this.melCDPathPrepared = false;
                this.fullPathMelCDIni = String.Empty;
            }
        }

        /// <summary>
        /// Combines the directory of the executing assembly with the fixed name, e.g. an assembly
        /// in dir\app.exe gives dir\melody.ini.
        /// </summary>
        public static string FullPathMelodyIni()
        {
            return Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), FileNameMelodyIni);
        }

        public static string FullPathDoorIni()
        {
            return Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), FileNameDoorIni);
        }

        /// <summary>
        /// Stores the file name and the two times as separate keys under the section soundName. The
        /// MELCDINI branch writes only the two times and never a file key.
        /// </summary>
        public void writeMelDorIni(string soundName, string fileName, UInt32 timeFrom, UInt32 timeTo)
        {
            switch (this._dkblIniType)
            {
                case EnumDkblIniType.MELINI:
                    IniFile.writeIni(soundName, IniKeyMelFile, fileName, FullPathMelodyIni());
                    IniFile.writeIni(soundName, IniKeyMelPlay, timeFrom.ToString(), FullPathMelodyIni());
                    IniFile.writeIni(soundName, IniKeyMelStop, timeTo.ToString(), FullPathMelodyIni());
                    break;
                case EnumDkblIniType.DORINI:
                    IniFile.writeIni(soundName, IniKeyDorFile, fileName, FullPathDoorIni());
                    IniFile.writeIni(soundName, IniKeyDorPlay, timeFrom.ToString(), FullPathDoorIni());
                    IniFile.writeIni(soundName, IniKeyDorStop, timeTo.ToString(), FullPathDoorIni());
                    break;
                case EnumDkblIniType.MELCDINI:
                    this.MelCDPathCheck();
                    // An empty path means the search found no CD file, so nothing is written.
                    if (this.fullPathMelCDIni != String.Empty)
                    {
                        IniFile.writeIni(soundName, IniKeyMelPlay, timeFrom.ToString(), this.fullPathMelCDIni);
                        IniFile.writeIni(soundName, IniKeyMelStop, timeTo.ToString(), this.fullPathMelCDIni);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// MELCDINI always returns empty because its file holds no file key; the path check still
        /// runs and fills the cache as a side effect.
        /// </summary>
        public string getFileName(string soundName)
        {
            switch (this._dkblIniType)
            {
                case EnumDkblIniType.MELINI:
                    return IniFile.getIni(soundName, IniKeyMelFile, FullPathMelodyIni());
                case EnumDkblIniType.DORINI:
                    return IniFile.getIni(soundName, IniKeyDorFile, FullPathDoorIni());
                case EnumDkblIniType.MELCDINI:
                    this.MelCDPathCheck();
                    return String.Empty;
                default:
                    return String.Empty;
            }
        }

        /// <summary>
        /// Values come from getIniInt on the play key of the selected file; MELCDINI with no file
        /// found, or an unlisted type, gives 0.
        /// </summary>
        public UInt32 getTimeFrom(string soundName)
        {
            switch (this._dkblIniType)
            {
                case EnumDkblIniType.MELINI:
                    return IniFile.getIniInt(soundName, IniKeyMelPlay, FullPathMelodyIni());
                case EnumDkblIniType.DORINI:
                    return IniFile.getIniInt(soundName, IniKeyDorPlay, FullPathDoorIni());
                case EnumDkblIniType.MELCDINI:
                    this.MelCDPathCheck();
                    if (this.fullPathMelCDIni != String.Empty)
                    {
                        return IniFile.getIniInt(soundName, IniKeyMelPlay, this.fullPathMelCDIni);
                    }
                    return 0;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Mirrors getTimeFrom but reads the stop key.
        /// </summary>
        public UInt32 getTimeTo(string soundName)
        {
            switch (this._dkblIniType)
            {
                case EnumDkblIniType.MELINI:
                    return IniFile.getIniInt(soundName, IniKeyMelStop, FullPathMelodyIni());
                case EnumDkblIniType.DORINI:
                    return IniFile.getIniInt(soundName, IniKeyDorStop, FullPathDoorIni());
                case EnumDkblIniType.MELCDINI:
                    this.MelCDPathCheck();
                    if (this.fullPathMelCDIni != String.Empty)
                    {
                        return IniFile.getIniInt(soundName, IniKeyMelStop, this.fullPathMelCDIni);
                    }
                    return 0;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Removes the whole soundName section, so its file name and both times go at once.
        /// </summary>
        public void delMelDorIni(string soundName)
        {
            switch (this._dkblIniType)
            {
                case EnumDkblIniType.MELINI:
                    IniFile.delIniSection(soundName, FullPathMelodyIni());
                    break;
                case EnumDkblIniType.DORINI:
                    IniFile.delIniSection(soundName, FullPathDoorIni());
                    break;
                case EnumDkblIniType.MELCDINI:
                    this.MelCDPathCheck();
                    if (this.fullPathMelCDIni != String.Empty)
                    {
                        IniFile.delIniSection(soundName, this.fullPathMelCDIni);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Section names are the sound names; MELCDINI with no file found, or an unlisted type,
        /// gives an empty array rather than null.
        /// </summary>
        public string[] getMelDorIniSounds()
        {
            switch (this._dkblIniType)
            {
                case EnumDkblIniType.MELINI:
                    return IniFile.getIniSections(FullPathMelodyIni());
                case EnumDkblIniType.DORINI:
                    return IniFile.getIniSections(FullPathDoorIni());
                case EnumDkblIniType.MELCDINI:
                    this.MelCDPathCheck();
                    if (this.fullPathMelCDIni != String.Empty)
                    {
                        return IniFile.getIniSections(this.fullPathMelCDIni);
                    }
                    return new string[] { };
                default:
                    return new string[] { };
            }
        }

        /// <summary>
        /// Looks in the assembly's directory, first for the exact name and then for a suffixed
        /// variant. For example, CdLength 4500 first tries dokobell_cdmel_4500.ini and, if that is
        /// absent, dokobell_cdmel_4500_*.ini.
        /// </summary>
        private void MelCDPathCheck()
        {
            if (!this.melCDPathPrepared)
            {
                // The flag is set before the search, so a search that finds nothing is still
                // treated as done.
                this.melCDPathPrepared = true;
                string[] pathList =
                    Directory.GetFiles(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
                        "dokobell_cdmel_" + this._cdLength.ToString() + ".ini");
                if (pathList.Length > 0)
                {
                    this.fullPathMelCDIni = pathList[0];
                }
                else
                {
                    // The wildcard accepts any suffix after the length. When several files match,
                    // the first element of the result is taken, and Directory.GetFiles does not
                    // guarantee any order.
                    pathList =
                        Directory.GetFiles(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
                            "dokobell_cdmel_" + this._cdLength.ToString() + "_*.ini");
                    if (pathList.Length > 0)
                    {
                        this.fullPathMelCDIni = pathList[0];
                    }
                    else
                    {
                        this.fullPathMelCDIni = String.Empty;
                    }
                }
            }
        }

        /// <summary>
        /// When disposing is true, releases the designer container before the base Component
        /// cleanup.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }

        /// <summary>
        /// Selects the target file. MELINI and DORINI use fixed file names, while MELCDINI uses the
        /// file chosen by CdLength.
        /// </summary>
        public enum EnumDkblIniType
        {
            MELINI,
            DORINI,
            MELCDINI,
        }
    }
}
