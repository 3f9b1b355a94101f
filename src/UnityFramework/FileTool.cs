/*
 * File helpers for the downloaded pictures and installers: full paths, existence, folders,
 * deleting, and reading a picture file into a texture (null when it is absent).
 */
using System.IO;
using UnityEngine;

namespace UnityFramework
{
    public static class FileTool
    {
        public static string GetFullPath(string dir, string fileName)
        {
            return Path.Combine(dir, fileName);
        }

        public static bool ExistsFile(string fullPath)
        {
            return File.Exists(fullPath);
        }

        public static void CreateDirectory(string dir)
        {
            Directory.CreateDirectory(dir);
        }

        public static void DeleteFile(string dir, string fileName)
        {
            string path = GetFullPath(dir, fileName);
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }

        public static Texture2D LoadTextureFile(string dir, string fileName)
        {
            string path = GetFullPath(dir, fileName);
            if (!File.Exists(path))
            {
                return null;
            }
            Texture2D texture = new Texture2D(0, 0);
            texture.LoadImage(File.ReadAllBytes(path));
            return texture;
        }
    }
}
