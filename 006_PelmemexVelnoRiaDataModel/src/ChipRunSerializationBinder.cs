using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Soap;
namespace Pelmemex.VelnoRia.DataModel
{
    class ChipRunSerializationBinder: SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            if (0 == String.Compare(typeName, "DataModel.ChipRun"))
                typeName = "Pelmemex.VelnoRia.DataModel.ChipRun";
            
            return Type.GetType(typeName + ", " + assemblyName);

        }

    }
}
