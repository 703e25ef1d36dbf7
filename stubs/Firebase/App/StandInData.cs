// Stand-in helper for the Firebase services: the folder where the local accounts and the document store are kept.
using System;
using System.IO;

namespace Firebase
{
    /// <summary>
    /// The folder of the local Firebase stand-in: FIREBASE_STANDIN_DATA, or "firebase-standin" under the temp folder.
    /// Accounts go to its "auth" folder and documents to its "firestore" folder.
    /// </summary>
    public static class StandInData
    {
        public const string FolderVariable = "FIREBASE_STANDIN_DATA";

        public static string Folder
        {
            get
            {
                string folder = Environment.GetEnvironmentVariable(FolderVariable);
                if (string.IsNullOrEmpty(folder))
                {
                    folder = Path.Combine(Path.GetTempPath(), "firebase-standin");
                }
                return folder;
            }
        }

        internal static string SubFolder(string name)
        {
            string folder = Path.Combine(Folder, name);
            Directory.CreateDirectory(folder);
            return folder;
        }

        internal static void WriteAllText(string path, string text)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            string temp = path + ".tmp";
            File.WriteAllText(temp, text);
            if (File.Exists(path))
            {
                File.Delete(path);
            }
            File.Move(temp, path);
        }
    }
}
