/*
 * Frame-driven state for screen fades, timed waits and transitions, plus setters that skip
 * repeated render-target and viewport changes on Globals.Device. Update has to run once per frame:
 * it counts frames, counts down the wait, moves the fade timer toward 0 on a fade-out or toward
 * fadeLenght on a fade-in, and ends a transition once its timer passes the duration. fadeAmount
 * maps the fade timer linearly onto 0-255, and can_pause is false while any of these is active. A
 * callback given to fadeout runs when a fade finishes.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RPG;
using ProjectOne;

namespace ProjectOne
{
    public class GraphicsManagement
    {
        public int frame_count = 0;
        public int frame_rate = 60;
        public int fadeTimer = 1;
        public byte fadeAmount
        {
            // Example: after fadeout(30) the value starts at 255, and after 15 updates Lerp gives
            // 127.5, which the byte cast truncates to 127.
            get { return (byte)MathHelper.Lerp(0, 255, (float)this.fadeTimer / (float)this.fadeLenght); }
        }
        public int fadeLenght = 1;
        public bool can_pause
        {
            get { return !waiting && !fadingIn && !fadingOut && !transitioning; }
        }
        public bool fadingIn = false;
        public bool fadingOut = false;
        private int waitTimer = 0;
        public bool waiting = false;
        internal int transitionTimer = 0;
        internal int transitionDuration = 1;
        internal Texture2D transitionEffectTexture;
        internal RenderTarget2D sceneTex;
        private Action fade_delegate = null;
        internal bool transitioning;
        internal bool frozen;

        internal void Update()
        {
            
            frame_count++;
            // The timer keeps falling below zero when no wait is set; waiting is true only while
            // it stays positive.
            waitTimer--;
            waiting = (this.waitTimer > 0);
            if (this.fadingIn || this.fadingOut)
            {
                if (this.fadingOut)
                    this.fadeTimer--;
                else if (this.fadingIn)
                    this.fadeTimer++;

                if (this.fadeTimer == 0)
                {
                    this.fadingOut = false;
                    // The stored callback is cleared before it runs, so a callback that starts
                    // another fade with its own callback keeps that new one.
                    Action callback = fade_delegate;
                    fade_delegate = null;
                    if (callback != null) callback();
                }
                else if (this.fadeTimer == this.fadeLenght)
                {
                    this.fadingIn = false;
                    Action callback = fade_delegate;
                    fade_delegate = null;
                    if (callback != null) callback();
                }
            }
            if (transitioning)
            {
                transitionTimer++;
                if (transitionTimer > transitionDuration)
                    transitioning = false;

            }
        }

        /// <summary>
        /// Leaves any callback stored earlier in place.
        /// </summary>
        internal void fadeout(int p)
        {
            this.fadeTimer = p;
            this.fadeLenght = p;
            this.fadingOut = true;
            this.fadingIn = false;
        }
        internal void fadeout(int p, Action fade_delegate)
        {
            this.fadeTimer = p;
            this.fadeLenght = p;
            this.fadingOut = true;
            this.fadingIn = false;
            this.fade_delegate = fade_delegate;
        }
        internal void fadein(int p)
        {
            // Starts at 0 so fadeAmount rises from 0 to 255 over p updates.
            this.fadeTimer = 0;
            this.fadeLenght = p;
            this.fadingOut = false;
            this.fadingIn = true;

        }

        internal void wait(int duration)
        {
            waitTimer = duration;
            waiting = waitTimer > 0;
        }

        internal void transition(int time, string picturename, int boh)
        {
            
        }
        #region RenderTargetStates
        internal void freeze()
        {
            frozen = true;
        }
        internal void unfreeze()
        {
            frozen = false;
        }
        #endregion

        internal void transition(int p)
        {
        }
        RenderTarget2D currentTarget = null;
        public void SetRenderTarget(RenderTarget2D renderTarget)
        {
            // The device is called only when the target differs from the last one set through this
            // method; a target changed on the device directly goes unnoticed here.
            if (this.currentTarget != renderTarget)
            {
                currentTarget = renderTarget;
                Globals.Device.SetRenderTarget(renderTarget);
            }
        }
        public void SetTexture(Object o)
        {
            Globals.Device.Textures[0] = null;
        }
        Viewport currentVP;
        internal void SetViewport(Viewport viewport)
        {
            // Only Bounds are compared, so a viewport that differs just in depth range is not
            // applied.
            if (currentVP.Bounds != viewport.Bounds)
            {
                currentVP = viewport;
                Globals.Device.Viewport = viewport;
            }
        }


    }
}
