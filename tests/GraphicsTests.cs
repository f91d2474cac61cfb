/*
 * Tests Cache's texture handling, the hue shifters and TextureFactory on the device thread, and
 * MC's queued disposal off it. The first test writes XNB textures and then walks one ordered
 * sequence: reuse, tinting, reload on resume, flash, fallbacks, ageing by Step, Clear, MEMCLR and
 * releasing a file. Each step asserts on cache state the earlier steps left behind.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RPG;
using Xunit;

public class GraphicsTests
{
    static Color[] Pixels(Texture2D texture)
    {
        var data = new Color[texture.Width * texture.Height];
        texture.GetData(data);
        return data;
    }

    [Fact]
    public void Cache_loads_tints_falls_back_ages_and_releases_textures()
    {
        GameHost.WriteTexture("Graphics/Faces/Hero", 2, 2, Color.Red);
        GameHost.WriteTexture("Graphics/Characters/_Walker", 2, 2, Color.Red);
        GameHost.WriteTexture("Graphics/Battlers/Slime", 2, 2, Color.Red);
        GameHost.WriteTexture("Graphics/Battlers/Slime2", 2, 2, Color.Red);
        GameHost.WriteTexture("Graphics/Battlers/Scheletro_01", 3, 3, Color.White);
        GameHost.WriteTexture("Graphics/System/Window", 2, 2, new Color(0, 0, 0, 50));
        GameHost.Run(() =>
        {
            // Called twice because the asserts further down show that one MEMCLR call does not
            // empty Systems; only the second call does.
            Cache.MEMCLR();
            Cache.MEMCLR();
            var face = Cache.Face("Hero");
            Assert.Same(face, Cache.Face("Hero"));
            Assert.Equal(Color.Red, Pixels(face)[0]);
            var slime = Cache.Battler("Slime", 0);
            var tinted = Cache.Battler("Slime", 120);
            Assert.NotSame(slime, tinted);
            Assert.Same(tinted, Cache.Battler("Slime", 120));
            Assert.NotEqual(Color.Red, Pixels(tinted)[0]);
            // Keys are name_hue, one per hue requested.
            Assert.Equal(new[] { "Slime_0", "Slime_120" }, Cache.Battlers.Keys.OrderBy(k => k));

            GameHost.WriteTexture("Graphics/Faces/Hero", 2, 2, Color.Blue);
            // Hero.xnb is rewritten in blue, and after OnGameResumed the same face object shows
            // blue.
            Cache.OnGameResumed();
            Assert.Equal(Color.Blue, Pixels(face)[0]);

            var flash = Cache.Flash(face);
            Assert.Equal(Color.White, Pixels(flash)[0]);
            Assert.Same(flash, Cache.Flash(face));

            // A missing face is expected to give the shared purple TextureMissing, and a missing
            // battler the 3 x 3 Scheletro_01. $Walker is expected to return the same texture as
            // _Walker.
            Assert.Same(Cache.TextureMissing, Cache.Face("Nobody"));
            Assert.Equal(Color.Purple, Pixels(Cache.TextureMissing)[0]);
            Assert.Equal(3, Cache.Battler("Ghost", 0).Width);
            bool isBattler;
            var walker = Cache.Character("$Walker", out isBattler);
            Assert.Equal(Color.Red, Pixels(walker)[0]);
            Assert.Same(walker, Cache.Character("_Walker", out isBattler));
            Assert.False(isBattler);
            Assert.Null(Cache.Font("Nothing"));

            // Window is loaded before the Steps and is still the same object after all seven. Hero
            // is used after the third Step, survives six and is removed on the seventh, along with
            // its tinted and flash textures being disposed.
            var window = Cache.System("Window");
            for (int i = 0; i < 3; i++)
                Cache.Step();
            Assert.Same(face, Cache.Face("Hero"));
            for (int i = 0; i < 3; i++)
                Cache.Step();
            Assert.False(Cache.Faces.ContainsKey("Nobody_0"));
            Assert.True(Cache.Faces.ContainsKey("Hero_0"));
            Cache.Step();
            Assert.False(Cache.Faces.ContainsKey("Hero_0"));
            Assert.True(face.IsDisposed && tinted.IsDisposed && flash.IsDisposed);
            Assert.Same(window, Cache.System("Window"));
            Cache.Face("Hero");
            // Like MEMCLR, Clear empties Faces only on its second call.
            Cache.Clear();
            Assert.True(Cache.Faces.ContainsKey("Hero_0"));
            Cache.Clear();
            Assert.False(Cache.Faces.ContainsKey("Hero_0"));
            Cache.MEMCLR();
            Assert.True(Cache.Systems.ContainsKey("Window_0"));
            Cache.MEMCLR();
            Assert.False(Cache.Systems.ContainsKey("Window_0"));

            var slime2 = Cache.Battler("Slime2", 0);
            slime = Cache.Battler("Slime", 0);
            tinted = Cache.Battler("Slime", 120);
            // The release is expected to dispose both hues of Slime and leave Slime2 alone, even
            // though its name starts the same way.
            Cache.ReleaseFile(Path.Combine("Graphics", "Battlers"), "Slime");
            Assert.True(slime.IsDisposed && tinted.IsDisposed);
            Assert.False(slime2.IsDisposed);
            Assert.Equal(new[] { "Slime2_0" }, Cache.Battlers.Keys);

            // Drops a Resource that has Disposable set to false and forces a collection, so its
            // finalizer runs inside this test.
            DropUndisposableResource();
            GC.Collect();
            GC.WaitForPendingFinalizers();
        });
    }

    /// <summary>
    /// NoInlining keeps the Resource out of the caller's frame, so GC.Collect can reclaim it.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    static void DropUndisposableResource()
    {
        new Resource("Kept", "Faces", null).Disposable = false;
    }

    /// <summary>
    /// The CPU hue shift goes through floats and may lose one step per channel.
    /// </summary>
    static void AssertNear(Color[] expected, System.Collections.Generic.IEnumerable<Color> actual)
    {
        // Each pixel pair may differ by a Vector4 distance of at most 2/255 across the four
        // channels.
        Assert.All(expected.Zip(actual), p => Assert.InRange(Vector4.Distance(p.First.ToVector4(), p.Second.ToVector4()), 0, 2 / 255f));
    }

    [Fact]
    public void Hue_shifts_rotate_pixels_and_the_factory_follows_its_rules()
    {
        GameHost.Run(() =>
        {
            var source = new Texture2D(Cache.Device, 2, 1);
            source.SetData(new[] { new Color(200, 40, 40, 255), new Color(10, 20, 30, 40) });
            // At hue 0 the first pixel comes back unchanged, but the second pixel, with alpha 40,
            // comes back as all zeros.
            Assert.Equal(new[] { new Color(200, 40, 40, 255), new Color(0, 0, 0, 0) }, Pixels(ImageTools.ModifyHue(0, source)));
            var shifted = Pixels(ImageTools.ModifyHue(120, source))[0];
            Assert.True(shifted.G > shifted.R + 50 && shifted.G > shifted.B + 50);
            var blue = new Texture2D(Cache.Device, 1, 1);
            blue.SetData(new[] { new Color(40, 40, 220) });
            // ModifyHue at 120 is expected to turn this blue into about (204, 15, 0).
            // ModifyHue_Cpu below is expected to turn red into green at +120 and into blue at
            // -120.
            AssertNear(new[] { new Color(204, 15, 0) }, Pixels(ImageTools.ModifyHue(120, blue)));

            var output = new RenderTarget2D(Cache.Device, 2, 1);
            ImageTools.ModifyHue_Cpu(0, source, ref output);
            AssertNear(Pixels(source), Pixels(output));
            ImageTools.ModifyHue_Cpu(120, source, ref output);
            AssertNear(new[] { new Color(40, 200, 40, 255) }, Pixels(output).Take(1));
            ImageTools.ModifyHue_Cpu(-120, source, ref output);
            AssertNear(new[] { new Color(40, 40, 200, 255) }, Pixels(output).Take(1));

            // A 100 x 60 Dxt5 request is expected to fall back to Color while 64 x 32 keeps Dxt5.
            // A render target 3000 wide is expected to be clamped to 2048.
            Assert.Equal(SurfaceFormat.Color, TextureFactory.MakeTexture(Cache.Device, 100, 60, false, SurfaceFormat.Dxt5, "test").Format);
            Assert.Equal(SurfaceFormat.Dxt5, TextureFactory.MakeTexture(Cache.Device, 64, 32, false, SurfaceFormat.Dxt5, "test").Format);
            var target = TextureFactory.MakeRenderTarget(Cache.Device, 3000, 100, "test");
            Assert.Equal(new[] { 2048, 100 }, new[] { target.Width, target.Height });
            // The multisample count is expected to be 0 even though 1 is requested.
            Assert.Equal(0, TextureFactory.MakeRenderTarget(Cache.Device, 8, 8, false, SurfaceFormat.Color, DepthFormat.None, 1, RenderTargetUsage.DiscardContents, "test").MultiSampleCount);
        });
    }

    class Disposable : IDisposable
    {
        public int count;
        public void Dispose() { count++; }
    }

    [Fact]
    public void Queued_disposals_run_one_per_update_and_never_twice()
    {
        var first = new Disposable();
        var second = new Disposable();
        // first is queued twice and second once. After one Update the counts are 1 and 0, and
        // after two more they are 1 and 1, so the duplicate entry for first is never disposed a
        // second time.
        MC.Dispose(first, false);
        MC.Dispose(first, false);
        MC.Dispose(second, false);
        MC.Update();
        Assert.Equal(new[] { 1, 0 }, new[] { first.count, second.count });
        MC.Update();
        MC.Update();
        Assert.Equal(new[] { 1, 1 }, new[] { first.count, second.count });
        // Without the false argument, Dispose is expected to run at once, which raises first's
        // count to 2.
        MC.Dispose(first);
        Assert.Equal(2, first.count);
    }
}
