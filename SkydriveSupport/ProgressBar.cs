/*
 * Holds progress state: a fraction, indeterminate flag and visibility.
 */
namespace SkydriveSupport
{
    class ProgressBar
    {
        public float Value;
        public bool IsIndeterminate;
        public bool visible;
    }
}
