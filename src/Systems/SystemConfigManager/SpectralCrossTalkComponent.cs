/*
 * Stores one measured crosstalk relation: a source dye, the reading channel it leaks into, the
 * dose-meter readings at calibration, and the fitted slope and offset. DefineSpectralCrossTalk
 * sets these values, IsSame matches the component by dye pair, and GetSpectralCrossTalkSlope
 * rescales the slope for new dose-meter readings.
 */
using System;
using Pelmemex.VelnoRia.DataModel;

namespace Systems.SystemConfigManager
{
    [Serializable]
    public class SpectralCrossTalkComponent
    {
        protected Dye SourceDye;
        protected double SourceDoseMeterReading;

        protected Dye ReadingChannel;
        protected double ReadingChannelDoseMeterReading;

        protected double CrossTalkSlope;
        protected double CrossTalkOffset;

        public SpectralCrossTalkComponent()
        {
            SourceDye = null;
            SourceDoseMeterReading = 0;
            ReadingChannel = null;
            ReadingChannelDoseMeterReading = 0;
            CrossTalkSlope = 0;
            CrossTalkOffset = 0;
        }

        /// <summary>
        /// Both dyes are matched with Dye.IsSame, so order matters: a component with source and
        /// reading channel swapped does not match.
        /// </summary>
        public bool IsSame(Dye source, Dye readingChannel)
        {
            return (Dye.IsSame(source, SourceDye) &&
                    Dye.IsSame(readingChannel, ReadingChannel));
        }

        public bool DefineSpectralCrossTalk(Dye source, double sourceDoseMeter,
                Dye readingChannel, double readingChannelDoseMeter,
                double slope, double offset )
        {
            // Rejects null dyes and non-positive dose readings and leaves every field unchanged in
            // that case; slope and offset are stored as given.
            if (source == null || sourceDoseMeter <= 0 || readingChannel == null || readingChannelDoseMeter <= 0)
                return false;

            SourceDye = source;
            SourceDoseMeterReading = sourceDoseMeter;

            ReadingChannel = readingChannel;
            ReadingChannelDoseMeterReading = readingChannelDoseMeter;

            CrossTalkSlope = slope;
            CrossTalkOffset = offset; 

            return true;
        }

        public double GetSpectralCrossTalkSlope(double sourceDoseMeter, double readingDoseMeter)
        {
            // Guards both divisors in the formula below. Example: a stored slope of 0.1 with
            // stored source and channel readings of 2 and 4, and new readings of 4 and 4, gives
            // 0.1 × (4/4) × (2/4) = 0.05.
            if (sourceDoseMeter <= 0 || ReadingChannelDoseMeterReading <= 0)
            {
                return 0;
            }

            return CrossTalkSlope * (readingDoseMeter / sourceDoseMeter) * (SourceDoseMeterReading / ReadingChannelDoseMeterReading);
        }
    }
}
