/*
 * Holds one labelled number for display, with a NumberFormat that falls back to normal when the
 * two-argument constructor is used.
 */
namespace ProjectOne
{
    class Stat
    {
        public NumberFormat format;
        public float value;
        public string description;

        public Stat(string description, float value)
        {
            this.value = value;
            this.description = description;
            format = NumberFormat.normal;
        }

        public Stat(string description, float value, NumberFormat format)
        {
            this.value = value;
            this.description = description;
            this.format = format;
        }
    }
}
