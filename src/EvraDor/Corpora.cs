/*
 * Holds an engine's corpora: a list of core names, a list of auxiliary items and a stock flag.
 */
using System.Collections.Generic;

namespace EvraDor
{
    public class Corpora
    {

        private List<string> coreField;

        /// <summary>
        /// Elements are untyped objects, so nothing here fixes their shape.
        /// </summary>
        private List<object> auxiliaryField;

        private bool stockField;

        /// <summary>
        /// Both lists start empty, so a fresh instance has no null lists unless a setter assigns
        /// null.
        /// </summary>
        public Corpora()
        {
            coreField = new List<string>();
            auxiliaryField = new List<object>();
        }

        public List<string> core
        {
            get
            {
                return this.coreField;
            }
            set
            {
                this.coreField = value;
            }
        }

        public List<object> auxiliary
        {
            get
            {
                return this.auxiliaryField;
            }
            set
            {
                this.auxiliaryField = value;
            }
        }

        public bool stock
        {
            get
            {
                return this.stockField;
            }
            set
            {
                this.stockField = value;
            }
        }
    }
}
