/*
 * A grid-bindable list of solution mixes with a case-sensitive duplicate-name check.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;

namespace Pelmemex.VelnoRia.DataModel
{
    [Serializable]
    public class ImmunoComponentSolutionMixCollection : BindingList<ImmunoComponentSolutionMix>
    {
        public ImmunoComponentSolutionMixCollection()
            :
            base()
        {
        }

        public ImmunoComponentSolutionMixCollection(IList<ImmunoComponentSolutionMix> mixes)
            :
            base(mixes)
        {
        }


        //  AddNew is meant to be use by Data Grids only.

        protected override Object AddNewCore()
        {
            // BindingList builds a Blank mix with a fresh Guid through the parameterless
            // constructor unless an AddingNew handler supplies one.
            return base.AddNewCore();
        }

        public bool SameNameExists(ImmunoComponentSolutionMix ic)
        {
            foreach (ImmunoComponentSolutionMix solution in this)
            {
                // If ic is already in this list it matches itself, so the check belongs before
                // adding, not after.
                if (solution.SolutionMixName == ic.Name)
                    return true;

            }

            return false;
        }
    }
}
