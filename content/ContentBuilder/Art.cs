// Art: flat-colour placeholder pictures (PNG, written byte by byte) for every picture the game loads by name,
// in the sizes the code cuts them by (RPG Maker VX sizes), and Graphics/eve.xnb (Cache.initialize's Texture2D).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace ContentBuilder
{
    static class Art
    {
        /// <summary>
        /// Writes each picture as a PNG under the Graphics folder inside content, at the path given
        /// relative to it. Each call builds the whole RGBA buffer in memory before the file is
        /// written.
        /// </summary>
        public static void Write(string content)
        {
            string gfx = Path.Combine(content, "Graphics");

            // Graphics/System: window skin, icons, tilesets, screens and small parts.
            Png(gfx, "System/Window", 128, 128, 40, 60, 120);
            Png(gfx, "System/IconSet", 16 * 24, 64 * 24, 200, 200, 80);   // 1024 icons: the code draws up to 991 + n
            Png(gfx, "System/Balloon", 8 * 32, 10 * 32, 255, 255, 255);
            Png(gfx, "System/Title", 544, 416, 30, 30, 60);
            Png(gfx, "System/Loading", 544, 416, 0, 0, 0);
            Png(gfx, "System/GameOver", 544, 416, 60, 0, 0);
            Png(gfx, "System/Stars", 544, 416, 10, 10, 30);
            Png(gfx, "System/TileA1", 512, 384, 40, 80, 200);
            Png(gfx, "System/TileA2", 512, 384, 60, 160, 60);
            Png(gfx, "System/TileA3", 512, 256, 140, 110, 80);
            Png(gfx, "System/TileA4", 512, 480, 120, 120, 120);
            // TileA5 is the only tileset with two colours, so it has its own builder rather than a
            // single-colour Png call.
            A5(gfx);
            // Alpha 0 makes the upper-layer tilesets, B through E3, fully transparent, so nothing
            // shows over the tiles below them.
            Png(gfx, "System/TileB", 512, 512, 0, 0, 0, 0);
            Png(gfx, "System/TileC", 512, 512, 0, 0, 0, 0);
            Png(gfx, "System/TileD", 512, 512, 0, 0, 0, 0);
            Png(gfx, "System/TileE1", 512, 512, 0, 0, 0, 0);
            Png(gfx, "System/TileE2", 512, 512, 0, 0, 0, 0);
            Png(gfx, "System/TileE3", 512, 512, 0, 0, 0, 0);
            Png(gfx, "System/Cursor", 32, 32, 255, 255, 0);
            Png(gfx, "System/minimap", 64, 64, 255, 255, 255);
            Png(gfx, "System/tacticsback", 544, 416, 20, 20, 40);
            Png(gfx, "System/leaderback", 544, 416, 20, 40, 20);
            Png(gfx, "System/flag", 32, 32, 255, 0, 0);
            Png(gfx, "System/cross", 32, 32, 255, 0, 0);
            Png(gfx, "System/MenuArrow", 16, 16, 255, 255, 255);
            Png(gfx, "System/LevelUpBar", 128, 16, 60, 60, 60);
            Png(gfx, "System/LevelUpFill", 128, 16, 255, 200, 0);
            Png(gfx, "System/ExperienceBar", 128, 8, 60, 60, 60);
            Png(gfx, "System/ExperienceBarFull", 128, 8, 0, 200, 255);
            Png(gfx, "System/HelpIcon", 24, 24, 255, 255, 255);
            Png(gfx, "System/Promo/BuyFull", 544, 416, 0, 0, 80);
            // Runs from i = 1 to 31 inclusive, giving 31 files named with a space before the
            // number, "Promo 1" through "Promo 31".
            for (int i = 1; i <= 31; i++)
                Png(gfx, "System/Promo/Promo " + i, 544, 416, 0, 0, 80);
            foreach (string locale in new[] { "en", "it", "ru", "es", "de", "cn" })
                Png(gfx, "System/Flags/" + locale, 64, 64, 200, 200, 200);
            foreach (string input in new[] { "Keyboard", "Gamepad", "Touch" })
                Png(gfx, "System/Help_" + input + "_ENG", 544, 416, 20, 20, 20);

            // Characters: sheets of 8 characters of 3x4 frames of 32x32; faces: 4x2 faces of 96x96.
            foreach (string name in new[] { "Actor1", "People1", "Monster1", "Vehicle", "Door" })
                Png(gfx, "Characters/" + name, 384, 256, 220, 180, 140);
            // Each sheet is 4 characters of 3 frames of 32 pixels across (384) and 2 characters of
            // 4 frames of 32 pixels down (256).
            foreach (string name in new[] { "Warrior", "Mage", "Ranger" })
                Png(gfx, "Characters/Classes/" + name, 384, 256, 220, 180, 140);
            // Each face sheet is 4 faces of 96 across (384) and 2 faces of 96 down (192).
            foreach (string name in new[] { "Actor1", "People1", "Missing", "ni", "na", "mi", "jj" })
                Png(gfx, "Faces/" + name, 384, 192, 240, 200, 170);

            // Battlers: 3 frames a row, a row a character (Sprite_BattleCharacter: a third of the width, a quarter of the
            // height), 32x32; the party's sheet holds its four heroes by character index. Shadow: under each battler.
            foreach (string name in new[] { "Slime96x128", "Bat96x128", "Orc96x128" })
                Png(gfx, "Battlers/" + name, 96, 128, 120, 200, 120);
            // 96 is 3 frames of 32, and 128 is 4 rows of 32, one row for each of the four heroes.
            Png(gfx, "Battlers/Actor1", 96, 128, 220, 180, 140);
            // Alpha 96 gives a half-see-through black strip rather than a solid one.
            Png(gfx, "System/Shadow", 32, 8, 0, 0, 0, 96);

            // Animations: 5 cells of 192x192 a row.
            foreach (string name in new[] { "Hit", "Poison", "Fire", "Heal" })
                Png(gfx, "Animations/" + name, 960, 384, 255, 255, 255, 160);

            Png(gfx, "Parallaxes/Sky", 544, 416, 100, 150, 255);
            Png(gfx, "Pictures/Cap_1", 160, 120, 80, 80, 80);

            // Graphics/eve: the picture of a character with no sheet (Content.Load<Texture2D>).
            Xnb.WriteTexture(Path.Combine(gfx, "eve.xnb"), 384, 256, 0, 0, 0, 0);
        }

        /// <summary>TileA5: 8x16 tiles of 32x32; tile 0 (1536) is the floor, tile 8 (1544) the wall.</summary>
        static void A5(string gfx)
        {
            // 256x512 pixels is 8 columns by 16 rows of 32-pixel tiles, 4 bytes a pixel.
            byte[] rgba = new byte[256 * 512 * 4];
            for (int y = 0; y < 512; y++)
                for (int x = 0; x < 256; x++)
                {
                    // Pixel rows 32 to 63 are the second row of tiles. Counting left to right,
                    // then top to bottom, those are tiles 8 to 15, so all eight get the wall
                    // colour and every other tile gets the floor colour. For example, pixel (40,
                    // 50) is in tile row 1, column 1, which is tile 9, a wall.
                    bool wall = y >= 32 && y < 64;
                    // Row-major byte offset with 4 bytes a pixel. For example, (x 1, y 0) starts
                    // at byte 4 and (x 0, y 1) at byte 1024.
                    int i = (y * 256 + x) * 4;
                    rgba[i] = (byte)(wall ? 90 : 170);
                    rgba[i + 1] = (byte)(wall ? 70 : 150);
                    rgba[i + 2] = (byte)(wall ? 60 : 110);
                    // Both colours are fully opaque.
                    rgba[i + 3] = 255;
                }
            WritePng(Path.Combine(gfx, "System/TileA5.png"), 256, 512, rgba);
        }

        /// <summary>
        /// Fills every pixel with one colour. Alpha defaults to 255, so only the calls that pass a
        /// fourth byte get transparency. A 32x8 picture, for example, needs 1024 bytes.
        /// </summary>
        static void Png(string gfx, string name, int width, int height, byte r, byte g, byte b, byte a = 255)
        {
            byte[] rgba = new byte[width * height * 4];
            for (int i = 0; i < rgba.Length; i += 4)
            {
                rgba[i] = r;
                rgba[i + 1] = g;
                rgba[i + 2] = b;
                rgba[i + 3] = a;
            }
            WritePng(Path.Combine(gfx, name + ".png"), width, height, rgba);
        }

        /// <summary>A PNG of 8-bit RGBA: signature, IHDR, one zlib IDAT (filter 0 on each row), IEND.</summary>
        public static void WritePng(string path, int width, int height, byte[] rgba)
        {
            // Creates missing folders such as Graphics/System/Promo before the file is opened.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // The compressed pixels are buffered first because the IDAT chunk's length must be
            // written before its data.
            MemoryStream raw = new MemoryStream();
            // leaveOpen is true so raw stays readable after the zlib stream is disposed. Disposing
            // writes the zlib trailer, so raw.ToArray() must come after this using block ends.
            using (ZLibStream z = new ZLibStream(raw, CompressionLevel.Optimal, true))
                for (int y = 0; y < height; y++)
                {
                    // Each scanline starts with filter type 0 (none), followed by width * 4 bytes
                    // of that row, as PNG requires.
                    z.WriteByte(0);
                    z.Write(rgba, y * width * 4, width * 4);
                }
            using (FileStream fs = File.Create(path))
            {
                // The eight-byte PNG signature every PNG file starts with.
                fs.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
                // Bytes 10 to 12 (compression, filter and interlace method) stay 0, which is the
                // only compression and filter method and means no interlacing.
                byte[] ihdr = new byte[13];
                BigEndian(ihdr, 0, (uint)width);
                BigEndian(ihdr, 4, (uint)height);
                ihdr[8] = 8;   // bit depth
                ihdr[9] = 6;   // RGBA
                Chunk(fs, "IHDR", ihdr);
                Chunk(fs, "IDAT", raw.ToArray());
                // An empty IEND chunk ends the file.
                Chunk(fs, "IEND", new byte[0]);
            }
        }

        /// <summary>
        /// Writes one chunk: a 4-byte big-endian data length, the 4-byte type, the data, then a
        /// CRC. Only the first four characters of type are used, each cast to a byte.
        /// </summary>
        static void Chunk(Stream s, string type, byte[] data)
        {
            byte[] head = new byte[8];
            BigEndian(head, 0, (uint)data.Length);
            for (int i = 0; i < 4; i++)
                head[4 + i] = (byte)type[i];
            s.Write(head, 0, 8);
            s.Write(data, 0, data.Length);
            // The CRC starts at 0xFFFFFFFF, covers the type bytes and then the data (not the
            // length), and is inverted at the end, as standard CRC-32 requires.
            uint crc = Crc32(head, 4, 4, 0xFFFFFFFFu);
            crc = Crc32(data, 0, data.Length, crc) ^ 0xFFFFFFFFu;
            byte[] tail = new byte[4];
            BigEndian(tail, 0, crc);
            s.Write(tail, 0, 4);
        }

        /// <summary>
        /// Most significant byte first. For example, 544 (0x220) becomes 00 00 02 20.
        /// </summary>
        static void BigEndian(byte[] b, int at, uint v)
        {
            b[at] = (byte)(v >> 24);
            b[at + 1] = (byte)(v >> 16);
            b[at + 2] = (byte)(v >> 8);
            b[at + 3] = (byte)v;
        }

        /// <summary>
        /// Filled on the first Crc32 call and reused for every later chunk.
        /// </summary>
        static uint[] crcTable;

        static uint Crc32(byte[] data, int offset, int count, uint crc)
        {
            if (crcTable == null)
            {
                crcTable = new uint[256];
                for (uint n = 0; n < 256; n++)
                {
                    uint c = n;
                    for (int k = 0; k < 8; k++)
                        c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    crcTable[n] = c;
                }
            }
            for (int i = offset; i < offset + count; i++)
                crc = crcTable[(crc ^ data[i]) & 0xFF] ^ (crc >> 8);
            return crc;
        }
    }
}
