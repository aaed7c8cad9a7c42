/*
 * Two verse numbering styles, Roman or Arabic, as a serializable enum.
 */
#pragma warning disable 1591

using System;

namespace Source.BibleData
{
    [Serializable]
    public enum NumberingType
    {
        Roman,
        Arabic
    }
}
