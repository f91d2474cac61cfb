/*
 * Caches textures, fonts, sound effects and songs in one dictionary per asset kind. Assets load
 * through the content manager on a miss or, for textures, when the cached copy is disposed or
 * lost, and each is wrapped in a Resource. initialize must run first, because it creates every
 * dictionary, the fallback texture and the folder map that ReleaseFile searches. Texture entries
 * are keyed by file name plus hue, while audio and font entries use the file name alone. Step, the
 * Clear methods and ReleaseFile age or drop entries and dispose them, and OnGameResumed hands
 * unhued textures and fonts back to the content manager for reloading.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

using Path = System.IO.Path;
using Common;

namespace RPG
{
    /// <summary>
    /// Static cache of loaded assets, grouped per kind. Each entry ages through Step or the Clear
    /// methods and is then dropped and disposed.
    /// </summary>
    public static class Cache
    {
        /// <summary>
        /// Render targets that Character and Battler return for the actor names instead of loading
        /// a file.
        /// </summary>
        public static RenderTarget2D ActorGraphics;
        public static RenderTarget2D ActorWorldGraphics;
        public static RenderTarget2D ActorBattleGraphics;
        public static RenderTarget2D NetBattleGraphics;
        private readonly static char[] audiofileSeparators = new[] { '/', '\\' };

        /// <summary>
        /// A 2x2 purple texture that TryLoadTexture returns when a file cannot be loaded.
        /// </summary>
        public static Texture2D TextureMissing;

        /// <summary>
        /// Step drops an entry once its counter, after incrementing, exceeds this value.
        /// </summary>
        private static int scenes_after_release = 3;

        /// <summary>
        /// Format for texture and font paths, kind folder first: Faces and Hero give
        /// Graphics/Faces/Hero.
        /// </summary>
        public static string graphicPath = "Graphics/{0}/{1}";

        public static SDictionary<string, Resource> Faces;
        public static SDictionary<string, Resource> Characters;
        public static SDictionary<string, Resource> Systems;
        public static SDictionary<string, Resource> Pictures;
        public static SDictionary<string, Resource> Animations;
        public static SDictionary<string, Resource> Battlers;
        public static SDictionary<string, Resource> Parallaxes;
        public static SDictionary<string, Resource> flashTextures;
        public static SDictionary<string, Resource> Fonts;

        public static SDictionary<string, Resource> SElist;
        public static SDictionary<string, Resource> MElist;
        public static SDictionary<string, Resource> BGMlist;
        public static SDictionary<string, Resource> BGSlist;

        public static SDictionary<string, AnimatiOne> AnimatiOnes;

        /// <summary>
        /// Maps lower-case relative folder names built with Path.Combine to the dictionaries above;
        /// only ReleaseFile reads it.
        /// </summary>
        private static SDictionary<string, SDictionary<string, Resource>> Dictionaries;

        public static MyContentManager Content;
        public static GraphicsDevice Device;
        public static SpriteBatch SpriteBatch;

        /// <summary>
        /// game.contentManager must be a MyContentManager, or the as cast leaves Content null and
        /// every later load fails. Graphics/eve is loaded once, and the result is not kept here.
        /// </summary>
        public static void initialize(GameServices game, SpriteBatch sb)
        {
            SpriteBatch = sb;
            Content = game.contentManager as MyContentManager;

            Device = game.GraphicsDevice;

            TextureMissing = TextureFactory.MakeTexture(Device, 2, 2, "Cache.initialize");
            TextureMissing.SetData(new Color[] { Color.Purple, Color.Purple, Color.Purple, Color.Purple });


            AnimatiOnes = new SDictionary<string, AnimatiOne>();

            Faces = new SDictionary<string, Resource>();
            Characters = new SDictionary<string, Resource>();
            Systems = new SDictionary<string, Resource>();
            Pictures = new SDictionary<string, Resource>();
            Animations = new SDictionary<string, Resource>();
            Battlers = new SDictionary<string, Resource>();
            Parallaxes = new SDictionary<string, Resource>();
            Fonts = new SDictionary<string, Resource>();

            flashTextures = new SDictionary<string, Resource>();

            SElist = new SDictionary<string, Resource>();
            BGMlist = new SDictionary<string, Resource>();
            BGSlist = new SDictionary<string, Resource>();
            MElist = new SDictionary<string, Resource>();

            Dictionaries = new SDictionary<string, SDictionary<string, Resource>>()
            {
                { Path.Combine("graphics", "faces"), Faces},
                { Path.Combine("graphics", "characters"), Characters},
                { Path.Combine("graphics", "system"), Systems },
                { Path.Combine("graphics", "pictures"), Pictures},
                { Path.Combine("graphics", "animations"), Animations},
                { Path.Combine("graphics", "battlers"), Battlers},
                { Path.Combine("graphics", "parallaxes"), Parallaxes},
                { Path.Combine("graphics", "fonts"), Fonts },
                { Path.Combine("graphics", "flashtextures"), flashTextures },
                { Path.Combine("audio", "se"), SElist },
                { Path.Combine("audio", "bgm"), BGMlist },
                { Path.Combine("audio", "bgs"), BGSlist },
                { Path.Combine("audio", "me"), MElist }
            };
            Content.Load<Texture2D>("Graphics/eve");
        }

        /// <summary>
        /// Clear ages and drops entries first. Then the render targets and TextureMissing go to
        /// MC.Dispose, and the fields and Content are nulled, so initialize must run again before
        /// any further load.
        /// </summary>
        public static void destroy()
        {
            Clear();
            MC.Dispose(ActorGraphics);
            MC.Dispose(ActorWorldGraphics);
            MC.Dispose(ActorBattleGraphics);
            MC.Dispose(NetBattleGraphics);
            ActorGraphics = null;
            ActorWorldGraphics = null;
            ActorBattleGraphics = null;
            NetBattleGraphics = null;
            MC.Dispose(TextureMissing);
            TextureMissing = null;
            Content = null;
        }

        /// <summary>
        /// A null lookup, as for an empty file name, falls back to the face named Missing.
        /// </summary>
        public static Texture2D Face(string filename)
        {
            var r = LoadTextureResource("Faces", Faces, filename, 0);
            if (r == null) r = LoadTextureResource("Faces", Faces, "Missing", 0);
            return r;
        }

        /// <summary>
        /// Null or whitespace gives null. After '$' becomes '_', Actor1 and Actor1Small return the
        /// actor render targets. Any other name is looked up in Characters first; if that yields
        /// null, Battlers is tried and is_battler is set when it succeeds.
        /// </summary>
        public static Texture2D Character(string filename, out bool is_battler)
        {
            is_battler = false;

            if (string.IsNullOrWhiteSpace(filename))
                return null;

            filename = filename.Replace('$', '_');

            if (filename == "Actor1")
                return ActorGraphics;

            if (filename=="Actor1Small")
                return ActorWorldGraphics;

            var r = LoadTextureResource("Characters", Characters, filename, 0);
            if (r == null)
            {
                r = LoadTextureResource("Battlers", Battlers, filename, 0);
                if(r != null) is_battler = true;
            }
            return r;
        }

        public static Texture2D System(string filename)
        {
            return LoadTextureResource("System", Systems, filename, 0);
        }

        public static Texture2D Picture(string filename)
        {
            return LoadTextureResource("Pictures", Pictures, filename, 0);
        }

        /// <summary>
        /// filename must not be null, since Replace is called on it directly. Both Actor1 names map
        /// to the one battle target, and names starting with Classes are read from the Characters
        /// folder with the given hue.
        /// </summary>
        public static Texture2D Battler(string filename, int hue)
        {
            filename = filename.Replace('$', '_');

            if (filename == "Actor1" || filename == "Actor1Small")
                return ActorBattleGraphics;

            if (filename == "NetActor1")
                return NetBattleGraphics;

            if (filename.StartsWith("Classes"))
                return LoadTextureResource("Characters", Characters, filename, hue);
            
            return LoadTextureResource("Battlers", Battlers, filename, hue);
        }

        public static Texture2D Animation(string filename, int hue)
        {
            if (filename == null || filename == "")
                return null;

            // The Original/ prefix becomes part of both the path and the cache key, so full-scale
            // and normal versions are cached separately.
            if(Constants.FullScaleAnimations) filename = "Original/" + filename;

            return LoadTextureResource("Animations", Animations, filename, hue);
        }

        public static Texture2D Parallax(string filename)
        {
            return LoadTextureResource("Parallaxes", Parallaxes, filename, 0);
        }

        /// <summary>
        /// Any exception from setting DefaultCharacter, including one from a null font, is
        /// swallowed, and the font is returned as loaded.
        /// </summary>
        public static SpriteFont Font(string filename)
        {
            var r = LoadFontResource("Font", Fonts, filename);
            try
            {
                r.DefaultCharacter = ' ';
            }
            catch
            {
            }
            return r;
        }

        internal static SoundEffect SE(string name)
        {
            // Only the third path segment is used as the file name: Audio/SE/Click splits on
            // either slash to give Click. A name with fewer than three segments throws
            // IndexOutOfRangeException.
            var parts = name.Split(audiofileSeparators);
            return LoadAudioResource("SE", SElist, parts[2]);
        }

        internal static Song ME(string name)
        {
            var parts = name.Split(audiofileSeparators);
            return LoadSongResource("ME", MElist, parts[2]);
        }


        internal static Song BGM(string name)
        {
            var parts = name.Split(audiofileSeparators);
            return LoadSongResource("BGM", BGMlist, parts[2]);
        }

        internal static SoundEffect BGS(string name)
        {
            var parts = name.Split(audiofileSeparators);
            return LoadAudioResource("BGS", BGSlist, parts[2]);
        }

        private static Song LoadSongResource(string dirname, SDictionary<string, Resource> resourceDic, string filename)
        {
            if (filename == null || filename == "")
                return null;

            string resourceKey = filename;
            Resource resource = null;

            if (!resourceDic.TryGetValue(resourceKey, out resource))
            {
                // The entry is added even when TryLoadSong returns null, so a missing song stays
                // cached as null until its entry is dropped.
                var loadedAsset = TryLoadSong("Audio/" + dirname + "/" + filename);

                resource = new Resource(filename, dirname, loadedAsset);
                resourceDic.Add(resourceKey, resource);
            }
            return resource.GetAsSong();
        }

        private static SoundEffect LoadAudioResource(string dirname, SDictionary<string, Resource> resourceDic, string filename)
        {
            if (filename == null || filename == "")
                return null;

            string resourceKey = filename;
            Resource resource = null;

            if (!resourceDic.TryGetValue(resourceKey, out resource))
            {
                var loadedAsset = TryLoadSound("Audio/" + dirname + "/" + filename);

                // A failed sound load is not cached, so the next call with that name tries the
                // load again.
                if (loadedAsset == null) return null;
                loadedAsset.Name = resourceKey;

                resource = new Resource(filename, dirname, loadedAsset);
                resourceDic.Add(resourceKey, resource);
            }
            return resource.GetAsSoundEffect();
        }

        private static SpriteFont LoadFontResource(string dirname, SDictionary<string, Resource> resourceDic, string filename)
        {
            if (filename == null || filename == "")
                return null;

            string resourceKey = filename;
            Resource resource = null;

            if (!resourceDic.TryGetValue(resourceKey, out resource))
            {
                var loadedAsset = TryLoad<SpriteFont>(string.Format(graphicPath, dirname, filename));

                resource = new Resource(filename, dirname, loadedAsset);
                resourceDic.Add(resourceKey, resource);
            }
            return resource.GetAsFont();
        }

        public static bool ActorGraphicsInvalid()
        {
            return ActorGraphics == null || ActorGraphics.IsDisposed || ActorGraphics.IsContentLost;
        }

		/// <summary>
		/// Reloads when the key is absent, when its texture is disposed, or when it is a render
		/// target whose content was lost. A stale entry is disposed if Disposable and then removed.
		/// Example: Hero with hue 40 uses key Hero_40, loads Graphics/Faces/Hero for Faces, shifts
		/// its hue and names the texture Hero_40.
		/// </summary>
		private static Texture2D LoadTextureResource(string dirname, SDictionary<string, Resource> resourceDic, string filename, int hue)
		{
			if (filename == null || filename == "")
				return null;

			string resourceKey = filename + "_" + hue;
			Resource resource = null;
			bool reload = false;

			if (!resourceDic.TryGetValue(resourceKey, out resource)) {
				reload = true;
			} else {
				if ((resource.resource as Texture2D).IsDisposed) {
					reload = true;
				} else if (resource.resource is RenderTarget2D && (resource.resource as RenderTarget2D).IsContentLost) {
					reload = true;
				}
			}

			if (reload) {
				if (resource != null) {
					if (resource.Disposable) {
						resource.Dispose();
					}
					resourceDic.Remove(resourceKey);
				}

				var loadedAsset = TryLoadTexture(string.Format(graphicPath, dirname, filename));

				if (loadedAsset != null) {
					if (hue != 0) loadedAsset = ImageTools.ModifyHue(hue, loadedAsset);
					// Flash uses this name as its cache key, so each hue variant gets its own
					// flash texture.
					loadedAsset.Name = resourceKey;
				}

				resource = new Resource(filename, dirname, loadedAsset);
				resource.hue = hue;
				resourceDic[resourceKey] = resource;
			}

			return resource.GetAsTexture();
		}

        /// <summary>
        /// Ids below 1000 load from the Maps folder, in subfolder id/100 with a three-digit name:
        /// 257 becomes 2/Map257. A failed load returns null and skips DigestParameters. Id 1000
        /// builds Map(16, 512), and larger ids pass id minus 1000 to the Map constructor, so 1005
        /// gives Map(5).
        /// </summary>
        public static Map Map(int _map_id)
        {
            Map map;
            if (_map_id < 1000)
            {
                string mapNr = string.Format("{0:000}",_map_id);
                try
                {
                    map = Content.Load_Binary<Map>("Maps", (_map_id / 100).ToString() + "/Map" + mapNr);
                }
                catch
                {
                    map = null;
                }
                if(map!=null)map.DigestParameters();
            }
            else if (_map_id == 1000)
            {
                map = new Map(16, 512);
            }
            else
            {
                map = new Map(_map_id - 1000);
            }
            return map;
        }

        /// <summary>
        /// An unnamed texture gets a fresh flash copy on each call that is not cached and that
        /// nothing here disposes. A named one is cached under its name in flashTextures.
        /// </summary>
        public static Texture2D Flash(Texture2D intex)
        {
            if (intex.Name == null || intex.Name == "")
            {
                return newFlashTexture(intex);
            }

            if (!flashTextures.ContainsKey(intex.Name))
            {
                flashTextures.Add(intex.Name, new Resource(intex.Name, "Flashes", newFlashTexture(intex)));
            }

            return flashTextures[intex.Name].GetAsTexture();
        }

        /// <summary>
        /// Pixels with alpha above 100 turn white and keep their alpha; all other pixels are copied
        /// unchanged.
        /// </summary>
        private static Texture2D newFlashTexture(Texture2D intex)
        {
            Texture2D outtex = TextureFactory.MakeTexture(Device, intex.Width, intex.Height, intex.Tag?.ToString() + ".Cache.newFlashTexture");
            Color[] c = new Color[intex.Width * intex.Height];
            intex.GetData(c);

            for (int k = 0; k < c.Length; k++)
            {
                if (c[k].A > 100)
                {
                    c[k].R = 255;
                    c[k].G = 255;
                    c[k].B = 255;
                }
            }
            outtex.SetData(c);
            return outtex;
        }

        /// <summary>
        /// Systems and Fonts are not aged here. Systems are dropped by ClearSystem, MEMCLR or
        /// ReleaseFile, and Fonts only by ReleaseFile. flashTextures is aged here but no Clear
        /// method touches it.
        /// </summary>
        public static void Step()
        {
            StepResourceDictionary(Faces);
            StepResourceDictionary(Characters);
            StepResourceDictionary(Pictures);
            StepResourceDictionary(Animations);
            StepResourceDictionary(Battlers);
            StepResourceDictionary(Parallaxes);
            StepResourceDictionary(flashTextures);
            StepResourceDictionary(SElist);
            StepResourceDictionary(BGMlist);
            StepResourceDictionary(BGSlist);
            StepResourceDictionary(MElist);
        }

        public static void ClearAudio()
        {
            ClearResourceDictionary(SElist);
            ClearResourceDictionary(BGMlist);
            ClearResourceDictionary(BGSlist);
            ClearResourceDictionary(MElist);
        }

        private static void StepResourceDictionary(Dictionary<string, Resource> d)
        {
            // Keys are copied to an array first because entries are removed during the loop.
            var keys = d.Keys.ToArray();
            foreach (var k in keys)
            {
                var r = d[k];
                r.IncreaseCounter();

                if (r.Counter > scenes_after_release)
                {
                    d.Remove(k);
                    r.Dispose();
                }
            }
        }

        public static void Clear()
        {
            ClearResourceDictionary(Faces);
            ClearResourceDictionary(Characters);
            ClearResourceDictionary(Pictures);
            ClearResourceDictionary(Animations);
            ClearResourceDictionary(Battlers);
            ClearResourceDictionary(Parallaxes);
            ClearResourceDictionary(SElist);
            ClearResourceDictionary(BGMlist);
            ClearResourceDictionary(BGSlist);
            ClearResourceDictionary(MElist);
        }

        public static void ClearSystem()
        {
            if(Systems!=null) ClearResourceDictionary(Systems);
        }

        /// <summary>
        /// Uses a threshold of 1 instead of scenes_after_release, so any entry whose counter is
        /// already above 0 before the call is dropped.
        /// </summary>
        private static void ClearResourceDictionary(Dictionary<string, Resource> d)
        {
            var keys = d.Keys.ToArray();
            foreach (var k in keys)
            {
                var r = d[k];
                r.IncreaseCounter();

                if (r.Counter > 1)
                {
                    d.Remove(k);
                    r.Dispose();
                }
            }
        }

        public static bool PrioritizeLocalContent
        {
            get
            {
                return Content.PrioritizeLocalContent;
            }
            set
            {
                Content.PrioritizeLocalContent = value;
            }
        }

        /// <summary>
        /// A missing battler falls back to Scheletro_01, and the second StartsWith check stops that
        /// fallback from recursing. Any other failure, including a missing Scheletro_01, yields
        /// TextureMissing.
        /// </summary>
        public static Texture2D TryLoadTexture(string path)
        {
            try
            {
                return Content.Load<Texture2D>(path);
            }
            catch
            {
                string message = string.Format("++   Texture {0} is missing", path);
                MyDebug.WriteLine(message);
                if (path.StartsWith("Graphics/Battlers") && !path.StartsWith("Graphics/Battlers/Scheletro_01"))
                    return TryLoadTexture("Graphics/Battlers/Scheletro_01");
                return TextureMissing;
            }
        }

        /// <summary>
        /// Returns default(T), which is null for reference types, on any load failure.
        /// </summary>
        private static T TryLoad<T>(string path)
        {
            try
            {
                return Content.Load<T>(path);
            }
            catch
            {
                return default(T);
            }
        }

        public static LocalDictionary LoadDictionary(string name)
        {
            return Content.Load_Binary<LocalDictionary>("", name);
        }

        /// <summary>
        /// Any exception while loading name switches to fallback_file; a failure there propagates
        /// to the caller.
        /// </summary>
        public static LocalDictionary LoadDictionary(string name, string fallback_file)
        {
            try
            {
                return Content.Load_Binary<LocalDictionary>("", name);
            }
            catch
            {
                return Content.Load_Binary<LocalDictionary>("", fallback_file);
            }
        }

        /// <summary>
        /// Once SoundLock sets this, TryLoadSound and TryLoadSong return null; nothing here clears
        /// it again.
        /// </summary>
        private static bool soundLock = false;
        private static SoundEffect TryLoadSound(string path)
        {
            if (soundLock) return null;
            try
            {
                return Content.Load<SoundEffect>(path);
            }
            catch (Exception)
            {
                // Falls back to a file named missing in the same folder, such as Audio/SE/missing,
                // joined with the platform separator.
                string newpath = Path.Combine(Path.GetDirectoryName(path), "missing");
                try
                {
                    return Content.Load<SoundEffect>(newpath);
                }
                catch
                {
                    return null;
                }
            }
        }

        private static Song TryLoadSong(string path)
        {
            if (soundLock) return null;
            try
            {
                return Content.LoadSong(path);
            }
            catch (Exception)
            {
                return null;
            }
        }

        internal static void SoundLock()
        {
            soundLock = true;
        }

        public static void ClearBattle()
        {
            ClearResourceDictionary(Animations);
            ClearResourceDictionary(Battlers);
        }

        public static void ReleaseSystem(string filename)
        {
            ReleaseFile(Path.Combine("graphics", "system"), filename);
        }

        /// <summary>
        /// The folder is lower-cased to match the Dictionaries keys, so it must use the separator
        /// Path.Combine produced there, as ReleaseSystem does. Audio entries are keyed by file name
        /// alone.
        /// </summary>
        public static void ReleaseFile(string folder, string filename)
        {
            Resource r = null;
            SDictionary<string,Resource> d;
            if (folder.StartsWith("Graphics", StringComparison.OrdinalIgnoreCase))
            {
                // Texture keys have the hue appended, so the "_0" entry must exist first. After
                // that, every hue variant of the file is released.
                if (Dictionaries.TryGetValue(folder.ToLowerInvariant(), out d) && d.TryGetValue(filename + "_0", out r))
                {
                    var keys = d.Keys.Where(Key => d[Key].filename == filename).ToArray();
                    foreach (var key in keys)
                    {
                        r = d[key];
                        d.Remove(key);
                        r.Dispose();
                    }
                }
            }
            else
            {
                if (Dictionaries.TryGetValue(folder.ToLowerInvariant(), out d) && d.TryGetValue(filename, out r))
                {
                    d.Remove(filename);
                    r.Dispose();
                }
            }
        }

        /// <summary>
        /// Flash textures and audio are not reloaded here.
        /// </summary>
        public static void OnGameResumed()
        {
            ReloadDictionary(Faces,"Faces");
            ReloadDictionary(Characters,"Characters");
            ReloadDictionary(Pictures,"Pictures");
            ReloadDictionary(Systems,"System");
            ReloadDictionary(Animations,"Animations");
            ReloadDictionary(Battlers,"Battlers");
            ReloadDictionary(Parallaxes,"Parallaxes");
            ReloadFontDictionary(Fonts,"Font");

        }
        /// <summary>
        /// Font keys are plain file names, so the key itself forms the path.
        /// </summary>
        static void ReloadFontDictionary(Dictionary<string, Resource> Dic, string path)
        {
            foreach(var k in Dic.Keys)
            {
                if(k=="")continue;
                Content.ReloadAsset<SpriteFont>("Graphics/"+path+"/"+k, Dic[k].GetAsFont());
            }
        }

        /// <summary>
        /// Uses r.filename because texture keys carry a hue suffix. Hued entries are skipped, since
        /// their pixels come from ImageTools.ModifyHue and not directly from a file.
        /// </summary>
        private static void ReloadDictionary(Dictionary<string, Resource> Dic, string path)
        {
            foreach(var k in Dic.Keys)
            {
                if(k=="")continue;
                Resource r = Dic[k];
                if(r.hue == 0)
                    Content.ReloadAsset<Texture2D>("Graphics/"+path+"/"+r.filename,r.GetAsTexture());
            }
        }

        /// <summary>
        /// Ages and drops entries like Clear, also covering Systems, then unloads the content
        /// manager.
        /// </summary>
        public static void MEMCLR()
        {
            ClearResourceDictionary(Faces);
            ClearResourceDictionary(Characters);
            ClearResourceDictionary(Systems);
            ClearResourceDictionary(Pictures);
            ClearResourceDictionary(Animations);
            ClearResourceDictionary(Battlers);
            ClearResourceDictionary(Parallaxes);
            ClearResourceDictionary(SElist);
            ClearResourceDictionary(BGMlist);
            ClearResourceDictionary(BGSlist);
            ClearResourceDictionary(MElist);
            Content.Unload();
        }

        /// <summary>
        /// Only ActorGraphics and ActorBattleGraphics are disposed. NetBattleGraphics is only
        /// nulled, and ActorWorldGraphics is left unchanged.
        /// </summary>
        public static void ClearActorGraphics()
        {
            if(ActorGraphics != null)
                ActorGraphics.Dispose();
            if(ActorBattleGraphics != null)
                ActorBattleGraphics.Dispose();
            ActorBattleGraphics = null;
            ActorGraphics = null;
            NetBattleGraphics = null;
            Characters.Remove("Actor1");
            Battlers.Remove("Actor1");
        }
    }
}
