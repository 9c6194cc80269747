// Stands in for Lithuania's security module, the i.EKA USB stick the Lithuanian module finds among the serial ports:
// opens a pseudo-terminal and answers the module's requests on it (SecurityModule.cs) until ended.
// Usage: LithuaniaSecurityModule <state-file> [--pty-file <file>] [--watch <pid>]
//   <state-file>  the stick's memory (JSON); made blank, with a serial number of its own, when it does not exist
//   --pty-file    the pseudo-terminal's path (/dev/pts/N) is written there once the stick answers
//   --watch       the stick ends when that process has ended
// start-service.sh runs it and makes the pseudo-terminal the service's /dev/ttyS0.
using LithuaniaSecurityModule;

if (args.Length < 1)
{
    Console.Error.WriteLine("usage: LithuaniaSecurityModule <state-file> [--pty-file <file>] [--watch <pid>]");
    return 2;
}

var statePath = Path.GetFullPath(args[0]);
string ptyFile = null;
int? watched = null;
for (var i = 1; i + 1 < args.Length; i += 2)
{
    switch (args[i])
    {
        case "--pty-file":
            ptyFile = args[i + 1];
            break;
        case "--watch":
            watched = int.Parse(args[i + 1]);
            break;
    }
}

var module = new SecurityModule(statePath);
var terminal = new PseudoTerminal();
Console.WriteLine($"Lithuanian security module stand-in {module.SerialNumber} on {terminal.SlavePath} (state {statePath})");
if (ptyFile != null)
{
    File.WriteAllText(ptyFile + ".tmp", terminal.SlavePath);
    File.Move(ptyFile + ".tmp", ptyFile, true);
}

if (watched != null)
{
    new Thread(() =>
    {
        while (_Running(watched.Value))
        {
            Thread.Sleep(500);
        }

        Console.WriteLine($"process {watched} ended: the stick ends");
        Environment.Exit(0);
    }) { IsBackground = true }.Start();
}

var pending = new List<byte>();
var buffer = new byte[4096];
var lastRead = DateTime.UtcNow;
while (true)
{
    var count = terminal.Read(buffer);
    // a request left unfinished for a second is dropped (the module has given up on it)
    if (DateTime.UtcNow - lastRead > TimeSpan.FromSeconds(1))
    {
        pending.Clear();
    }

    lastRead = DateTime.UtcNow;
    pending.AddRange(buffer.AsSpan(0, count));
    while (_TakeRequest(pending) is { } request)
    {
        terminal.Write(module.Answer(request));
    }
}

// The next whole request (0xB1, length, ...) in the bytes read, or null; bytes before a request header are dropped.
static byte[] _TakeRequest(List<byte> pending)
{
    while (pending.Count > 0)
    {
        if (pending[0] != Frame.RequestHeader)
        {
            pending.RemoveAt(0);
            continue;
        }

        if (pending.Count < 3)
        {
            return null;
        }

        var length = pending[1] | (pending[2] << 8);
        if (length < Frame.RequestSizeWithoutParameters)
        {
            pending.RemoveAt(0);
            continue;
        }

        if (pending.Count < length)
        {
            return null;
        }

        var request = pending.GetRange(0, length).ToArray();
        pending.RemoveRange(0, length);
        return request;
    }

    return null;
}

// Whether the process exists and has not ended (a zombie waiting for its parent has ended).
static bool _Running(int pid)
{
    try
    {
        var stat = File.ReadAllText($"/proc/{pid}/stat");
        return stat[(stat.LastIndexOf(')') + 2)..][0] != 'Z';
    }
    catch (IOException)
    {
        return false;
    }
}
