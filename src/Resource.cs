/*
 * Wraps one loaded object together with its file and directory name, an access counter and a hue.
 * IncreaseCounter raises the counter and each typed getter resets it to zero, so Counter tells how
 * many increments have passed since the last access. The typed getters use as, so they return null
 * when the object is of a different type.
 */
using System;

using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework;
using Android.Runtime;

namespace RPG
{
    public class Resource
    {
        public Boolean Disposable = true;
        private Boolean isDisposed = false;
        internal Object resource;

        private int counter;
        public int hue;
        public Resource(string filename, string dirname, Object resource)
        {
            this.filename = filename;
            this.dirname = dirname;
            this.counter = 0;
            this.resource = resource;
        }
        /// <summary>
        /// The finalizer disposes too, unless Disposable is false.
        /// </summary>
        ~Resource()
        {
            // Dispose throws when Disposable is false, so the finalizer checks that flag first.
            if (!isDisposed && Disposable)
                Dispose();
        }
        internal void IncreaseCounter()
        {
            counter++;
        }
        internal Texture2D GetAsTexture()
        {
            counter = 0;
            return resource as Texture2D;
        }
        internal SoundEffect GetAsSoundEffect()
        {
            counter = 0;
            return resource as SoundEffect;
        }
        internal Song GetAsSong()
        {
            counter = 0;
            return resource as Song;
        }
        internal SpriteFont GetAsFont()
        {
            counter = 0;
            return resource as SpriteFont;
        }
        public int Counter
        {
            get { return counter; }
        }
        /// <summary>
        /// Only textures other than the shared Cache.TextureMissing are released; other object
        /// types are simply dropped. A second call finds resource null and releases nothing.
        /// </summary>
        public void Dispose()
        {
            if (!Disposable)
                throw new NotImplementedException();
            if (resource is Texture2D && resource != Cache.TextureMissing)
                MC.Dispose(resource as IDisposable);
            isDisposed = true;
            resource = null;
        }

        public String filename { get; set; }
        public String dirname { get; set; }
    }
}
