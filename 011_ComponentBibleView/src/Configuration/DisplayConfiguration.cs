/*
 * Holds the font for each kind of Bible text the viewer draws, plus the selection colour, and can
 * make an independent deep copy of itself. The constructor gives every font a Segoe UI default.
 * DeepCopy passes the object to Process, which uses reflection to walk its fields recursively.
 * Process keeps one dictionary of original-to-copy pairs for the whole walk, so objects that are
 * shared or refer back to themselves are copied only once.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows;
using Bible.Module.Common;
using System.Reflection;

namespace Component.BibleView.Configuration
{
    [Serializable]
    public class DisplayConfiguration
    {
        public ExFont TextFont { get; set; }
        public ExFont QuoteFont { get; set; }

        public ExFont ExtraInfoFont { get; set; }

        public ExFont HeaderFont { get; set; }
        public ExFont NumberingFont { get; set; }
        public ExFont TranslationFont { get; set; }
        public ExFont SelectedVerseFont { get; set; }
        public ExFont MidTextTitleFont { get; set; }
        public ExFont JesusWordFont { get; set; }


        public Color SelectionColour { get; set; }

        public DisplayConfiguration()
        {
            // Header and translation sizes scale from this base: 12.03 × 1.4 = 16.842 and 12.03 ×
            // 0.9 = 10.827.
            const double defaultFontSize = 12.03;
            TextFont = new ExFont(defaultFontSize, Colors.Black, null, "Segoe UI", FontWeights.Normal, FontStyles.Normal);
            QuoteFont = new ExFont(defaultFontSize, Colors.Black, null, "Segoe UI", FontWeights.Normal, FontStyles.Italic);
            ExtraInfoFont = new ExFont(defaultFontSize, Colors.Brown, null, "Segoe UI", FontWeights.Normal, FontStyles.Italic);
            HeaderFont = new ExFont(defaultFontSize * 1.4, Colors.Black, null, "Segoe UI", FontWeights.DemiBold, FontStyles.Normal);
            NumberingFont = new ExFont(defaultFontSize, Colors.Black, null, "Segoe UI", FontWeights.DemiBold, FontStyles.Normal);
            TranslationFont = new ExFont(defaultFontSize * 0.9, Colors.Gray, null, "Segoe UI", FontWeights.Normal, FontStyles.Normal);
            SelectedVerseFont = new ExFont(defaultFontSize, Colors.Black, null, "Segoe UI", FontWeights.Heavy, FontStyles.Normal);
            MidTextTitleFont = new ExFont(defaultFontSize, Colors.Black, null, "Segoe UI", FontWeights.Bold, FontStyles.Normal);
            JesusWordFont = new ExFont(defaultFontSize, Colors.Red, null, "Segoe UI", FontWeights.Normal, FontStyles.Normal);

            SelectionColour = Colors.Yellow;
        }

        /// <summary>
        /// Returns a copy that shares no ExFont objects with this one, so edits to the copy's fonts
        /// leave this object untouched; each call starts with an empty dictionary.
        /// </summary>
        public DisplayConfiguration DeepCopy()
        {
            return (DisplayConfiguration)Process(this, new Dictionary<object, object>());
        }

        private static object Process(object obj, Dictionary<object, object> circular)
        {
            if (obj == null) return null;
            Type type = obj.GetType();

            // Value types such as Color are stored in the copy by value, and strings cannot be
            // changed, so neither needs a new instance.
            if (type.IsValueType || type == typeof(string))
            {
                return obj;
            }
            else if (type.IsArray)
            {
                if (circular.ContainsKey(obj))
                    return circular[obj];

                string typeName = type.FullName.Replace("[]", string.Empty);
                Type elementType = Type.GetType(typeName + ", " + type.Assembly.FullName);
                Array array = obj as Array;
                Array copied = Array.CreateInstance(elementType, array.Length);
                // The copy is registered before its elements are copied, so an element that points
                // back at this array gets the new array instead of recursing forever.
                circular[obj] = copied;
                for (int i = 0; i < array.Length; i++)
                {
                    object element = array.GetValue(i);
                    object copy = null;
                    if (element != null && circular.ContainsKey(element))
                        copy = circular[element];
                    else
                        copy = Process(element, circular);
                    copied.SetValue(copy, i);
                }
                return Convert.ChangeType(copied, obj.GetType());
            }
            else if (type.IsClass)
            {

                // The dictionary maps each original to its copy. If two properties hold the same
                // ExFont, the second lookup returns the first copy, so the copy also shares a
                // single ExFont.
                if (circular.ContainsKey(obj))
                    return circular[obj];
                // The type needs a parameterless constructor, or CreateInstance throws. For
                // DisplayConfiguration this runs the constructor, and null fields are skipped
                // below, so any font left null in the source keeps the constructor's default font
                // in the copy.
                object toret = Activator.CreateInstance(obj.GetType());
                circular[obj] = toret;
                // Reading fields rather than properties also reaches the storage behind
                // auto-properties such as TextFont, as well as non-public fields.
                FieldInfo[] fields = type.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                foreach (FieldInfo field in fields)
                {
                    object fieldValue = field.GetValue(obj);
                    if (fieldValue == null)
                        continue;
                    object clonedFieldValue = circular.ContainsKey(fieldValue) ? circular[fieldValue] : Process(fieldValue, circular);
                    field.SetValue(toret, clonedFieldValue);
                }
                return toret;
            }
            else
                throw new ArgumentException(Properties.Resources.UnknownTypeTextError);
        }
    }
}
