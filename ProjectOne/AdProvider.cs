/*
 * Ad provider whose AdProviderBase overrides all do nothing when called.
 */
namespace ProjectOne
{
    class AdProvider : AdProviderBase
    {
        public override void InitInterstitial()
        { }
        public override void showit()
        { }
        public override void InitAdEngine()
        { }
    }
}
