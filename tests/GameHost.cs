/*
 * A module initializer sets up storage before any test runs. The first Run starts a background
 * thread that builds the game objects and then works through queued actions one at a time. Run
 * queues an action, blocks until it finishes, and rethrows its exception on the caller's thread
 * with the original stack trace. The XNB writers put minimal assets into the Content folder for
 * the tests to load.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RPG;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Sets the library going as a game does: storage under a folder of the test's own, then
/// settings and preferences. The MonoGame device, the content manager, Cache and the sound
/// manager are made once, on one thread, and every call that touches them runs there.
/// </summary>
static class GameHost
{
    public const string GameName = "RPG Tests";
    /// <summary>
    /// The folder name includes the process id, so two test runs at the same time don't share
    /// storage.
    /// </summary>
    public static readonly string DataHome = Path.Combine(Path.GetTempPath(), "rpg-tests-" + Environment.ProcessId);
    public static Game Game;
    static readonly BlockingCollection<Action> work = new BlockingCollection<Action>();

    [ModuleInitializer]
    internal static void StartStorage()
    {
        // This is set before FileTools.Init, so anything that reads XDG_DATA_HOME during Init sees
        // DataHome.
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", DataHome);
        Constants.FileAccessPermitted = true;
        FileTools.Init(GameName);
        Constants.Load();
        Preferences.Load();
    }

    static Thread thread;

    static void Start()
    {
        ExceptionDispatchInfo failure = null;
        var ready = new ManualResetEventSlim();
        thread = new Thread(() =>
        {
            try
            {
                Game = new Game();
                var graphics = new GraphicsDeviceManager(Game);
                // One frame makes MonoGame create the GraphicsDevice, which every line after this
                // one needs.
                Game.RunOneFrame();
                var content = new MyContentManager(Game.Services, "Content", false);
                var services = new GameServices { GraphicsDevice = Game.GraphicsDevice, graphics = graphics, contentManager = content };
                Cache.initialize(services, new SpriteBatch(Game.GraphicsDevice));
                AudioFile.Sound = new SoundManager();
            }
            catch (Exception e)
            {
                // ready is set after this catch in either case, so Start never waits forever. It
                // then rethrows the captured failure on the calling thread.
                failure = ExceptionDispatchInfo.Capture(e);
            }
            ready.Set();
            foreach (var action in work.GetConsumingEnumerable())
                action();
        });
        // The consuming loop never ends because nothing completes the collection, so the thread is
        // a background thread that doesn't keep the process alive.
        thread.IsBackground = true;
        thread.Start();
        ready.Wait();
        failure?.Throw();
    }

    /// <summary>
    /// Runs the action on the device's thread and hands back what it throws.
    /// </summary>
    public static void Run(Action action)
    {
        // The lock stops two callers from starting two threads. thread is assigned inside Start,
        // before Start returns.
        lock (work)
            if (thread == null)
                Start();
        ExceptionDispatchInfo failure = null;
        using (var done = new ManualResetEventSlim())
        {
            work.Add(() =>
            {
                try { action(); }
                catch (Exception e) { failure = ExceptionDispatchInfo.Capture(e); }
                // Set after the catch, so the caller wakes whether or not the action threw.
                done.Set();
            });
            done.Wait();
        }
        failure?.Throw();
    }

    public static string ContentPath(string file)
    {
        var path = Path.Combine(AppContext.BaseDirectory, "Content", file);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        return path;
    }

    /// <summary>
    /// Writes an XNB asset into the test program's Content folder.
    /// </summary>
    static void WriteXnb(string asset, Action<BinaryWriter> writeObject, params string[] readers)
    {
        var body = new MemoryStream();
        var bw = new BinaryWriter(body);
        bw.Write7BitEncodedInt(readers.Length);
        foreach (var reader in readers)
        {
            bw.Write("Microsoft.Xna.Framework.Content." + reader);
            // Each reader entry is the reader's type name followed by an Int32 version of 0.
            bw.Write(0);
        }
        // Zero shared resources, then 1 as the main object's reader index. The index is 1-based,
        // so 1 means the first reader listed.
        bw.Write7BitEncodedInt(0);
        bw.Write7BitEncodedInt(1);
        writeObject(bw);
        bw.Flush();
        using (var file = new BinaryWriter(File.Create(ContentPath(asset + ".xnb"))))
        {
            file.Write("XNBd".ToCharArray());
            // The header is the magic XNBd, format version 5, a flag byte of 0 for uncompressed,
            // then the total size, which includes the 10 header bytes.
            file.Write((byte)5);
            file.Write((byte)0);
            file.Write((int)body.Length + 10);
            file.Write(body.ToArray());
        }
    }

    public static void WriteTexture(string asset, int width, int height, Color color)
    {
        WriteXnb(asset, bw =>
        {
            bw.Write((int)SurfaceFormat.Color);
            bw.Write(width);
            bw.Write(height);
            bw.Write(1);
            // The texture body is the format, width, height, one mip level, then the byte size at
            // 4 bytes per pixel; a 2 x 2 texture writes 16.
            bw.Write(width * height * 4);
            for (int i = 0; i < width * height; i++)
                bw.Write(color.PackedValue);
        }, "Texture2DReader");
    }

    /// <summary>
    /// Half a second of a 16-bit mono tone.
    /// </summary>
    public static void WriteSoundEffect(string asset)
    {
        WriteXnb(asset, bw =>
        {
            var pcm = Wave(11025);
            // An 18-byte wave format (PCM, mono, 22050 Hz, 16 bits, no extra bytes), then the
            // data, a loop start of 0, the loop length in samples, and a 500 ms duration. 11025
            // samples at 22050 Hz make that half second.
            bw.Write(18);
            bw.Write((short)1);
            bw.Write((short)1);
            bw.Write(22050);
            bw.Write(44100);
            bw.Write((short)2);
            bw.Write((short)16);
            bw.Write((short)0);
            bw.Write(pcm.Length);
            bw.Write(pcm);
            bw.Write(0);
            bw.Write(pcm.Length / 2);
            bw.Write(500);
        }, "SoundEffectReader");
    }

    public static byte[] Wave(int samples)
    {
        // Two bytes per 16-bit sample, each one a point on a sine wave with amplitude 8000.
        var pcm = new byte[samples * 2];
        for (int i = 0; i < samples; i++)
            BitConverter.TryWriteBytes(new Span<byte>(pcm, i * 2, 2), (short)(8000 * Math.Sin(i * 0.125)));
        return pcm;
    }

    /// <summary>
    /// A song of one second, data/tone.ogg, beside its XNB.
    /// </summary>
    public static void WriteSong(string asset)
    {
        File.Copy(Path.Combine(AppContext.BaseDirectory, "data", "tone.ogg"), ContentPath(asset + ".ogg"), true);
        WriteXnb(asset, bw =>
        {
            bw.Write(Path.GetFileName(asset) + ".ogg");
            // Reader index 2 selects Int32Reader for the duration, 1000 ms.
            bw.Write7BitEncodedInt(2);
            bw.Write(1000);
        }, "SongReader", "Int32Reader");
    }
}
