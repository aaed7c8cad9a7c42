/*
 * Converts TextPartType values to and from their localized display strings taken from the project
 * resources, throwing ArgumentException for any value it does not map.
 */
using System;
using System.Globalization;
using System.Windows;
using System.ComponentModel;

namespace Source.BibleData
{
    public class TextPartTypeConverter : TypeConverter
    {
        /// <summary>
        /// Casts value to string, so a non-string value throws InvalidCastException; matching uses
        /// ordinal, case-sensitive equality against each resource text in turn.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string v = (string)value;
            // The Text default never survives, because every branch below either sets tp or
            // throws.
            TextPartType tp = TextPartType.Text;
            // If two resource strings were equal, the first branch in this order would win; for
            // example, a string matching both ExtraInfoText and Note yields ExtraInfoText.
            if (v.Equals(Properties.Resources.BibleTextTypeExtraInfoText))
            {
                tp = TextPartType.ExtraInfoText;
            }
            else if (v.Equals(Properties.Resources.BibleTextTypeMidTextTitle))
            {
                tp = TextPartType.MidTextTitle;
            }
            else if (v.Equals(Properties.Resources.BibleTextTypeJesusWords))
            {
                tp = TextPartType.JesusWords;
            }
            else if (v.Equals(Properties.Resources.BibleTextTypeQuote))
            {
                tp = TextPartType.Quote;
            }
            else if (v.Equals(Properties.Resources.BibleTextTypeText))
            {
                tp = TextPartType.Text;
            }
            else if (v.Equals(Properties.Resources.BibleTextTypeNote))
            {
                tp = TextPartType.Note;
            }
            else
            {
                throw new ArgumentException("Unknown type to convert from string");
            }

            return tp;
        }

        /// <summary>
        /// destinationType and culture are ignored and the result is always a string; casting value
        /// to TextPartType throws if value is of another type.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            TextPartType tp = (TextPartType)value;
            string v = string.Empty;
            switch (tp)
            {
                case TextPartType.ExtraInfoText:
                    v = Properties.Resources.BibleTextTypeExtraInfoText;
                    break;
                case TextPartType.MidTextTitle:
                    v = Properties.Resources.BibleTextTypeMidTextTitle;
                    break;
                case TextPartType.JesusWords:
                    v = Properties.Resources.BibleTextTypeJesusWords;
                    break;
                case TextPartType.Quote:
                    v = Properties.Resources.BibleTextTypeQuote;
                    break;
                case TextPartType.Text:
                    v = Properties.Resources.BibleTextTypeText;
                    break;
                case TextPartType.Note:
                    v = Properties.Resources.BibleTextTypeNote;
                    break;
                // Reached for enum values outside the six handled, such as an arbitrary number
                // cast to TextPartType.
                default:
                    throw new ArgumentException("Unknown type to convert to string");
            }

            return v;
        }
    }
}
