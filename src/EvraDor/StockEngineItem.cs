/*
 * Holds one engine record with the same fields as EngineItem; each is a plain get and set over its
 * private field, with no checks.
 */
namespace EvraDor
{
    /// <summary>
    /// Same shape as EngineItem except that id is a string, so engines whose ids are not integers
    /// can still be read. It cannot be passed to the TortaliaEngine constructor, which takes an
    /// EngineItem.
    /// </summary>
    public class StockEngineItem
    {

        /// <summary>
        /// Null when never set, where EngineItem's int id would read 0, so a missing id can be told
        /// apart from a zero one.
        /// </summary>
        private string idField;

        private string nameField;

        private string statusField;

        /// <summary>
        /// Version is text, so no numeric ordering is implied.
        /// </summary>
        private string versionField;

        /// <summary>
        /// Left false unless set.
        /// </summary>
        private bool readyField;

        /// <summary>
        /// Stored as given, with no case or hyphen handling; LanguageHelper does that kind of
        /// matching on its own list.
        /// </summary>
        private string source_languageField;

        private string target_languageField;

        /// <summary>
        /// An int that stays 0 when not set.
        /// </summary>
        private int segment_countField;

        /// <summary>
        /// The same int group as in EngineItem, so group values compare directly between the two
        /// types.
        /// </summary>
        private int groupField;

        /// <summary>
        /// Timestamps are plain strings, so no date format is enforced.
        /// </summary>
        private string created_atField;

        private string updated_atField;

        /// <summary>
        /// Null unless assigned; an assigned Corpora starts with empty core and auxiliary lists.
        /// </summary>
        private Corpora corporaField;


        /// <summary>
        /// The only property whose type differs from EngineItem; every other property keeps the
        /// same name and type.
        /// </summary>
        public string id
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

        public string version
        {
            get
            {
                return this.versionField;
            }
            set
            {
                this.versionField = value;
            }
        }

        public bool ready
        {
            get
            {
                return this.readyField;
            }
            set
            {
                this.readyField = value;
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

        public int segment_count
        {
            get
            {
                return this.segment_countField;
            }
            set
            {
                this.segment_countField = value;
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

        public string created_at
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

        public string updated_at
        {
            get
            {
                return this.updated_atField;
            }
            set
            {
                this.updated_atField = value;
            }
        }

        public Corpora corpora
        {
            get
            {
                return this.corporaField;
            }
            set
            {
                this.corporaField = value;
            }
        }
    }
}
