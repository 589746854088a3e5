// Stand-in for the cabinet hardware (not the game's code): a raw-mode pseudo-terminal linked at a
// device path, so the game's own SerialPort code opens it as it opens the real serial device.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace Cabinet
{
    internal sealed class Pty
    {
        const int O_RDWR = 2, O_NOCTTY = 0x100, TCSANOW = 0;

        [DllImport("libc", SetLastError = true)] static extern int posix_openpt(int flags);
        [DllImport("libc", SetLastError = true)] static extern int grantpt(int fd);
        [DllImport("libc", SetLastError = true)] static extern int unlockpt(int fd);
        [DllImport("libc", SetLastError = true)] static extern int ptsname_r(int fd, byte[] buf, IntPtr len);
        [DllImport("libc", SetLastError = true)] static extern int open(string path, int flags);
        [DllImport("libc", SetLastError = true)] static extern int tcgetattr(int fd, byte[] termios);
        [DllImport("libc", SetLastError = true)] static extern int tcsetattr(int fd, int when, byte[] termios);
        [DllImport("libc")] static extern void cfmakeraw(byte[] termios);
        [DllImport("libc", SetLastError = true)] static extern IntPtr read(int fd, byte[] buf, IntPtr count);
        [DllImport("libc", SetLastError = true)] static extern IntPtr write(int fd, byte[] buf, IntPtr count);

        readonly int master;
        readonly int slave; // held open so the master never sees a hang-up while the game is away
        readonly object writeLock = new object();
        public readonly string Link, SlavePath;

        public Pty(string link)
        {
            Link = link;
            master = posix_openpt(O_RDWR | O_NOCTTY);
            if (master < 0 || grantpt(master) != 0 || unlockpt(master) != 0)
                throw new IOException("posix_openpt failed, errno " + Marshal.GetLastPInvokeError());
            byte[] name = new byte[128];
            if (ptsname_r(master, name, (IntPtr)name.Length) != 0)
                throw new IOException("ptsname_r failed, errno " + Marshal.GetLastPInvokeError());
            SlavePath = Encoding.ASCII.GetString(name, 0, Array.IndexOf(name, (byte)0));
            slave = open(SlavePath, O_RDWR | O_NOCTTY);
            byte[] termios = new byte[256]; // larger than struct termios; only libc reads it
            if (slave < 0 || tcgetattr(slave, termios) != 0)
                throw new IOException("opening " + SlavePath + " failed, errno " + Marshal.GetLastPInvokeError());
            cfmakeraw(termios);
            tcsetattr(slave, TCSANOW, termios);

            RemoveLink(link, null);
            File.CreateSymbolicLink(link, SlavePath);
        }

        /// <summary>Removes a symbolic link at path (only one pointing at target, unless target is null).</summary>
        static void RemoveLink(string path, string target)
        {
            FileInfo info = new FileInfo(path);
            if (info.LinkTarget == null)
            {
                if (info.Exists)
                    throw new IOException(path + " exists and is not a link; not replacing it");
                return;
            }
            if (target == null || info.LinkTarget == target)
                info.Delete();
        }

        public void RemoveLink()
        {
            try { RemoveLink(Link, SlavePath); } catch (Exception) { }
        }

        /// <summary>Blocks until the game writes; returns the number of bytes read (0 or less on error).</summary>
        public int Read(byte[] buf)
        {
            return (int)read(master, buf, (IntPtr)buf.Length);
        }

        public void Write(params byte[] data)
        {
            lock (writeLock)
                write(master, data, (IntPtr)data.Length);
        }
    }
}
