/*
 * Drives the library through one short MonoGame run and prints what each step returns. LoadContent
 * sets up file storage, constants, preferences and shutdown detection, then the content manager,
 * Cache and the sound manager. Update loads and tints a face, plays a sound effect and starts
 * music on frame 1, and steps the sound manager and MC on every frame. On frame 30 it reports the
 * music state, saves preferences, calls the ShutDownDetect steps and exits.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using RPG;

/// <summary>
/// Sets the library going the way a game does, prints what each step gives back, and exits.
/// </summary>
class ExampleGame : Game
{
    readonly GraphicsDeviceManager graphics;
    int frame;

    ExampleGame()
    {
        graphics = new GraphicsDeviceManager(this);
    }

    protected override void LoadContent()
    {
        Constants.FileAccessPermitted = true;
        FileTools.Init("RPG Example");
        Console.WriteLine("FileTools.Init: Initialized = {0}, saves in {1}", FileTools.Initialized, FileTools.Saves.getWinPath(""));
        Constants.Load();
        Console.WriteLine("Constants.Load: endpoint = {0}, FrameBufferScaling = {1}", Constants.current_endpoint, Constants.FrameBufferScaling);
        Console.WriteLine("Preferences.Load: {0}, language = {1}", Preferences.Load(), Preferences.active_language_string);
        ShutDownDetect.StartUp();
        Console.WriteLine("ShutDownDetect.StartUp: failedStarts = {0}, RegularShutdown = {1}", ShutDownDetect.failedStarts, ShutDownDetect.RegularShutdown);

        // This setup comes after the storage steps and lives here, not in the constructor, because
        // it needs GraphicsDevice, which MonoGame has made by the time LoadContent runs.
        var content = new MyContentManager(Services, "Content", false);
        var services = new GameServices { GraphicsDevice = GraphicsDevice, graphics = graphics, contentManager = content };
        Cache.initialize(services, new SpriteBatch(GraphicsDevice));
        AudioFile.Sound = new SoundManager();
        Console.WriteLine("Cache.initialize: done");
    }

    protected override void Update(GameTime gameTime)
    {
        // frame counts Update calls, so the one-time work runs on the first call, after
        // LoadContent has initialized Cache.
        frame++;
        if (frame == 1)
        {
            var face = Cache.Face("Hero");
            // ModifyHue returns a second texture, and the first pixel of each is printed side by
            // side to show the shift.
            var tinted = ImageTools.ModifyHue(120, face);
            Console.WriteLine("Cache.Face(\"Hero\"): {0}x{1}, first pixel {2}, with hue 120: {3}", face.Width, face.Height, Pixel(face), Pixel(tinted));

            var se = new SE();
            se.initialize("Bell", 100, 100);
            se.play();
            Console.WriteLine("SE.play(\"Bell\"): cached = {0}", Cache.SElist.ContainsKey("Bell"));
            new BGM("Theme", 100, 100).play();
        }
        // These two calls run on every frame, not just the first, so the sound and music started
        // on frame 1 keep being stepped until the exit.
        AudioFile.Sound.update(16);
        MC.Update();
        // At MonoGame's default 60 frames per second, frame 30 is about half a second after the
        // music started.
        if (frame == 30)
        {
            Console.WriteLine("BGM.play(\"Theme\"): MediaPlayer {0}, volume {1:0.00}", MediaPlayer.State, MediaPlayer.Volume);
            Preferences.Save();
            ShutDownDetect.LoadingCompleted();
            ShutDownDetect.Exiting();
            Console.WriteLine("ShutDownDetect.Exiting: done, exiting");
            Exit();
        }
        base.Update(gameTime);
    }

    static Color Pixel(Texture2D texture)
    {
        // The whole texture is copied out just to read data[0], its top-left pixel.
        var data = new Color[texture.Width * texture.Height];
        texture.GetData(data);
        return data[0];
    }

    static void Main()
    {
        using (var game = new ExampleGame())
            game.Run();
    }
}
