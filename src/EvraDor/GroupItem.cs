/*
 * Holds one group as an integer id and a name, each a plain get and set over a private field, with
 * no checks.
 */
namespace EvraDor
{

    public class GroupItem
    {

        private int idField;

        private string nameField;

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
    }
}
