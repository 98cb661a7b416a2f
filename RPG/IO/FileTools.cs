/*
 * Gives the game's saves, preferences and images a folder under the local application data folder,
 * and wraps System.IO so callers pass paths relative to that folder. Init must run first: until
 * then root is empty, and each relative path resolves against the process's working directory.
 * Every member maps its path through full. The writing helpers go through CreateFile, which makes
 * missing parent folders, so a nested slot folder appears on its first write. The helpers that
 * take or return data rather than a stream open and dispose their stream within the same call.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework.Graphics;

/// <summary>Where the game keeps its saves and preferences.</summary>
public enum SaveMethod
{
    IsolatedStorage,
    File,
    MyDocuments
}

/// <summary>
/// Files of the game (saves, preferences, cloud archives), kept in a folder of the user's own
/// (the local application data folder, under the game's folder name). Paths are relative to it.
/// </summary>
public static class FileTools
{
    public static SaveMethod saveMethod = SaveMethod.File;
    public static string root = "";

    public static void Init(string gameFolderName)
    {
        // The Create option makes the application data folder if it is missing; the next line then
        // adds the game's own folder beneath it.
        root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), gameFolderName);
        Directory.CreateDirectory(root);
    }

    private static string full(string path)
    {
        // Backslashes become forward slashes, so a caller may write either separator:
        // "Save01\base.bin" and "Save01/base.bin" both end up as root combined with
        // "Save01/base.bin".
        return Path.Combine(root, path.Replace('\\', '/'));
    }

    public static bool FileExists(string path)
    {
        return File.Exists(full(path));
    }

    public static bool DirectoryExists(string path)
    {
        return Directory.Exists(full(path));
    }

    public static void CreateDirectory(string path)
    {
        Directory.CreateDirectory(full(path));
    }

    public static void DeleteDirectory(string path)
    {
        // The true argument deletes the folder together with every file and subfolder in it.
        Directory.Delete(full(path), true);
    }

    public static void MoveDirectory(string path, string destination)
    {
        Directory.Move(full(path), full(destination));
    }

    public static void DeleteFile(string path)
    {
        // The existence check makes deleting a missing file a no-op.
        if (FileExists(path))
            File.Delete(full(path));
    }

    public static Stream CreateFile(string path)
    {
        // Parent folders are made before File.Create, so a path like "Save01/base.bin" can be
        // written before its slot folder exists.
        string dir = Path.GetDirectoryName(full(path));
        Directory.CreateDirectory(dir);
        // File.Create truncates an existing file, so a write replaces the previous content instead
        // of appending to it.
        return File.Create(full(path));
    }

    public static Stream OpenStreamRead(string path)
    {
        return File.OpenRead(full(path));
    }

    /// <summary>The names of the files of a folder, without the folder.</summary>
    public static string[] GetFiles(string folder, string pattern)
    {
        string[] files = Directory.GetFiles(full(folder), pattern);
        for (int i = 0; i < files.Length; i++)
            files[i] = Path.GetFileName(files[i]);
        return files;
    }

    public static DateTimeOffset GetLastWriteTime(string path)
    {
        // File.GetLastWriteTime gives local time, and the DateTimeOffset built from it carries the
        // machine's local offset.
        return new DateTimeOffset(File.GetLastWriteTime(full(path)));
    }

    public static void writeToFile(string path, IBinarizable data)
    {
        using (Stream stream = CreateFile(path))
        using (BinaryWriter bw = new BinaryWriter(stream))
            data.binary_write(bw);
    }

    public static T readFromFile<T>(string path) where T : IBinarizable, new()
    {
        using (Stream stream = OpenStreamRead(path))
        using (BinaryReader br = new BinaryReader(stream))
        {
            // The new() constraint lets an empty object be built here and then filled by its own
            // binary_read.
            T data = new T();
            data.binary_read(br);
            return data;
        }
    }

    public static void writeTextToFile(string path, string text)
    {
        using (Stream stream = CreateFile(path))
        using (StreamWriter sw = new StreamWriter(stream))
            sw.Write(text);
    }

    public static void FileFromStream(string path, Stream source)
    {
        using (Stream stream = CreateFile(path))
            source.CopyTo(stream);
    }

    public static void SavePng(string path, Texture2D texture)
    {
        using (Stream stream = CreateFile(path))
            texture.SaveAsPng(stream, texture.Width, texture.Height);
    }

    public static Texture2D LoadPng(string path, GraphicsDevice device)
    {
        // A missing PNG yields null instead of an exception, so callers must check for null.
        if (!FileExists(path))
            return null;
        using (Stream stream = OpenStreamRead(path))
            return Texture2D.FromStream(device, stream);
    }

    /// <summary>Files are closed as each call ends: nothing stays open to clean up.</summary>
    public static void CleanUp()
    {
    }
}
