using System;
using System.ComponentModel;
using System.Globalization;
using Component.Multimedia.Properties;

namespace Component.Multimedia.Objects
{
    /// <summary>
    /// The various states the player can be in
    /// </summary>
    [TypeConverter(typeof(PlayerStateConverter))]
    public enum PlayerState
    {
        /// <summary>
        /// The player is playing
        /// </summary>
        Playing,
        /// <summary>
        /// The player is paused
        /// </summary>
        Paused,
        /// <summary>
        /// The player has stopped playing
        /// </summary>
        Stopped
    }

    /// <summary>
    /// Type Converter to convert the PlayerState enum to a language neutral string and back again
    /// </summary>
    public class PlayerStateConverter : TypeConverter
    {
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // A non-string value throws InvalidCastException here. A null value throws when Equals
            // is called below.
            string v = (string)value;

            // Any text that matches none of the three resources, including text in another
            // language, falls back to Stopped.
            PlayerState state = PlayerState.Stopped;
            // Matching is exact and case-sensitive against the strings for the current resource
            // culture.
            if (v.Equals(Resources.PausedText))
                state = PlayerState.Paused;
            else if (v.Equals(Resources.PlayingText))
                state = PlayerState.Playing;
            else if (v.Equals(Resources.StoppedText))
                state = PlayerState.Stopped;
            return state;
        }

        /// <summary>
        /// The culture and destinationType arguments are ignored, so the result is always the
        /// localized string.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            PlayerState state = (PlayerState)value;
            string stateToText = string.Empty;
            switch (state)
            {
                case PlayerState.Paused:
                    stateToText = Resources.PausedText;
                    break;
                case PlayerState.Playing:
                    stateToText = Resources.PlayingText;
                    break;
                case PlayerState.Stopped:
                    stateToText = Resources.StoppedText;
                    break;
                // Reached only by casts outside the enum, for example (PlayerState)3.
                default:
                    throw new ArgumentException("Unknown type to convert to string");
            }
            return stateToText;
        }
    }
}
