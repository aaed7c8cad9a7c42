/*
 * Holds the book view's fonts and selection colour, with defaults set in the constructor, and
 * deep-copies itself by reflection. DeepCopy starts a recursive walk that copies the object graph
 * field by field. It rebuilds arrays and class instances and reuses value types and strings as
 * they are. One dictionary shared across the walk maps each original reference to its copy, so an
 * object reached twice is copied once and reference cycles end.
 */
using System;
using System.Windows.Media;
using Bible.Module.Common;
using System.Windows;

namespace Component.BookView.Configuration
{
    [Serializable]
    public class DisplayConfiguration
    {
        public ExFont StandardTextFont { get; set; }
        public ExFont QuoteFont { get; set; }
        public ExFont ChapterInfoTextFont { get; set; }
        public ExFont ChapterTitleFont { get; set; }
        public ExFont ChapterHeaderFont { get; set; }
        public ExFont ChapterFooterFont { get; set; }
        public ExFont ParagraphTitleLevel1Font { get; set; }
        public ExFont ParagraphTitleLevel2Font { get; set; }
        public ExFont SelectedTextFont { get; set; }

        public Color SelectionColour { get; set; }

        public DisplayConfiguration()
        {
            // Every size derives from this base: chapter title ×1.4 ≈ 16.84, level-1 paragraph
            // title ×1.2 ≈ 14.44, level-2 ×1.1 ≈ 13.23, header and footer ×0.95 ≈ 11.43; the other
            // fonts use it as is.
            double baseFontSize = 12.03;
            StandardTextFont = 
                new ExFont(baseFontSize, Colors.Black, null, "Segoe UI", FontWeights.Normal, FontStyles.Normal);
            QuoteFont = new ExFont(baseFontSize, Colors.Black, null, "Segoe UI", FontWeights.Normal, FontStyles.Italic);
            ChapterInfoTextFont = new ExFont(baseFontSize, Colors.Brown, null, "Segoe UI", FontWeights.Normal, FontStyles.Italic);
            ChapterTitleFont = new ExFont(baseFontSize * 1.4, Colors.Black, null, "Segoe UI", FontWeights.DemiBold, FontStyles.Normal);
            ChapterHeaderFont = new ExFont(baseFontSize * 0.95, Colors.Gray, null, "Segoe UI", FontWeights.Normal, FontStyles.Normal);
            ChapterFooterFont = new ExFont(baseFontSize * 0.95, Colors.Gray, null, "Segoe UI", FontWeights.Normal, FontStyles.Normal);
            SelectedTextFont = new ExFont(baseFontSize, Colors.Black, null, "Segoe UI", FontWeights.Bold, FontStyles.Normal);
            ParagraphTitleLevel1Font = 
                new ExFont(baseFontSize * 1.2, Colors.MidnightBlue, null, "Segoe UI", FontWeights.Bold, FontStyles.Normal);
            ParagraphTitleLevel2Font = 
                new ExFont(baseFontSize * 1.1, Colors.MidnightBlue, null, "Segoe UI", FontWeights.Bold, FontStyles.Italic);

            SelectionColour = Colors.Yellow;
        }
        /// <summary>
        /// Creates a deep copy of the actual DisplayConfiguration instance.
        /// </summary>
        /// <returns>A DisplayConfiguration instance.</returns>
        public DisplayConfiguration DeepCopy()
        {
            return (DisplayConfiguration)Process(this, new System.Collections.Generic.Dictionary<object, object>());
        }

        static object Process(object obj, System.Collections.Generic.Dictionary<object, object> circular)
        {
            if (obj == null)
            {
                return null;
            }
            Type type = obj.GetType();
            // Value types such as Color are stored by value once written into a field, and strings
            // are immutable, so both are reused instead of rebuilt.
            if (type.IsValueType || type == typeof(string))
            {
                return obj;
            }
            else if (type.IsArray)
            {
                if (circular.ContainsKey(obj))
                {
                    return circular[obj];
                }

                // The element type is the array's full type name without its brackets, resolved in
                // the array type's assembly; for example a name ending in ExFont[] resolves to the
                // matching ExFont type.
                string elementTypeString = type.FullName.Replace("[]", string.Empty);
                Type elementType = Type.GetType(elementTypeString + ", " + type.Assembly.FullName);
                var array = obj as Array;
                Array copied = Array.CreateInstance(elementType, array.Length);
                // Registering the copy before filling it lets an element that refers back to this
                // array get the copy instead of recursing forever.
                circular[obj] = copied;
                for (int i = 0; i < array.Length; ++i)
                {
                    object item = array.GetValue(i);
                    object value = null;
                    if (item != null && circular.ContainsKey(item))
                    {
                        value = circular[item];
                    }
                    else
                    {
                        value = Process(item, circular);
                    }
                    copied.SetValue(value, i);
                }
                return Convert.ChangeType(copied, obj.GetType());
            }
            else if (type.IsClass)
            {
                if (circular.ContainsKey(obj))
                {
                    return circular[obj];
                }

                // Needs a public parameterless constructor; for DisplayConfiguration that
                // constructor builds the default fonts first, and the loop below then overwrites
                // every field.
                object toret = Activator.CreateInstance(obj.GetType());

                circular[obj] = toret;
                // Private instance fields are included, which covers the backing fields of
                // auto-properties such as the font properties.
                System.Reflection.FieldInfo[] fields = type.GetFields(
                    System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic |
                    System.Reflection.BindingFlags.Instance);
                foreach (System.Reflection.FieldInfo field in fields)
                {
                    object fieldValue = field.GetValue(obj);
                    // Null fields are copied as null, replacing whatever the new instance's
                    // constructor set there.
                    if (fieldValue == null)
                    {
                        field.SetValue(toret, null);
                        continue;
                    }
                    // Values already in the map reuse their copy, so two fields sharing one ExFont
                    // still share one copy afterwards.
                    object clonedFieldValue = circular.ContainsKey(fieldValue) ? circular[fieldValue] : Process(fieldValue, circular);
                    field.SetValue(toret, clonedFieldValue);
                }
                return toret;
            }

            throw new ArgumentException(Properties.Resources.UnknownTypeTextError);
        }
    }
}
