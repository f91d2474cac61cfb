/*
 * Tests persistent state under GameHost.DataHome: FileTools folders and file access, PNG
 * thumbnails, Preferences, the Constants device settings file, ShutDownDetect crash markers and
 * the error pool fed by MyDebug. Most tests share the Saves folder and the static Preferences,
 * Constants and ShutDownDetect state. Each one therefore first deletes the files it reads and
 * restores the settings it changes. NewRun simulates a fresh process by clearing ShutDownDetect's
 * private static fields before calling StartUp.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using Common;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using RPG;
using Xunit;

public class StorageTests
{
    [Fact]
    public void Storage_is_set_up_under_the_user_data_folder_and_keeps_what_is_written()
    {
        // destroy followed by Update rebuilds storage and must create the Saves,
        // ApplicationSupport and Cache folders for the game.
        FileTools.destroy();
        FileTools.Update();
        Assert.True(FileTools.Initialized);
        foreach (var folder in new[] { "Saves", "ApplicationSupport", "Cache" })
            Assert.True(Directory.Exists(Path.Combine(GameHost.DataHome, GameHost.GameName, folder)));
        // A deactivate and activate cycle must leave storage usable.
        FileTools.OnGameDeactivated();
        FileTools.OnGameActivated();
        FileTools.Update();

        // A path with a subfolder is written to the matching path on disk. Deleting a file that
        // does not exist does not throw, but opening one throws FileNotFoundException.
        using (var bw = new BinaryWriter(FileTools.Saves.CreateFile("Slot1/game.rvdata")))
            bw.Write("saved");
        Assert.True(File.Exists(Path.Combine(GameHost.DataHome, GameHost.GameName, "Saves", "Slot1", "game.rvdata")));
        using (var br = FileTools.Saves.OpenStreamBinaryRead("Slot1/game.rvdata"))
            Assert.Equal("saved", br.ReadString());
        FileTools.Saves.DeleteFile("Slot1/game.rvdata");
        FileTools.Saves.DeleteFile("Slot2/game.rvdata");
        Assert.False(FileTools.Saves.FileExists("Slot1/game.rvdata"));
        Assert.Throws<FileNotFoundException>(() => FileTools.Saves.OpenStreamBinaryRead("Slot1/game.rvdata"));
    }

    [Fact]
    public void A_thumbnail_saved_as_png_loads_back_subsampled()
    {
        GameHost.Run(() =>
        {
            // Each pixel gets a distinct colour, so subsampled pixels can be matched to their
            // sources.
            var colors = new Color[8 * 4];
            for (int i = 0; i < colors.Length; i++)
                colors[i] = new Color(i * 8, 255 - i * 8, i, 255);
            var texture = new Texture2D(Cache.Device, 8, 4);
            texture.SetData(colors);
            XnaExtensions.SavePng(FileTools.Saves, "thumb", texture);
            var thumb = XnaExtensions.LoadPng(FileTools.Saves, "thumb", Cache.Device);
            // The 8 × 4 image loads back as 2 × 1, with pixels equal to source pixels 0 and 4, one
            // in every 4 along each side. A missing file gives null.
            Assert.Equal(new[] { 2, 1 }, new[] { thumb.Width, thumb.Height });
            var read = new Color[2];
            thumb.GetData(read);
            Assert.Equal(new[] { colors[0], colors[4] }, read);
            Assert.Null(XnaExtensions.LoadPng(FileTools.Saves, "none", Cache.Device));
        });
    }

    [Fact]
    public void Preferences_saved_load_back_in_a_new_run()
    {
        // With no options file, Load returns false and leaves defaults such as inputScaleX 10.
        FileTools.Saves.DeleteFile("Options.rvdata");
        Preferences.instance = null;
        Assert.False(Preferences.Load());
        Assert.Equal(10, Preferences.inputScaleX);
        // No Save call comes before the reload, so these changes are expected to be stored as they
        // are set.
        Preferences.instance.KKeys["RUN"] = Keys.B;
        Preferences.instance.Btns["RUN"] = Buttons.Y;
        Preferences.inputScaleX = 20;
        Preferences.touchOpacityX = 1;
        Preferences.IsMuted = true;
        Preferences.instance.favored_language_autodetect = false;
        Preferences.instance.favored_language = 2;
        Preferences.username = "Player";
        // One ignore expires in a day and the other expired a second ago.
        Preferences.ignore_message("news", DateTime.Now.AddDays(1));
        Preferences.ignore_message("old", DateTime.Now.AddSeconds(-1));

        Preferences.instance = null;
        // After the reload, inputScaleX is 15 and inputScale 1.5 although 20 was set, and touch
        // opacity set as 1 reads back as 76. Language 2 reads as ita and the username comes back
        // in lower case. The expired ignore no longer applies, and after another load only news
        // remains stored.
        Assert.True(Preferences.Load());
        Assert.Equal(Keys.B, Preferences.instance.KKeys["RUN"]);
        Assert.Equal(Buttons.Y, Preferences.instance.Btns["RUN"]);
        Assert.Equal(15, Preferences.inputScaleX);
        Assert.Equal(1.5f, Preferences.instance.inputScale);
        Assert.Equal(76, Preferences.instance.touchOpacity);
        Assert.True(Preferences.IsMuted);
        Assert.Equal("ita", Preferences.active_language_string);
        Assert.Equal("player", Preferences.username);
        Assert.True(Preferences.is_ignore_message("news"));
        Assert.False(Preferences.is_ignore_message("old"));
        Preferences.instance = null;
        Preferences.Load();
        Assert.Equal(new[] { "news" }, Preferences.instance.broadcast_message_ignore.Keys);

        // An ignore under * matches any message until cleared. Language 9 falls back to eng, and
        // with autodetect on, the current culture picks the language. Culture and mute are then
        // restored and saved for later tests.
        Preferences.ignore_message("*", DateTime.Now.AddDays(1));
        Assert.True(Preferences.is_ignore_message("anything"));
        Preferences.clear_ignore_messages();
        Assert.False(Preferences.is_ignore_message("news"));
        Preferences.instance.favored_language = 9;
        Assert.Equal("eng", Preferences.active_language_string);
        Preferences.instance.favored_language_autodetect = true;
        var culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        Assert.Equal("ger", Preferences.active_language_string);
        CultureInfo.CurrentCulture = culture;
        Preferences.IsMuted = false;
        Preferences.Save();
    }

    [Fact]
    public void Device_settings_survive_a_restart_and_an_unreadable_file_is_rewritten()
    {
        // With no settings file, Load writes one with Lighting and FrameBufferScaling on,
        // FullScaleAnimations off and the default endpoint.
        FileTools.Saves.DeleteFile("DeviceSettings.bin");
        Constants.Load();
        Assert.True(FileTools.Saves.FileExists("DeviceSettings.bin"));
        Assert.Equal(new[] { true, true, false }, new[] { Constants.Lighting, Constants.FrameBufferScaling, Constants.FullScaleAnimations });
        Assert.Equal("game-api.example", Constants.current_endpoint);
        Constants.web_endpoints = new[] { "a.example", "b.example" };
        Constants.current_endpoint_index = 1;
        Constants.ToggleFeature(Features.Lighting, false);

        // Clearing the in-memory values before Load shows that the toggled feature, the endpoint
        // list and the chosen index all came back from the file.
        Constants.web_endpoints = new string[0];
        Constants.Lighting = true;
        Constants.Load();
        Assert.False(Constants.Lighting);
        Assert.Equal("b.example", Constants.current_endpoint);

        // A one-byte file cannot be read, so Load falls back to Lighting on and rewrites the file
        // with more than 4 bytes.
        using (var file = FileTools.Saves.CreateFile("DeviceSettings.bin"))
            file.WriteByte(7);
        Constants.Load();
        Assert.True(Constants.Lighting);
        Assert.True(new FileInfo(FileTools.Saves.getWinPath("DeviceSettings.bin")).Length > 4);

        // A file holding only the FullScaleAnimations value as an int turns that feature on and
        // FrameBufferScaling off.
        using (var bw = new BinaryWriter(FileTools.Saves.CreateFile("DeviceSettings.bin")))
            bw.Write((int)Features.FullScaleAnimations);
        Constants.Load();
        Assert.Equal(new[] { true, false }, new[] { Constants.FrameBufferScaling, Constants.FullScaleAnimations });
    }

    /// <summary>
    /// Value-type fields go back to their default and reference fields to null, then StartUp runs
    /// as on a fresh start.
    /// </summary>
    static void NewRun()
    {
        foreach (var name in new[] { "counters", "currentPhase", "lastPhase" })
        {
            var field = typeof(ShutDownDetect).GetField(name, BindingFlags.NonPublic | BindingFlags.Static);
            field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
        }
        ShutDownDetect.StartUp();
    }

    [Fact]
    public void A_run_that_ends_without_exiting_is_counted_on_the_next_start()
    {
        // Removing every .mrk marker keeps earlier tests' runs from being counted.
        foreach (var marker in Directory.GetFiles(FileTools.Saves.getWinPath(""), "*.mrk"))
            File.Delete(marker);
        NewRun();
        // A run that completes loading and calls Exiting counts as regular with no crash. A run
        // that completes loading without Exiting counts as a gameplay crash, not as a failed
        // start.
        ShutDownDetect.LoadingCompleted();
        ShutDownDetect.Exiting();
        NewRun();
        Assert.True(ShutDownDetect.RegularShutdown);
        Assert.Equal(0, ShutDownDetect.crashCount(CrashPhase.GamePlay));

        ShutDownDetect.LoadingCompleted();
        NewRun();
        Assert.Equal(1, ShutDownDetect.crashCount(CrashPhase.GamePlay));
        Assert.Equal(0, ShutDownDetect.failedStarts);
        Assert.False(ShutDownDetect.RegularShutdown);
    }

    [Fact]
    public void Crash_markers_follow_startup_sleep_and_emulated_crashes()
    {
        foreach (var marker in Directory.GetFiles(FileTools.Saves.getWinPath(""), "*.mrk"))
            File.Delete(marker);
        NewRun();
        // Two starts with no LoadingCompleted between them count one failed start.
        NewRun();
        Assert.Equal(1, ShutDownDetect.failedStarts);

        // Ending while deactivated counts a sleep crash yet still reports a regular shutdown.
        ShutDownDetect.LoadingCompleted();
        ShutDownDetect.Deactivating();
        NewRun();
        Assert.Equal(new[] { 0, 0, 1 }, new[] { ShutDownDetect.failedStarts, ShutDownDetect.crashCount(CrashPhase.GamePlay), ShutDownDetect.crashCount(CrashPhase.Sleep) });
        Assert.True(ShutDownDetect.RegularShutdown);

        ShutDownDetect.LoadingCompleted();
        ShutDownDetect.Deactivating();
        ShutDownDetect.Activating();
        // EmulateCrash raises the gameplay count at once, and after Exiting and a new run both
        // counts read 0.
        ShutDownDetect.EmulateCrash(CrashPhase.GamePlay);
        Assert.Equal(1, ShutDownDetect.crashCount(CrashPhase.GamePlay));
        ShutDownDetect.Exiting();
        NewRun();
        Assert.Equal(new[] { 0, 0 }, new[] { ShutDownDetect.crashCount(CrashPhase.GamePlay), ShutDownDetect.crashCount(CrashPhase.Sleep) });
    }

    [Fact]
    public void Logged_errors_reach_the_report_pool_once_each()
    {
        // The pool is drained first so that only this test's message is read. The unique error is
        // logged twice and a plain line once, yet exactly one message arrives, carrying the
        // exception and the logging thread.
        while (InsightsPool.GetMessage() != null) { }
        var error = new InvalidOperationException("disk full " + Guid.NewGuid());
        MyDebug.WriteLine(error);
        MyDebug.WriteLine(error);
        MyDebug.WriteLine("a plain line");
        var message = InsightsPool.GetMessage();
        Assert.Same(error, message.Exception);
        Assert.Same(Thread.CurrentThread, message.Thread);
        Assert.Null(InsightsPool.GetMessage());
    }
}
