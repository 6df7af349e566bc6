using System;
using System.Collections.Generic;
using System.IO;

namespace MPhoto.Utilities
{
    public class ApplicationTexts
    {
        #region Types

        /// <summary>
        /// Each name is the key in a language file and also the text shown when a value is missing,
        /// so renaming a member breaks existing files.
        /// </summary>
        public enum ID
        {
            UPDATE_BOX_TITLE,
            UPDATE_BOX_STATUS,
            UPDATE_BOX_CANCEL,
            UPDATE_BOX_INIT,
            UPDATE_BOX_NO_UPDATE,
            UPDATE_BOX_DOWNLOAD,
            UPDATE_BOX_DOWNLOAD_START,
            UPDATE_BOX_DOWNLOAD_NO_RESPONSE,
            UPDATE_BOX_NO_DOWNLOAD,
            UPDATE_BOX_INSTALL,
            UPDATE_BOX_FAIL_TO_RUN,
            UPDATE_BOX_FINISH,
            UPDATE_BOX_DONE,
            CANCEL_UPLOAD_TITLE,
            CANCEL_UPLOAD_QUESTION
        }

        #endregion

        #region Members

        // Never null: the update thread reads the texts even when no language could be loaded
        public static ApplicationTexts Global = new ApplicationTexts();

        private Dictionary<ID, string> m_Texts = new Dictionary<ID, string>();

        #endregion

        #region Operations

        // Never empty: callers take an empty text as "no message" or as "no error"
        public string Text(ID TextID)
        {
            string Value;
            if (m_Texts.TryGetValue(TextID, out Value) && (Value != string.Empty))
            {
                return Value;
            }

            return TextID.ToString();
        }

        /// <summary>
        /// Throws if the file cannot be read. Init replaces Global only after a full load, so a
        /// failed load leaves the old texts in place.
        /// </summary>
        internal void Load(string FileName)
        {
            foreach (string Line in File.ReadAllLines(FileName))
            {
                int n = Line.IndexOf('=');
                ID TextID;
                // n > 0 skips lines with no '=' and lines that start with one. Only the first '='
                // splits, so a text may itself hold '='. Unknown keys are ignored, and a repeated
                // key keeps its last value.
                if ((n > 0) && Enum.TryParse(Line.Substring(0, n).Trim(), out TextID))
                {
                    m_Texts[TextID] = Line.Substring(n + 1).Trim();
                }
            }
        }

        #endregion
    }

    public static class MPRAppTexts
    {
        // Each language has its own file in the folder, "<language>.txt", of "ID=text" lines
        public static void Init(string Folder, string Language)
        {
            ApplicationTexts Texts = new ApplicationTexts();
            Texts.Load(Path.Combine(Folder, Language + ".txt"));
            ApplicationTexts.Global = Texts;
        }
    }
}
