/*
 * Stores a colour as four floats, each 1 by default, and writes them as red, green, blue and alpha
 * singles. The reading constructor expects that same order.
 */
using System;
using System.IO;

namespace RPG {
    [Serializable]
    [Preserve(AllMembers = true)]
    public class MyColor {
        public float red = 1;
        public float green = 1;
        public float blue = 1;
        public float alpha = 1;

        public MyColor() {
        }

        public MyColor(float red, float green, float blue, float alpha) {
            this.red = red;
            this.green = green;
            this.blue = blue;
            this.alpha = alpha;
        }

        public MyColor(BinaryReader br) {
            red = br.ReadSingle();
            green = br.ReadSingle();
            blue = br.ReadSingle();
            alpha = br.ReadSingle();
        }

        /// <summary>
        /// Returns a new instance with the same four channel values, so changing the copy leaves
        /// this colour as it was.
        /// </summary>
        public MyColor Clone {
            get { return new MyColor(red, green, blue, alpha); }
        }

        public void binary_write(BinaryWriter bw) {
            bw.Write(red);
            bw.Write(green);
            bw.Write(blue);
            bw.Write(alpha);
        }
    }
}
