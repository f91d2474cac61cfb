using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;
using System.Collections.Generic;

namespace RPG
{
    public static class MC
    {
        /// <summary>
        /// Holds disposals to run later, at most one per Update.
        /// </summary>
        private static Queue<IDisposable> disposeOnNextUpdate = new Queue<IDisposable>();
        private static Int64 memtick = 0;

        public static void preRegister()
        {

        }
        public static void register(Object obj, String text)
        {

        }

        public static void Dispose(IDisposable texture)
        {
            Dispose(texture, true);
        }


        public static void Dispose(IDisposable texture, bool immediate)
        {
            if (texture == null) return;
            if (immediate)
            {
                DoDispose(texture);
            } else
            {
                // Contains is a linear scan. It keeps the same object from being queued twice.
                if (!disposeOnNextUpdate.Contains(texture)) // queue least amount of disposes possible
                    disposeOnNextUpdate.Enqueue(texture);
            }
        }

        public static void Update()
        {
            if (disposeOnNextUpdate.Count > 0) // dispose only one per update call if already queued,
                // to make sure a little breaks in between disposing to not slow game down immensely,
                //while still making sure of no memory leak
            {
                var texture = disposeOnNextUpdate.Dequeue();
                DoDispose(texture);
            }
        }

        public static void DoDispose(IDisposable obj)
        {
            obj.Dispose();
        }

        private static int CalcSize(Object obj)
        {
            if (obj is Texture2D)
            {
                var texture = (obj as Texture2D);
                // Width * Height * 32 / 1024, e.g. 256x256 gives 2048. The result is never used.
                return texture.Width * texture.Height * 32 / 1024;
            } else if (obj is SpriteFont)
            {
                return 0;
            } else if (obj is SoundEffect)
            {
                return 0;
            } else if (obj is Song)
            {
                return 0;
            }
            return 0;
        }

        public static void MemoryTick()
        {
            memtick = GC.GetTotalMemory(false);
        }
        public static void MemoryTock(String message)
        {
            Int64 memtock = memtick;
            memtick = GC.GetTotalMemory(false);
            // The difference is computed but not reported.
            Int64 diffKB = (memtick - memtock) / 1024;
        }
    }
}
