/*
 * A binding list of proteins whose AddNew creates and appends a protein with a placeholder name.
 * The list-taking constructor wraps the given list rather than copying it.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;

namespace Pelmemex.VelnoRia.DataModel
{
    [Serializable]
    public class ProteinCollection : BindingList<Protein>
    {
        public ProteinCollection()
        : base()
        {
        }

        public ProteinCollection(List<Protein> proteins)
        : base(proteins)
        {
        }

        protected override object AddNewCore()
        {
            Protein p = new Protein();
            // Name is set directly, so no ProteinName notification is raised.
            p.Name = "<Enter Protein Name>";

            // Add the new item to the collection.
            this.Add(p);

            // Return the new item.
            return p;
        }
    }

}
