/*
 * Checks that game data, maps, text tables and loose asset files load through Cache and
 * MyContentManager. Files go either into the program's Content folder or under .Content in
 * FileTools.Content storage. The asserts expect a manager built with false to read the Content
 * folder and one built with true to read storage.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using RPG;
using Xunit;

public class ContentTests
{
    static void WriteBin(string file, Action<BinaryWriter> write)
    {
        using (var bw = new BinaryWriter(File.Create(GameHost.ContentPath(file))))
            write(bw);
    }

    static void WriteStorage(string file, Action<BinaryWriter> write)
    {
        using (var bw = new BinaryWriter(FileTools.Content.CreateFile(file)))
            write(bw);
    }

    [Fact]
    public void Game_data_loads_from_the_content_folder_or_from_content_storage()
    {
        // An empty action, run only so that GameHost builds the device, Cache and content manager
        // before anything below uses them.
        GameHost.Run(() => { });
        WriteBin("Data/Hero.bin", new Actor { id = 1, name = "Ralph" }.binary_write);
        // A hand-written array: a count of 2, then for each slot a bool saying whether an Enemy
        // follows. The second slot is false, so the loaded array's second entry is asserted null.
        WriteBin("Data/Enemies.bin", bw => { bw.Write(2); bw.Write(true); new Enemy { id = 1, state_resists = new int[0], actions = new Enemy.Action[0] }.binary_write(bw); bw.Write(false); });
        WriteStorage(".Content/Data/Hero.bin", new Actor { id = 1, name = "Ulrika" }.binary_write);
        // The storage copy has one slot marked empty, so the synced manager is expected to return
        // a one-item array holding null.
        WriteStorage(".Content/Data/Enemies.bin", bw => { bw.Write(1); bw.Write(false); });

        Assert.Equal("Ralph", Cache.Content.Load_Binary<Actor>("Data", "Hero").name);
        var enemies = Cache.Content.Load_BinaryA<Enemy>("Data", "Enemies");
        Assert.Equal(1, enemies[0].id);
        Assert.Null(enemies[1]);
        var synced = new MyContentManager(GameHost.Game.Services, "Content", true);
        Assert.Equal("Ulrika", synced.Load_Binary<Actor>("Data", "Hero").name);
        Assert.Equal(new Enemy[1], synced.Load_BinaryA<Enemy>("Data", "Enemies"));

        // The parameters are stored as text. After the map loads, they are expected as 5, false,
        // 0.5f and "Hello". For example, "false" fails int.TryParse and then passes bool.TryParse.
        var command = new EventCommand { code = 122, parameters = new[] { "5", "false", "0.5", "Hello" } };
        var page = new Event.Page { list = new[] { command } };
        WriteBin("Maps/0/Map042.bin", new Map(2, 2) { events = new[] { new Event { id = 1, pages = new[] { page } } } }.binary_write);
        var map = Cache.Map(42);
        Assert.Equal(new object[] { 5, false, 0.5f, "Hello" }, map.events[0].pages[0].list[0].values);
        // Map 43 has no file and is expected to be null. Ids 1000, 1005 and 1006 also have no
        // file, yet they come back as generated 16 x 512 maps.
        Assert.Null(Cache.Map(43));
        var generated = Cache.Map(1000);
        Assert.Equal(new[] { 16, 512 }, new[] { generated.width, generated.height });
        Assert.Equal(new[] { 16, 512, 3 }, new[] { generated.data.sizex, generated.data.sizey, generated.data.sizez });
        Assert.Equal(33, generated.data[1, 2, 0]);
        // Two loads of map 1005 give equal tiles and map 1006 gives different ones.
        Assert.Equal(Cache.Map(1005).data.data, Cache.Map(1005).data.data);
        Assert.NotEqual(Cache.Map(1005).data.data, Cache.Map(1006).data.data);

        WriteBin("Text/eng.bin", new LocalDictionary { { "yes", "yes" } }.binary_write);
        Assert.Equal("yes", Cache.LoadDictionary("Text/eng")["yes"]);
        Assert.Equal("yes", Cache.LoadDictionary("Text/ita", "Text/eng")["yes"]);
        // There is no Italian file: with English as the fallback the English table comes back, and
        // without a fallback the load is expected to throw.
        Assert.ThrowsAny<Exception>(() => Cache.LoadDictionary("Text/ita"));
    }

    [Fact]
    public void Loose_files_in_content_storage_replace_xnb_assets()
    {
        GameHost.WriteTexture("Graphics/Pictures/Sky", 4, 4, Color.Blue);
        GameHost.Run(() =>
        {
            var xnb = Cache.Content.Load<Texture2D>("Graphics/Pictures/Sky");
            Assert.Equal(4, xnb.Width);

            var png = new Texture2D(Cache.Device, 3, 5);
            png.SetData(new Color[15]);
            using (var file = FileTools.Content.CreateFile(".Content/Graphics/Pictures/Sky.png"))
                png.SaveAsPng(file, 3, 5);
            using (var bw = new BinaryWriter(FileTools.Content.CreateFile(".Content/Audio/SE/Ping.wav")))
            {
                var pcm = GameHost.Wave(2205);
                // A hand-built RIFF/WAVE header: PCM, one channel, 22050 Hz, 44100 bytes per
                // second, 2-byte blocks, 16 bits. At 22050 Hz, 2205 samples give the 100 ms
                // asserted below.
                bw.Write("RIFF".ToCharArray()); bw.Write(36 + pcm.Length); bw.Write("WAVEfmt ".ToCharArray());
                bw.Write(16); bw.Write((short)1); bw.Write((short)1); bw.Write(22050); bw.Write(44100); bw.Write((short)2); bw.Write((short)16);
                bw.Write("data".ToCharArray()); bw.Write(pcm.Length); bw.Write(pcm);
            }
            using (var file = FileTools.Content.CreateFile(".Content/Audio/BGM/Loose.ogg"))
                file.Write(File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "data", "tone.ogg")));
            try
            {
                Assert.Equal(new[] { 3, 5 }, new[] { Cache.Content.Load<Texture2D>("Graphics/Pictures/Sky").Width, Cache.Content.Load<Texture2D>("Graphics/Pictures/Sky").Height });
                Assert.Equal(100, Cache.Content.Load<SoundEffect>("Audio/SE/Ping").Duration.TotalMilliseconds, 0);
                var song = Cache.Content.Load<Song>("Audio/BGM/Loose");
                MediaPlayer.Play(song);
                Assert.Equal(MediaState.Playing, MediaPlayer.State);
                MediaPlayer.Stop();
            }
            finally
            {
                // The PNG is deleted even when an assert fails, so later loads of Sky find only
                // the XNB.
                FileTools.Content.DeleteFile(".Content/Graphics/Pictures/Sky.png");
            }
            // A path under .Content is expected to resolve into storage; any other path resolves
            // under the program's Content folder.
            Assert.Equal(FileTools.Content.getWinPath(".Content/Audio/BGM/Loose.ogg"), Cache.Content.MakePathRooted(".Content/Audio/BGM/Loose.ogg"));
            Assert.Equal(Path.Combine(AppContext.BaseDirectory, "Content", "Graphics/eve"), Cache.Content.MakePathRooted("Graphics/eve"));
        });
    }
}
