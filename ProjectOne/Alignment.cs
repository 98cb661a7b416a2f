// Alignment: the indent values of Window_Base.draw_text_now (0 left, 1 centred, 2 right).
namespace ProjectOne
{
    /// <summary>
    /// Values must stay 0, 1 and 2 because they are passed as indent values.
    /// </summary>
    internal static class Alignment
    {
        public const int left = 0;
        public const int center = 1;
        public const int right = 2;
    }
}
