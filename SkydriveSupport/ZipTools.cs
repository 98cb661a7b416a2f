/*
 * Packs a list of folders into one zip archive and unpacks an archive into relative paths, using
 * SharpZipLib streams over the FileTools file layer. packFiles creates the archive, adds each file
 * of each existing folder as a compressed entry and then closes everything. extractFile walks the
 * entries and skips directories and any name that is rooted or has a ".." segment. For each
 * remaining entry it creates the needed directories and copies the data out. Extraction errors are
 * written to the console and swallowed, and the archive is closed in every case.
 */
namespace SkydriveSupport
{
    using ICSharpCode.SharpZipLib.Zip;
    using System;
    using System.Collections.Generic;
    using System.IO;

    internal static class ZipTools
    {
        /// <summary>
        /// Handles packing up the data to transmit
        /// </summary>
        /// <param name="filename">The name of the zip archive</param>
        /// <param name="folder_names">The folders to pack</param>
        public static void packFiles(string filename, List<string> folder_names)
        {
            // Entries are added folder by folder in list order, and the archive stream is closed
            // only after all of them.
            Stream stream = FileTools.CreateFile(filename);
            ZipOutputStream zipStream = new ZipOutputStream(stream);
            zipStream.SetLevel(3); //0-9, 9 being the highest level of compression
            CompressFolders(folder_names, zipStream);
            zipStream.IsStreamOwner = true;   // Makes the Close also Close the underlying stream
            zipStream.Close();
        }

        private static void CompressFolders(List<string> folder_names, ZipOutputStream zipStream)
        {
            string prefix;
            ZipEntry entry;
            foreach (string folder_name in folder_names)
            {
                if (FileTools.DirectoryExists(folder_name))
                {
                    foreach (string filename in FileTools.GetFiles(folder_name, "*.*"))
                    {
                        // The entry name is the folder, a backslash and the file name; CleanName
                        // turns it into a forward-slash relative name, and that same name is used
                        // to read the file and its timestamp. Folders that don't exist are
                        // skipped.
                        prefix = ZipEntry.CleanName(folder_name + "\\" + filename);
                        entry = new ZipEntry(prefix);
                        // The entry keeps the file's last write time, converted to local time.
                        entry.DateTime = FileTools.GetLastWriteTime(prefix).LocalDateTime;

                        zipStream.UseZip64 = UseZip64.Off; // Disables ZIP64 support, which is not needed here
                        zipStream.PutNextEntry(entry);

                        using (Stream ss = FileTools.OpenStreamRead(prefix))
                        {
                            ss.CopyTo(zipStream);
                        } // End using

                        // Clean things up.
                        zipStream.CloseEntry();
                    }
                }
            }
        }

        /// <summary>
        /// Each entry is written to the path stored in its name, relative to the FileTools storage
        /// root.
        /// </summary>
        public static void extractFile(string archiveFilenameIn)
        {

            ZipFile zf = null;
            try
            {
                Stream zipfilestream = FileTools.OpenStreamRead(archiveFilenameIn);
                zf = new ZipFile(zipfilestream);
                foreach (ZipEntry zipEntry in zf)
                {
                    if (!zipEntry.IsFile)
                    {
                        continue;           // Ignore directories
                    }
                    String entryFileName = zipEntry.Name;
                    if (!IsRelativeEntryPath(entryFileName))
                    {
                        continue;           // Ignore entries that point outside the target folder
                    }

                    Stream zipStream = zf.GetInputStream(zipEntry);

                    string outputDirectory = Path.GetDirectoryName(entryFileName);
                    // A directory is created only when the entry name has one and it is missing;
                    // top-level entries need none.
                    if (outputDirectory.Length > 0 && !FileTools.DirectoryExists(outputDirectory))
                    {
                        FileTools.CreateDirectory(outputDirectory);
                    }
                    using (Stream fileStream = FileTools.CreateFile(entryFileName))
                    {
                        zipStream.CopyTo(fileStream);
                    }

                }
            }
            catch (Exception ex)
            {
                // An exception stops the remaining entries, and files already written are left in
                // place.
                Console.WriteLine(ex.ToString());
            }
            finally
            {
                if (zf != null)
                {
                    zf.IsStreamOwner = true; // Makes close also shut the underlying stream
                    zf.Close(); // Ensure we release resources
                }
            }
        }

        private static bool IsRelativeEntryPath(string entryName)
        {
            if (string.IsNullOrEmpty(entryName) || Path.IsPathRooted(entryName))
            {
                return false;
            }
            // Splits on both separators so either style is checked: "data/a.txt" passes, while
            // "data/../x" and "/x" are rejected.
            foreach (string part in entryName.Split('/', '\\'))
            {
                if (part == "..")
                {
                    return false;
                }
            }
            return true;
        }
    }
}
