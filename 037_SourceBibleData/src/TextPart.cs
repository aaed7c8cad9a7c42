/*
 * A piece of verse text tagged with its kind, so VerseText can gather parts by type; TextPartType
 * is converted through TextPartTypeConverter wherever a type converter is used.
 */
#pragma warning disable 1591

using System;
using System.ComponentModel;

namespace Source.BibleData
{
    [TypeConverter(typeof(TextPartTypeConverter))]
    public enum TextPartType
    {
        Text,
        MidTextTitle,
        JesusWords,
        ExtraInfoText,
        Quote,
        Note
    };

    [Serializable]
    public class TextPart
    {
        public string Text { get; set; }
        public TextPartType TextType { get; set; }

        public TextPart()
        {
        }

        /// <summary>
        /// Chains to the parameterless constructor, then sets both properties.
        /// </summary>
        public TextPart(string text, TextPartType textType)
            : this()
        {
            Text = text;
            TextType = textType;
        }
    }
}
