/*
 * Extends the content manager so that loose media files and .bin data in content storage are used
 * alongside compiled XNB assets. For sounds, Load looks for a .ogg or .wav file, and for textures
 * a .png or .jpg, under the prefixed root in FileTools.Content; a file found there is loaded
 * directly, otherwise the XNB is read through ReadAsset. OpenStream decides where XNB streams come
 * from. It tries packaged content first when PrioritizeLocalContent is set or file access is not
 * permitted, then content storage when cloud sync is preferred, then the base lookup.
 * FileTools.Content must be set before loading, and every result is passed to MC.register.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Content;
using System.IO;

namespace RPG
{
    public class MyContentManager : ContentManager
    {
        /// <summary>
        /// Added straight onto RootDirectory with no separator, e.g. root Content gives .Content.
        /// </summary>
        private const String contentPrefix = ".";
        public bool PrioritizeLocalContent;
        private bool disposed;
        private bool preferCloudSync;
        public MyContentManager(IServiceProvider serviceProvider, bool prefer_cloudsync) : base(serviceProvider)
        {
            preferCloudSync = prefer_cloudsync;
        }
        public MyContentManager(IServiceProvider serviceProvider, string rootDirectory, bool prefer_cloudsync)
            : base(serviceProvider, rootDirectory)
        {
            preferCloudSync = prefer_cloudsync;
        }
        /// <summary>
        /// The disposed flag keeps the finalizer from running the base dispose a second time after
        /// an explicit Dispose.
        /// </summary>
        ~MyContentManager()
        {
            if (!disposed)
                Dispose(true);
        }
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            disposed = true;
        }

        public override T Load<T>(string assetName)
        {
            MC.preRegister();
            String[] extensions;

            if (typeof(T) == typeof(Song) ||
                typeof(T) == typeof(SoundEffect))
            {
                extensions = new string[] {".ogg", ".wav" };
            } else if (typeof(T) == typeof(Texture2D))
            {
                extensions = new string[] { ".png", ".jpg" };
            } else
            {
                extensions = new string[0];
            }

            // Extensions are tried in order and the first file found wins, so an .ogg hides a .wav
            // of the same name. Types without a list skip this loop.
            foreach (var e in extensions)
            {
                // e.g. asset Graphics/hero with root Content and .png gives
                // .Content/Graphics/hero.png; any extension on the asset name is dropped.
                String fileName = Path.Combine(contentPrefix + RootDirectory, Path.GetDirectoryName(assetName), Path.GetFileNameWithoutExtension(assetName) + e);
                if (FileTools.Content.FileExists(fileName))
                {
                    T loose = LoadLooseFile<T>(fileName);
                    MC.register(loose, fileName);
                    return loose;
                }
            }

            // Unlike base Load, ReadAsset does not keep the asset in the manager's cache. The
            // no-op callback also keeps its disposables out of the manager's list, so Unload does
            // not dispose it.
            T asset = base.ReadAsset<T>(assetName, this.IgnoreDisposableAsset);
            MC.register(asset, assetName);
            return asset;
        }

        /// <summary>
        /// ReadAsset reads only XNB, so a loose file is loaded here as fits its type.
        /// </summary>
        private T LoadLooseFile<T>(string fileName)
        {
            // Songs are opened by path rather than by stream. Every other type that reaches this
            // point, apart from SoundEffect, is read as a texture.
            if (typeof(T) == typeof(Song))
                return (T)(object)Song.FromUri(fileName, new Uri(MakePathRooted(fileName), UriKind.Relative));
            using (var stream = FileTools.Content.OpenStreamRead(fileName))
            {
                if (typeof(T) == typeof(SoundEffect))
                    return (T)(object)SoundEffect.FromStream(stream);
                var graphics = (IGraphicsDeviceService)ServiceProvider.GetService(typeof(IGraphicsDeviceService));
                return (T)(object)Texture2D.FromStream(graphics.GraphicsDevice, stream);
            }
        }

        public T Load_Binary<T>(string folder, string assetName) where T : IBinarizable, new()
        {
            MC.preRegister();
            assetName = Path.Combine(folder, assetName);

            T x;
            // The .bin copy in content storage is used only when cloud sync is preferred;
            // otherwise XnaExtensions loads the asset.
            if (preferCloudSync && FileTools.Content.FileExists(Path.Combine(contentPrefix + RootDirectory, assetName + ".bin")))
            {
                x = Load_Roaming_Binary<T>(Path.Combine(contentPrefix + RootDirectory, assetName + ".bin"));
            } else
            {
                x = XnaExtensions.Content_Load_Binary1<T>(assetName);
            }

            MC.register(x, assetName);
            return x;
        }

        public T[] Load_BinaryA<T>(string folder, string assetName) where T : IBinarizable, new()
        {
            MC.preRegister();
            assetName = Path.Combine(folder, assetName);
            T[] x;
            if (preferCloudSync && FileTools.Content.FileExists(Path.Combine(contentPrefix + RootDirectory, assetName + ".bin")))
            {
                x = Load_Roaming_BinaryA<T>(Path.Combine(contentPrefix + RootDirectory, assetName + ".bin"));
            }
            else
            {
                x = XnaExtensions.Content_Load_Binary_D2<T>(assetName);
            }

            MC.register(x, assetName);
            return x;
        }

        public static T Load_Roaming_Binary<T>(String filename) where T : IBinarizable, new()
        {
            using (BinaryReader br = FileTools.Content.OpenStreamBinaryReadMemory(filename))
            {
                T x = new T();
                x.binary_read(br);
                return x;
            }
        }

        public static T[] Load_Roaming_BinaryA<T>(String filename) where T : IBinarizable, new()
        {
            using (BinaryReader br = FileTools.Content.OpenStreamBinaryReadMemory(filename))
            {
                // Layout: an int count, then for each slot a bool, followed by the item's data
                // only when the bool is true. For example, count 3 with flags true, false, true
                // leaves x[1] at its default.
                int count = br.ReadInt32();
                T[] x = new T[count];
                for(int i = 0; i < count; i++)
                {
                    bool exists = br.ReadBoolean();
                    if(exists)
                    {
                        x[i] = new T();
                        x[i].binary_read(br);
                    }
                }
                return x;
            }
        }

        protected override Stream OpenStream(string assetName)
        {
            // For the storage checks, an extensionless Graphics/hero becomes
            // Content/Graphics/hero.xnb. A name with an extension keeps its path, and only its
            // extension and prefix are removed for the final fallback.
            String newassetName = assetName;

            String adaptedAssetName = assetName;
            // A name with an extension is a path in content storage. Without one, it maps to
            // the .xnb file under RootDirectory.
            if (Path.HasExtension(assetName))
            {
                adaptedAssetName = Path.ChangeExtension(assetName, null);
                if (adaptedAssetName.StartsWith(contentPrefix))
                    adaptedAssetName = adaptedAssetName.Substring(contentPrefix.Length);
            }
            else
            {
                newassetName = Path.Combine(RootDirectory, assetName + ".xnb");
            }

            if (PrioritizeLocalContent || !Constants.FileAccessPermitted)
            {
                // Only a ContentLoadException falls through to the other sources; any other error
                // propagates.
                try
                {
                    // Strips the prefix, then RootDirectory and one separator, so that
                    // base.OpenStream, which adds the root itself, gets a path relative to it.
                    String relativeName = newassetName;

                    if (relativeName.StartsWith(contentPrefix)) 
                        relativeName = relativeName.Substring(contentPrefix.Length);

                    if (relativeName.StartsWith(RootDirectory))
                        relativeName = relativeName.Substring(RootDirectory.Length + 1);

                    return base.OpenStream(relativeName);
                }
                catch (ContentLoadException)
                {
                    // forget this one
                }

            }

            // A null Content manager is tolerated here, unlike in Load.
            if (preferCloudSync && FileTools.Content != null && FileTools.Content.FileExists(newassetName))
                return FileTools.Content.OpenStreamRead(newassetName);


            // Last resort: the base lookup with the extension-free name.
            return base.OpenStream(adaptedAssetName);
        }

        /// <summary>
        /// A file in content storage gets its operating system path from the manager; otherwise the
        /// path is built under the application folder and RootDirectory.
        /// </summary>
        public string MakePathRooted(string originalAssetName)
        {
            if(FileTools.Content.FileExists(originalAssetName))
            {
                return FileTools.Content.getWinPath(originalAssetName);
            }

            return Path.Combine(AppContext.BaseDirectory, RootDirectory, originalAssetName);
        }

        private void IgnoreDisposableAsset(IDisposable disposable)
        {
        }

        internal void ReloadAsset<T>(String path, T asset)
        {
            base.ReloadAsset<T>(path, asset);
        }

        /// <summary>
        /// Goes through the overridden Load, so a loose .ogg or .wav is tried before the XNB.
        /// </summary>
        internal Song LoadSong(String path)
        {
            return this.Load<Song>(path);
        }
    }
}
