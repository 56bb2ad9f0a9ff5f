using System;
using System.Windows.Forms;

namespace Pelmemex.VelnoRia.DataModel
{
    /// <summary>
    /// Description of Sample.
    /// </summary>
    [Serializable]
    public class Sample : Chemitry
    {
        /// <summary>
        /// Gets the name of the sample type.
        /// </summary>
        /// <returns>The name of the sample type.</returns>
        public virtual string GetTypeName()
        {
            // The base sample has no type of its own and reports UnknownName; derived samples
            // override this.
            return UnknownName;
        }

        /// <summary>
        /// Sets the sample type by name.
        /// </summary>
        /// <param name="typeName">The name of the sample type.</param>
        /// <returns>True if successful; otherwise false.</returns>
        public virtual bool SetTypeByName(string typeName)
        {
            // The base always returns false because it has no type to set.
            bool bResult = false;

  
            return bResult ;
        }
      

        /// <summary>
        /// Gets the relative concentration.
        /// </summary>
        /// <returns>The concentration.</returns>
        public virtual double GetRelativeConcentration()
        {
            // The base reports a fixed relative concentration of 1 and ignores the setter.
            return 1;
        }

        /// <summary>
        /// Sets the relative concentration.
        /// </summary>
        /// <param name="conv">The concentration.</param>
        public virtual void SetRelativeConcentration(double conv)
        {
        }

        /// <summary>
        /// Indicates whether the sample has a name.
        /// </summary>
        /// <returns>True if the sample is valid; otherwise False.</returns>
        public virtual bool IsSampleDefined()
        {
            bool bValid = true;
            // A sample counts as defined only when its name is non-null and non-empty.
            if (this.Name == null || this.Name.Length < 1)
            {
                bValid = false ;
            }
           

            return bValid;

        }

        
    }
}
