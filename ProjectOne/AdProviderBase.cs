/*
 * Base for an interstitial ad provider that counts time in frames. The constructor sets the
 * countdown from the start delay times the frame rate, then calls the subclass's InitAdEngine and
 * InitInterstitial. Subclass callbacks mark an ad as loaded, set a retry delay after a failed
 * load, or request a new ad after one closes. ShowInterstitialIfReady shows a loaded ad at most
 * once.
 */
using System;

namespace ProjectOne
{
    public abstract class AdProviderBase
    {

        protected const int betweenAdvTimerStartSeconds = 360;
        protected const int betweenAdvTimerMaxSeconds = 240;
        protected const int betweenTryLoadAdvertSeconds = 180;

        public abstract void InitAdEngine();

        protected int frames_to_next_advert = -1;
        protected int frames_to_next_try_to_load = -1;

        bool _interstitialIsLoaded = false;

        public AdProviderBase()
        {
            // Example: at 60 frames per second this is 360 * 60 = 21600 frames.
            frames_to_next_advert = betweenAdvTimerStartSeconds * Globals.Graphics.frame_rate;
            InitAdEngine();
            InitInterstitial();
        }

        public abstract void InitInterstitial();
        internal void interstitial_FailedToReceiveAd()
        {
            // Example: at 60 frames per second the retry wait is 180 * 60 = 10800 frames.
            frames_to_next_try_to_load = betweenTryLoadAdvertSeconds * Globals.Graphics.frame_rate;
        }
        internal virtual void interstitial_AdClosed()
        {
            InitInterstitial();
        }
        internal void interstitial_ReceivedAd()
        {
            _interstitialIsLoaded = true;
        }

        bool interstitialIsLoaded {
            get { return _interstitialIsLoaded; }
        }

        public bool ShowInterstitialIfReady()
        {
            if (interstitialIsLoaded)
            {
                // The flag is cleared before showit runs, so an ad that throws is not shown again;
                // the catch requests a fresh ad instead.
                _interstitialIsLoaded = false;
                ResetTimer();
                try
                {
                    showit();
                    return true;
                }
                catch (Exception)
                {
                    InitInterstitial();
                }
            }
            return false;
        }

        public abstract void showit();

        public virtual void Update()
        {
        }
        public bool isPromoTime
        {
             get
            {
                return DateTime.Now >  new DateTime(2014, 12, 14) && 
                    DateTime.Now  < new DateTime(2015, 01, 12);
            }
        }
        internal void Check_And_Launch_Scene()
        {
        }

        void ResetTimer()
        {
            // After a shown ad the wait uses the shorter 240-second value, not the 360-second
            // start value.
            frames_to_next_advert = betweenAdvTimerMaxSeconds * Globals.Graphics.frame_rate;
        }
    }
}
