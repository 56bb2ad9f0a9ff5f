/*
 * A grid-bindable list of targets whose new rows are created explicitly.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections.Generic;

namespace Pelmemex.VelnoRia.DataModel
{
    [Serializable]
    public class ImmunoTargetCollection : BindingList<ImmunoTarget>
    {
        public ImmunoTargetCollection ( )
            :
            base ( )
        {
        }

        public ImmunoTargetCollection ( IList<ImmunoTarget> targets )
            :
            base ( targets )
        {
        }


        //  AddNew is meant to be use by Data Grids only.
        protected override Object AddNewCore()
        {
            // Builds and adds the target itself instead of deferring to BindingList, so AddingNew
            // handlers are not consulted; Add raises ItemAdded, and returning the item lets AddNew
            // track it for CancelNew.
            ImmunoTarget target = new ImmunoTarget();
            Add( target );
            return target;
        }
    }
}
