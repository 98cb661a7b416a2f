/*
 * Provides empty initialize, Update and Draw hooks, so calling them has no effect.
 */
namespace ProjectOne
{
    public static class Bench_PerformanceTools
    {
        public static void initialize()
        {
        }

        public static void Update()
        {
        }

        public static void Draw()
        {
        }
    }
}
