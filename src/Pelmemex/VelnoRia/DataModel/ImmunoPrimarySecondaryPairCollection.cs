/*
 * A grid-bindable list of primary/secondary pairs.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;

namespace Pelmemex.VelnoRia.DataModel
{
    [Serializable]
    public class ImmunoPrimarySecondaryPairCollection : BindingList<ImmunoPrimarySecondaryPair>
    {
        public ImmunoPrimarySecondaryPairCollection()
            :
            base()
        {
        }

        public ImmunoPrimarySecondaryPairCollection(IList<ImmunoPrimarySecondaryPair> pair)
            :
            base(pair)
        {
        }

        protected override Object AddNewCore()
        {
            // BindingList builds the new row through the parameterless constructor, giving it two
            // empty mixes and a fresh Guid, unless an AddingNew handler supplies one.
            return base.AddNewCore();
        }
    }
}
