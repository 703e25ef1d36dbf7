// Stand-in for the standalone file browser plug-in: it opens no dialog and answers the paths that the host or a test set.
namespace SFB
{
    public struct ExtensionFilter
    {
        public string Name;
        public string[] Extensions;
    }

    public static class StandaloneFileBrowser
    {
        /// <summary>
        /// The paths every file panel answers (set by the host or a test); empty means the user cancelled.
        /// </summary>
        public static string[] Answer { get; set; } = new string[0];

        public static string[] OpenFilePanel(string title, string directory, string extension, bool multiselect)
        {
            string[] answer = Answer ?? new string[0];
            return multiselect || answer.Length <= 1 ? (string[])answer.Clone() : new[] { answer[0] };
        }
    }
}
