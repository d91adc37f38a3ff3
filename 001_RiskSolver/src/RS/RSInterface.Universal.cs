/*
 * Declares shared types nested in the partial RSInterface class: a private tracking delegate,
 * folder and data-source enums, and the message shown when a model name fails validation.
 */
namespace RS
{
    public partial class RSInterface
    {
        private delegate void MethodTrackCall(string EventName, string EventValue, string ID, bool edu);

        private enum KnownFolder
        {
            Documents = 0,
            Downloads,
            Music,
            Pictures,
            SavedGames
        }

        public enum DataSourceType
        {
            Unknown,
            Excel,
            DelimitedFile,
            TextMinerFile,
        }

        internal static class Errors
        {
            /// <summary>
            /// The {0} placeholder receives the rejected name; the listed characters match the
            /// pattern InputDialog checks against.
            /// </summary>
            public const string INVALID_MODEL_NAME =
                "Invalid model name: '{0}'. Please ensure that the model name is not empty " +
                "and consists only of letters, numbers, spaces, and the characters $ - _ , + ' ( )";
        }        

    }

}
