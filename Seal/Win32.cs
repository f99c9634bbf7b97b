/*
 * Holds small Windows helpers: a name-and-link record for the About box, a drive-letter mapper and
 * the ShellExecuteEx declaration. SubstituteDrive calls DefineDosDevice to map the first free
 * letter, searching from Z: down to D:, onto its folder and records that letter in DriveNumber.
 * Its remove method takes a drive number, such as DriveNumber, and clears DriveNumber only when it
 * undoes that same mapping.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace Seal
{
    /// <summary>
    /// A third-party component named in the About box.
    /// </summary>
    public class ExternallyProduct
    {
        public string Name { get; }
        public string Url { get; }

        public ExternallyProduct(string name, string url)
        {
            Name = name;
            Url = url;
        }
    }
}

namespace Seal.Win32
{
    /// <summary>
    /// Maps a free drive letter onto a folder to shorten paths below it. Where no drive can be
    /// mapped, substituteDrive returns the folder itself.
    /// </summary>
    public class SubstituteDrive
    {
        /// <summary>
        /// Passed as the flags of DefineDosDevice to take a mapping away; the 0 used in
        /// substituteDrive creates one instead.
        /// </summary>
        private const int DDD_REMOVE_DEFINITION = 2;
        private readonly string Folder;
        /// <summary>
        /// 0 = A: ... 25 = Z:, or -1 when no drive is mapped.
        /// </summary>
        public int DriveNumber { get; private set; } = -1;

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool DefineDosDevice(int flags, string deviceName, string targetPath);

        public SubstituteDrive(string folder)
        {
            Folder = folder;
        }

        public string substituteDrive()
        {
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                try
                {
                    // Letters of the drives that already exist, upper-cased, so none of them is
                    // mapped over; an exception here lands in the catch and the folder is
                    // returned.
                    var used = DriveInfo.GetDrives().Select(d => char.ToUpperInvariant(d.Name[0])).ToList();
                    // Tries Z: first and stops at D:, so A: to C: are never used; for example,
                    // with Z: taken, Y: is tried next.
                    for (int number = 25; number >= 3; number--)
                    {
                        string drive = (char)('A' + number) + ":";
                        if (!used.Contains(drive[0]) && DefineDosDevice(0, drive, Folder))
                        {
                            DriveNumber = number;
                            return drive;
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
            // Reached on a non-NT platform, when every letter is in use or refused, or after an
            // exception; the caller then simply gets the long path.
            return Folder;
        }

        public bool remove(int driveNumber)
        {
            // Only 0 (A:) to 25 (Z:) name a drive; anything else returns false without a system
            // call.
            if (driveNumber < 0 || driveNumber > 25)
            {
                return false;
            }
            bool ret = DefineDosDevice(DDD_REMOVE_DEFINITION, (char)('A' + driveNumber) + ":", Folder);
            // A successful remove of another letter leaves DriveNumber as it was.
            if (ret && driveNumber == DriveNumber)
            {
                DriveNumber = -1;
            }
            return ret;
        }
    }
}

namespace Seal.Scoal
{
    public static class ShellExecuteExtra
    {
        /// <summary>
        /// Marshalled in field order, which must follow the SHELLEXECUTEINFOW layout; Size has to
        /// hold the struct's byte size before the call.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct ShellExecuteInfo
        {
            public int Size;
            public uint Mask;
            public IntPtr Hwnd;
            public string Verb;
            public string File;
            public string Parameters;
            public string Directory;
            public int Show;
            public IntPtr InstApp;
            public IntPtr IDList;
            public string Class;
            public IntPtr HkeyClass;
            public uint HotKey;
            public IntPtr Icon;
            public IntPtr Process;
        }

        [DllImport("shell32.dll", EntryPoint = "ShellExecuteExW", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool ShellExecuteEx(ref ShellExecuteInfo info);
    }
}
