/*
 * Maps one service language id to its memoQ code and its xtm code. LanguageHelper copies id and
 * memoq into Language entries; xtm is not read there.
 */
namespace EvraDor
{
    public class TortaliaLanguage
    {

        /// <summary>
        /// Becomes Language.TortaliaCode; entries with an empty id never pass LanguageHelper's
        /// validation.
        /// </summary>
        private string idField;

        private string memoqField;
        private string xtmField;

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

        public string memoq
        {
            get
            {
                return this.memoqField;
            }
            set
            {
                this.memoqField = value;
            }
        }
        
        public string xtm
        {
            get
            {
                return this.xtmField;
            }
            set
            {
                this.xtmField = value;
            }
        }

    }
}
