/*
 * Disposes resources either at once or through a queue that Update drains one item per call. It
 * also provides a pair of calls that snapshot the size of the managed heap with GC.GetTotalMemory.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;

namespace RPG
{
    public static class MC
    {
        /// <summary>
        /// FIFO queue of deferred disposals; Dispose with immediate set to false adds an item only
        /// if it is not already in the queue, so an object is not queued twice at once.
        /// </summary>
        static Queue<IDisposable> disposeOnNextUpdate = new Queue<IDisposable>();

        public static void preRegister()
        {
        }

        public static void register(Object obj, string text)
        {
        }

        public static void Dispose(IDisposable texture)
        {
            Dispose(texture, true);
        }

        public static void Dispose(IDisposable texture, bool immediate)
        {
            if (texture != null)
            {
                if (immediate)
                {
                    DoDispose(texture);
                }
                else
                {
                    if (!disposeOnNextUpdate.Contains(texture))
                        disposeOnNextUpdate.Enqueue(texture);
                }
            }
        }

        public static void Update()
        {
            // At most one queued object is disposed per call, so a backlog of 5 takes 5 updates to
            // clear.
            if (disposeOnNextUpdate.Count > 0)
            {
                IDisposable disp = disposeOnNextUpdate.Dequeue();
                DoDispose(disp);
            }
        }

        public static void DoDispose(IDisposable obj)
        {
            obj.Dispose();
        }

        static int CalcSize(Object obj)
        {
            if (obj is Texture2D)
            {
                Texture2D image = obj as Texture2D;
                // Four bytes per pixel, times 8, over 1024: a 256 by 256 texture gives 256 * 256 *
                // 32 / 1024 = 2048.
                return (image.Width * image.Height * 4 * 8 / 1024);
            }
            if (obj is SpriteFont)
            {
                return 0;
            }
            if (obj is Microsoft.Xna.Framework.Audio.SoundEffect)
            {
                return 0;
            }
            if (obj is Microsoft.Xna.Framework.Media.Song)
            {
                return 0;
            }
            return 0;
        }

#pragma warning disable 0219        // warning: variable assigned but never used

        static long memtick = 0;

        public static void MemoryTick()
        {
            memtick = GC.GetTotalMemory(false);
        }

        public static void MemoryTock(string message)
        {
            // The left operand reads the old snapshot before the assignment stores the new one, so
            // diff is old minus new, which is positive when memory shrank.
            long diff = memtick - (memtick = GC.GetTotalMemory(false));
        }

#pragma warning restore 0219    // warning: variable assigned but never used
    }
}
