/*
 * Holds one project record of the service as plain get and set properties over private fields,
 * with no checks.
 */
namespace EvraDor
{
    #region TORTALIA MT CLASSES FOR JSON DESERIALIZATION

    public class GlProject
    {

        /// <summary>
        /// An int, the same type as the project id that TortaliaMTServiceSession keeps.
        /// </summary>
        private int idField;

        private string nameField;

        /// <summary>
        /// Language codes are kept as given; no matching against LanguageHelper happens here.
        /// </summary>
        private string source_languageField;

        private string target_languageField;

        /// <summary>
        /// Group number as an int, 0 when not set.
        /// </summary>
        private int groupField;

        /// <summary>
        /// Free text that this class does not interpret.
        /// </summary>
        private string statusField;

        /// <summary>
        /// Typed as DateTime, unlike the string timestamps of EngineItem, so the incoming value
        /// must parse as a date; left unset, it stays DateTime.MinValue.
        /// </summary>
        private System.DateTime created_atField;

        public int id
        {
            get
            {
                return this.idField;
            }
            set
            {
                this.idField = value;
            }
        }

        public string name
        {
            get
            {
                return this.nameField;
            }
            set
            {
                this.nameField = value;
            }
        }

        public string source_language
        {
            get
            {
                return this.source_languageField;
            }
            set
            {
                this.source_languageField = value;
            }
        }

        public string target_language
        {
            get
            {
                return this.target_languageField;
            }
            set
            {
                this.target_languageField = value;
            }
        }

        public int group
        {
            get
            {
                return this.groupField;
            }
            set
            {
                this.groupField = value;
            }
        }

        public string status
        {
            get
            {
                return this.statusField;
            }
            set
            {
                this.statusField = value;
            }
        }

        public System.DateTime created_at
        {
            get
            {
                return this.created_atField;
            }
            set
            {
                this.created_atField = value;
            }
        }
    }
    #endregion
}
