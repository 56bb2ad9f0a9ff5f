/*
 * A grid-bindable list of ImmunoComponent items with a linear duplicate-name check on top of
 * BindingList.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections.Generic;

namespace Pelmemex.VelnoRia.DataModel
{
    [Serializable]
    public class ImmunoComponentCollection : BindingList<ImmunoComponent>
    {
        public ImmunoComponentCollection ( )
            :
            base ( )
        {
        }

        public ImmunoComponentCollection ( IList<ImmunoComponent> immunoComponent )
            :
            base ( immunoComponent )
        {
        }


        //  AddNew is meant to be use by Data Grids only.

        protected override Object AddNewCore()
        {
            // BindingList creates the item with the public parameterless constructor unless an
            // AddingNew handler supplies one, so a new row starts as an Antigen with a fresh Guid.
            return base.AddNewCore();
        }

        public bool SameNameExists(ImmunoComponent ic)
        {
            foreach ( ImmunoComponent component in this )
            {
                // Ordinal, case-sensitive match: with a component named IgG in the list, a
                // candidate named igg returns false. An item already in the list matches itself.
                if (component.ComponentName == ic.Name)                    
                        return true;
                
            }

            return false;
        }
    }
}
