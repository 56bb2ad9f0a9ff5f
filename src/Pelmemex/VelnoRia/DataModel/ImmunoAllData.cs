/*
 * Holds the four top-level lists of the immuno data model in one serializable object: targets,
 * components, solution mixes and primary/secondary pairs. The constructor gives each list an empty
 * instance, so a new object can be filled through the getters until a setter replaces a list.
 * Links between items live in the items themselves, such as a component's Target or a pair's
 * Primary mix, not in this class.
 */
using System;

namespace Pelmemex.VelnoRia.DataModel
{
    [Serializable]
    public class ImmunoAllData
    {
        public ImmunoAllData()
        {
            m_targets = new ImmunoTargetCollection();
            m_components = new ImmunoComponentCollection();
            m_solutionMixes = new ImmunoComponentSolutionMixCollection();
            m_pairs = new ImmunoPrimarySecondaryPairCollection();
        }

        //  Impl
        private ImmunoTargetCollection m_targets;
        private ImmunoComponentCollection m_components;
        private ImmunoComponentSolutionMixCollection m_solutionMixes;
        private ImmunoPrimarySecondaryPairCollection m_pairs;

        //  Properties
        public ImmunoTargetCollection Targets
        {
            get
            {
                return m_targets;
            }

            set
            {
                m_targets = value;
            }
        }

        public ImmunoComponentCollection Components
        {
            get
            {
                return m_components;
            }

            set
            {
                m_components = value;
            }
        }

        /// <summary>
        /// Holds solution mixes, not ImmunoComponentSolution items; the setter swaps the whole list
        /// and raises no change event.
        /// </summary>
        public ImmunoComponentSolutionMixCollection Solutions
        {
            get
            {
                return m_solutionMixes;
            }

            set
            {
                m_solutionMixes = value;
            }
        }

        public ImmunoPrimarySecondaryPairCollection Pairs
        {
            get
            {
                return m_pairs;
            }

            set
            {
                m_pairs = value;
            }
        }
    }
}
