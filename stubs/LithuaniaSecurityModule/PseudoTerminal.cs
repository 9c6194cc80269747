// Stands in for the USB serial line of Lithuania's security module: a pseudo-terminal pair (openpty) whose slave end
// the service opens as its serial port and whose master end this program reads and writes. Both ends are raw (no echo,
// no line editing). The slave end stays open here as well, so the master never reads end-of-file while the service
// has the port closed.
using System.Runtime.InteropServices;
using System.Text;

namespace LithuaniaSecurityModule;

internal sealed class PseudoTerminal
{
    private const int TCSANOW = 0;
    private const int EINTR = 4;

    [DllImport("libc.so.6", SetLastError = true)]
    private static extern int openpty(out int master, out int slave, byte[] name, IntPtr termios, IntPtr winsize);

    [DllImport("libc.so.6", SetLastError = true)]
    private static extern int tcgetattr(int fd, byte[] termios);

    [DllImport("libc.so.6")]
    private static extern void cfmakeraw(byte[] termios);

    [DllImport("libc.so.6", SetLastError = true)]
    private static extern int tcsetattr(int fd, int optionalActions, byte[] termios);

    [DllImport("libc.so.6", SetLastError = true)]
    private static extern nint read(int fd, byte[] buffer, nint count);

    [DllImport("libc.so.6", SetLastError = true)]
    private static extern nint write(int fd, byte[] buffer, nint count);

    private readonly int _master;
    private readonly int _slave;

    public PseudoTerminal()
    {
        var name = new byte[256];
        if (openpty(out _master, out _slave, name, IntPtr.Zero, IntPtr.Zero) != 0)
        {
            throw new IOException($"openpty failed (errno {Marshal.GetLastPInvokeError()})");
        }

        SlavePath = Encoding.ASCII.GetString(name, 0, Array.IndexOf(name, (byte)0));
        // struct termios is 60 bytes on Linux; the buffer leaves room
        var termios = new byte[256];
        if (tcgetattr(_slave, termios) != 0)
        {
            throw new IOException($"tcgetattr failed (errno {Marshal.GetLastPInvokeError()})");
        }

        cfmakeraw(termios);
        if (tcsetattr(_slave, TCSANOW, termios) != 0)
        {
            throw new IOException($"tcsetattr failed (errno {Marshal.GetLastPInvokeError()})");
        }
    }

    /// <summary>
    /// The slave's device path (/dev/pts/N): the service's serial port.
    /// </summary>
    public string SlavePath { get; }

    /// <summary>
    /// Blocks until the service has written something; returns the number of bytes read.
    /// </summary>
    public int Read(byte[] buffer)
    {
        while (true)
        {
            var count = read(_master, buffer, buffer.Length);
            if (count >= 0)
            {
                return (int)count;
            }

            var errno = Marshal.GetLastPInvokeError();
            if (errno != EINTR)
            {
                throw new IOException($"read from the pseudo-terminal failed (errno {errno})");
            }
        }
    }

    public void Write(byte[] data)
    {
        var written = 0;
        while (written < data.Length)
        {
            var rest = data[written..];
            var count = write(_master, rest, rest.Length);
            if (count < 0)
            {
                var errno = Marshal.GetLastPInvokeError();
                if (errno == EINTR)
                {
                    continue;
                }

                throw new IOException($"write to the pseudo-terminal failed (errno {errno})");
            }

            written += (int)count;
        }
    }
}
