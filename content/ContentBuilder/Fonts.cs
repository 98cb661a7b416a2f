// Fonts: Graphics/Font/Font.xnb and Font_cn.xnb (SpriteFont), built by the MonoGame content builder
// (dotnet-mgcb 3.8.3, a local tool of the repository) from content/Fonts/*.spritefont, to which the builder first
// adds a character region for every character the texts of those languages use beyond the listed regions;
// Graphics/Font/Numbers.xnb (the battle's damage numbers, GameplayMessage.numbers), built by the same tool from a strip
// of ten placeholder digits (FontTextureProcessor, FirstCharacter ' ': GameplayMessage draws '0' to '9' as ' ' to ')').
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace ContentBuilder
{
    static class Fonts
    {
        public static void Build(string repo, string outputDir, string vocabFolder)
        {
            // The folder name includes the process id so separate runs do not share a work folder.
            // The finally block deletes it whether or not the build succeeds.
            string work = Path.Combine(Path.GetTempPath(), "ContentBuilder_fonts_" + Environment.ProcessId);
            Directory.CreateDirectory(work);
            Directory.CreateDirectory(outputDir);
            try
            {
                List<string> sources = new List<string>();
                foreach (string font in new[] { "Font", "Font_cn" })
                {
                    bool cn = font == "Font_cn";
                    HashSet<char> used = new HashSet<char>();
                    for (int l = 0; l < Program.Languages.Length; l++)
                    {
                        // Font_cn gathers characters only from "cn", and Font gathers them from
                        // every other language.
                        if ((Program.Languages[l] == "cn") != cn)
                            continue;
                        foreach (string text in Texts.All(l))
                            used.UnionWith(text);
                        string vocab = Path.Combine(vocabFolder, "Vocab_" + Program.Languages[l] + ".txt");
                        if (File.Exists(vocab))
                            foreach (var entry in Dictionaries.ReadVocab(vocab))
                                foreach (string word in entry.Value)
                                    used.UnionWith(word);
                        foreach (string folder in new[] { "Credits", "Help" })
                            foreach (string file in Directory.GetFiles(Path.Combine(repo, "content", folder), "*_" + Program.Languages[l].ToUpperInvariant() + ".txt"))
                                used.UnionWith(File.ReadAllText(file));
                    }
                    string template = File.ReadAllText(Path.Combine(repo, "content", "Fonts", font + ".spritefont"));
                    File.WriteAllText(Path.Combine(work, font + ".spritefont"), WithCharacters(template, used));
                    // Each font is built from the copy written into the work folder, which has the
                    // added regions, not from the template.
                    sources.Add("/build:" + font + ".spritefont");
                }
                NumberStrip(Path.Combine(work, "Numbers.png"));
                // In mgcb, the importer, processor and parameter options apply to the /build
                // entries that follow them. They come after both fonts so the fonts keep their
                // defaults.
                sources.AddRange(new[] { "/importer:TextureImporter", "/processor:FontTextureProcessor",
                    "/processorParam:FirstCharacter= ", "/build:Numbers.png" });
                Mgcb(repo, work, outputDir, sources);
            }
            finally
            {
                Directory.Delete(work, true);
            }
        }

        /// <summary>The digits 0 to 9, each a 3x5 pattern scaled by 3, white on transparent, between magenta separators.</summary>
        static void NumberStrip(string path)
        {
            string[] digits = { "111101101101111", "010110010010111", "111001111100111", "111001111001111", "101101111001001",
                "111100111001111", "111100111101111", "111001001001001", "111101111101111", "111101111001111" };
            // Each digit cell is 3 * 3 = 9 ink columns plus one padding column on each side, so
            // 11. With one separator column per digit and one at the end, the width is 10 * 12 + 1
            // = 121. The height is 15 rows plus top and bottom separators, so 17.
            int cell = 3 * 3 + 2, width = 10 * (cell + 1) + 1, height = 5 * 3 + 2;
            byte[] rgba = new byte[width * height * 4];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    // cx is the column inside the current 12-wide block minus 1, so the block's
                    // first column gives -1, a separator. d is the digit; x = 120 gives d = 10,
                    // which is the closing separator.
                    int i = (y * width + x) * 4, cx = x % (cell + 1) - 1, d = x / (cell + 1);
                    bool separator = cx < 0 || y == 0 || y == height - 1 || d == 10;
                    // Ink needs cx from 1 to 9. The pattern index is row ((y - 1) / 3) times 3
                    // plus column ((cx - 1) / 3). For example, x 14, y 5 gives d 1, cx 1, index 3.
                    bool ink = !separator && cx >= 1 && cx < cell - 1 && digits[d][(y - 1) / 3 * 3 + (cx - 1) / 3] == '1';
                    // Separators are opaque magenta, ink is opaque white, and everything else is
                    // transparent black.
                    rgba[i] = rgba[i + 2] = (byte)(separator || ink ? 255 : 0);
                    rgba[i + 1] = (byte)(ink ? 255 : 0);
                    rgba[i + 3] = (byte)(separator || ink ? 255 : 0);
                }
            Art.WritePng(path, width, height, rgba);
        }

        /// <summary>The template with one more region for each run of used characters outside its regions.</summary>
        static string WithCharacters(string template, HashSet<char> used)
        {
            List<int[]> regions = new List<int[]>();
            // Reads the existing ranges, written as decimal character references.
            foreach (Match m in Regex.Matches(template, @"<Start>&#(\d+);</Start>\s*<End>&#(\d+);</End>"))
                regions.Add(new[] { int.Parse(m.Groups[1].Value), int.Parse(m.Groups[2].Value) });
            // Keeps only characters from 32 up that are not surrogates and not already covered,
            // sorted ascending.
            List<int> extra = used.Select(c => (int)c)
                .Where(c => c >= 32 && !char.IsSurrogate((char)c) && !regions.Any(r => c >= r[0] && c <= r[1]))
                .OrderBy(c => c).ToList();
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < extra.Count; i++)
            {
                int start = extra[i];
                // Merges consecutive codes into one region. For example, 200, 201, 202, 300 become
                // 200 to 202 and 300 to 300.
                while (i + 1 < extra.Count && extra[i + 1] == extra[i] + 1)
                    i++;
                sb.AppendFormat("      <CharacterRegion><Start>&#{0};</Start><End>&#{1};</End></CharacterRegion>\n", start, extra[i]);
            }
            // New regions go before the closing tag matched with four spaces of indent. If the
            // template indents it differently, it is returned unchanged.
            return template.Replace("    </CharacterRegions>", sb + "    </CharacterRegions>");
        }

        static void Mgcb(string repo, string work, string outputDir, List<string> sources)
        {
            // Running from the repository lets dotnet find the local mgcb tool. Arguments are
            // added one by one so paths with spaces need no quoting.
            ProcessStartInfo psi = new ProcessStartInfo("dotnet") { WorkingDirectory = repo, UseShellExecute = false };
            foreach (string a in new[] { "mgcb", "/quiet", "/platform:DesktopGL", "/outputDir:" + outputDir,
                "/intermediateDir:" + Path.Combine(work, "obj"), "/workingDir:" + work })
                psi.ArgumentList.Add(a);
            foreach (string s in sources)
                psi.ArgumentList.Add(s);
            using (Process p = Process.Start(psi))
            {
                // Waits for the build to finish, and throws on any non-zero exit code.
                p.WaitForExit();
                if (p.ExitCode != 0)
                    throw new Exception("dotnet mgcb failed (exit code " + p.ExitCode + "); is the local tool restored? (dotnet tool restore)");
            }
        }
    }
}
