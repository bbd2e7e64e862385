/*
 * Color paired with a double value; as a struct it is copied on assignment.
 */
using System;
using RENVINIX.Atlas.Api.Core;

namespace RENVINIX.Atlas.Api.Model
{
    [Serializable]
    public struct ColorBarSegmentModel
    {
        public AtlasColor Color;
        public double Value;
    }
}
