using System;

namespace Pelmemex.VelnoRia.Common
{
    /// <summary>
    /// IParameterStore defines the interface for any class that wants to store and load ParameterCollection objects.
    /// </summary>
    public interface IParameterStore
    {

        /// <summary>
        /// Gets or sets the contents of the ParameterCollection object stored by the implementing object.
        /// </summary>
        ParameterCollection Params { get; set; }
    }

    [Serializable()]
    public enum eSimulationMode : int
    {
        /// <summary>
        /// Simulation_On is 1 because it follows on from the explicit 0.
        /// </summary>
        Simulation_Off = 0,
        Simulation_On,
    };

    public enum eApproximationMethod : int
    {
        Linear = 0,
        NearestNeighbor,
    };

    public enum eErrorMsg : int
    {
        /// <summary>
        /// Only one value is defined, at 0.
        /// </summary>
        Cancelled_By_The_User = 0,
    };
}
