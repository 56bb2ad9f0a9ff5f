/*
 * Checks a protocol template and reports the first broken rule in a message box, returning false,
 * or returns true when every check passes. ValidateProtocol runs the structural checks, then
 * segment ordering, then for constrained models the extra checks. Each check signals failure by
 * throwing ProtocolException; only that type is caught, and any other exception reaches the
 * caller.
 */
using System;
using System.Windows.Forms;
using Pelmemex.VelnoRia.DataModel.Protocol.Templates;

namespace Pelmemex.VelnoRia.UIControls.ProtocolViewerEditor
{
    public class ProtocolValidator
    {
        private ProtocolModelTemplate modelTemplate = null;

        public ProtocolValidator(ProtocolModelTemplate template)
        {
            modelTemplate = template;
        }

        /// <summary>
        /// A null template is reported through the same message box path as any other rule failure.
        /// </summary>
        public bool ValidateProtocol()
        {
            try
            {
                if (modelTemplate == null)
                    throw new ProtocolException("Protocol Model is not defined");
                ValidateBase();
                ValidatePCRMCA();
                if (modelTemplate.ConstrainedModel)
                {
                    ValidateEndPoint();
                    ValidatePCR();
                }
            }
            catch (ProtocolException ex)
            {
                MessageBox.Show(ex.Message, "Validation error" ,MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Requires at least one segment, at least one slice in every segment, no image capture in
        /// the thermal mix and at most one capturing slice per segment, tested in that order.
        /// </summary>
        private void ValidateBase()
        {
            if (modelTemplate.Segments.Count == 0)
                throw new ProtocolException("Protocols must contain at least 1 segment");

            foreach (ProtocolSegmentTemplate segmentTemplate in modelTemplate.Segments)
            {
                if (segmentTemplate.Slices.Count == 0)
                    throw new ProtocolException("All protocol segments must contain at least 1 phase");
            }

            if (modelTemplate.ContainImageCaptureInThermalMix())
                throw new ProtocolException("Thermal Mix can't contain image capture");

            if (modelTemplate.ContainMultipleImageCaptureInOneSegment())
                throw new ProtocolException("Only one slice in a segment can contain image capture");
         }

        private void ValidateEndPoint()
        {

        }

        /// <summary>
        /// Throws when a PCR segment comes after any MeltingCurve segment. Example: PCR, MeltingCurve
        /// passes; MeltingCurve, PCR fails.
        /// </summary>
        private void ValidatePCRMCA()
        {
            // Other segment types neither set nor test the flag, so they may appear anywhere.
            bool bMeltFound = false;
            foreach(ProtocolSegmentTemplate pst in modelTemplate.Segments)
            {
                if (pst.SegmentType == ProtocolSegmentTemplate.SegmentTypeEnum.MeltingCurve)
                {
                    bMeltFound = true;
                }
                else if (pst.SegmentType == ProtocolSegmentTemplate.SegmentTypeEnum.PCR)
                {
                    if (bMeltFound)
                    {
                        throw new ProtocolException("MCA protocol segments must be after PCR protocol segments");
                    }
                }
            }
        }

        private void ValidatePCR()
        {
            ProtocolSegmentTemplate pstPCR = null;
            foreach (ProtocolSegmentTemplate pst in modelTemplate.Segments)
            {
                if (pst.SegmentType == ProtocolSegmentTemplate.SegmentTypeEnum.MeltingCurve)
                {
                    pstPCR = pst;
                }
            }
        }
    }

    /// <summary>
    /// Carries the user-facing message that ValidateProtocol shows in its error box.
    /// </summary>
    public class ProtocolException : Exception
    {
        public ProtocolException(string msg)
            : base(msg)
        {

        }
    }


}
