// ContentBuilder: the content build step of the game. It writes <output folder>/Content/...: the database and the
// maps (Data/*.xnb, read by the project's own ContentTypeReaders), the dictionaries (LocalDictionary .xnb) from
// content/Vocab and Texts.cs, the credits and help pages (content/Credits, content/Help), the fonts (SpriteFont .xnb, built by the MonoGame content builder dotnet-mgcb) and
// flat-colour placeholder art (PNG) of the sizes the game cuts them by.
// Usage: dotnet run --project content/ContentBuilder -- <output folder>
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;

namespace ContentBuilder
{
    static class Program
    {
        public static readonly string[] Languages = { "eng", "ita", "rus", "spa", "ger", "cn" };

        static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: dotnet run --project content/ContentBuilder -- <output folder>");
                return 2;
            }
            string content = Path.Combine(Path.GetFullPath(args[0]), "Content");
            string repo = RepositoryRoot();
            Directory.CreateDirectory(content);

            Database.Write(Path.Combine(content, "Data"));
            Dictionaries.Write(Path.Combine(content, "Data"), Path.Combine(repo, "content", "Vocab"));
            foreach (string folder in new[] { "Credits", "Help" })
                foreach (string text in Directory.GetFiles(Path.Combine(repo, "content", folder)))
                    File.Copy(text, Path.Combine(content, "Data", Path.GetFileName(text)), true);
            Art.Write(content);
            Fonts.Build(repo, Path.Combine(content, "Graphics", "Font"), Path.Combine(repo, "content", "Vocab"));
            Console.WriteLine("Content written to " + content);
            return 0;
        }

        /// <summary>The repository's root: two folders above this source file's folder (content/ContentBuilder).</summary>
        static string RepositoryRoot([CallerFilePath] string source = "")
        {
            return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(source), "..", ".."));
        }
    }

    /// <summary>
    /// Writes an .xnb file as MonoGame 3.8.1.303's ContentManager reads it: "XNBd", version 5, flags 0, the file size,
    /// one type reader (its name, version 0), no shared resources, then the object (reader 1) and its payload.
    /// </summary>
    static class Xnb
    {
        public static void Write(string path, string readerName, Action<BinaryWriter> payload)
        {
            MemoryStream body = new MemoryStream();
            using (BinaryWriter bw = new BinaryWriter(body, System.Text.Encoding.UTF8, true))
            {
                Write7Bit(bw, 1);
                bw.Write(readerName);
                bw.Write(0);
                Write7Bit(bw, 0);
                Write7Bit(bw, 1);
                payload(bw);
            }
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (BinaryWriter file = new BinaryWriter(File.Create(path)))
            {
                file.Write(new[] { (byte)'X', (byte)'N', (byte)'B', (byte)'d', (byte)5, (byte)0 });
                file.Write((uint)(10 + body.Length));
                file.Write(body.ToArray());
            }
        }

        static void Write7Bit(BinaryWriter bw, int value)
        {
            uint v = (uint)value;
            while (v >= 0x80)
            {
                bw.Write((byte)(v | 0x80));
                v >>= 7;
            }
            bw.Write((byte)v);
        }

        /// <summary>The reader of one of the project's ContentTypeReaders (namespace ProjectOne, assembly ProjectOne).</summary>
        public static string Reader(string className)
        {
            return "ProjectOne." + className + ", ProjectOne";
        }

        /// <summary>A Texture2D of SurfaceFormat.Color (RGBA bytes), one mip level.</summary>
        public static void WriteTexture(string path, int width, int height, byte r, byte g, byte b, byte a)
        {
            Write(path, "Microsoft.Xna.Framework.Content.Texture2DReader", bw =>
            {
                bw.Write(0);
                bw.Write((uint)width);
                bw.Write((uint)height);
                bw.Write((uint)1);
                bw.Write((uint)(width * height * 4));
                for (int i = 0; i < width * height; i++)
                {
                    bw.Write(r);
                    bw.Write(g);
                    bw.Write(b);
                    bw.Write(a);
                }
            });
        }
    }
}
