// Stand-in for the Android device and its OS (Xamarin's Android and Java bindings, and MonoGame's AndroidGameActivity):
// only the members that src/ calls. Assets are files in the program's folder, the Java streams are System.IO files,
// and KillProcess ends the process.
using System;
using System.IO;

namespace Android.Content.Res
{
    public class AssetManager
    {
        public Stream Open(string fileName)
        {
            return File.OpenRead(Path.Combine(AppContext.BaseDirectory, fileName));
        }
    }
}

namespace Android.Content
{
    public class Context
    {
        public Res.AssetManager Assets { get; } = new Res.AssetManager();
    }
}

namespace Android.App
{
    public class Activity : Content.Context { }
}

namespace Android.OS
{
    public static class Process
    {
        public static int MyPid()
        {
            return Environment.ProcessId;
        }

        public static void KillProcess(int pid)
        {
            if (pid == Environment.ProcessId)
                Environment.Exit(0);
            System.Diagnostics.Process.GetProcessById(pid).Kill();
        }
    }
}

namespace Java.IO
{
    public class FileOutputStream
    {
        readonly FileStream stream;

        public FileOutputStream(string path)
        {
            stream = new FileStream(path, FileMode.Create, FileAccess.Write);
        }

        public void Write(byte[] buffer) => stream.Write(buffer, 0, buffer.Length);
        public void Flush() => stream.Flush();
        public void Close() => stream.Dispose();
    }

    public class FileInputStream
    {
        readonly FileStream stream;

        public FileInputStream(string path)
        {
            stream = File.OpenRead(path);
        }

        public int Read(byte[] buffer) => stream.Read(buffer, 0, buffer.Length);
        public void Close() => stream.Dispose();
    }
}

namespace Microsoft.Xna.Framework
{
    public class AndroidGameActivity : Android.App.Activity { }

    public static class AndroidGame
    {
        static readonly AndroidGameActivity activity = new AndroidGameActivity();

        extension(Game)
        {
            public static AndroidGameActivity Activity => activity;
        }
    }
}

// Namespaces that src/ only names in using lines: one empty marker each, so that those lines stay.
namespace Android.Graphics { static class Marker { } }
namespace Android.Graphics.Fonts { static class Marker { } }
namespace Android.Preferences { static class Marker { } }
namespace Java.Math { static class Marker { } }
namespace Java.Nio { static class Marker { } }
namespace Plugin.CurrentActivity { static class Marker { } }
namespace Meldenex { static class Marker { } }
