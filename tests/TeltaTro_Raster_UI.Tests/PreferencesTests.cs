/*
 * Tests that Preferences.Clone makes a deep copy, and provides helpers that the manager tests
 * reuse. Change walks an object's public properties by reflection and alters every value,
 * recursing into nested sections. Xml serializes a Preferences so that two objects can be compared
 * as strings. Changing the clone and then checking the original's XML catches any nested section
 * that the clone still shares.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using TeltaTro.RasterEngine.UI.Preferences;
using Xunit;

namespace TeltaTro_Raster_UI.Tests
{
    public class PreferencesTests
    {
        [Fact]
        public void CloneCopiesEveryValueDeeply()
        {
            var original = new Preferences();
            Change(original);
            var clone = (Preferences)original.Clone();
            String before = Xml(original);
            Assert.Equal(before, Xml(clone));

            Change(clone);
            Assert.Equal(before, Xml(original));
            Assert.NotEqual(before, Xml(clone));
        }

        #region Helpers

        /// <summary>
        /// Changes every value of every section, so that each differs from what it was.
        /// </summary>
        internal static void Change(object section)
        {
            // Booleans flip, strings gain an "x", enums step to the next value, other primitives
            // go up by one, and anything else is treated as a nested section and walked
            // recursively.
            foreach (var property in section.GetType().GetProperties())
            {
                Type type = property.PropertyType;
                object value = property.GetValue(section);
                if (type == typeof(Boolean))
                    property.SetValue(section, !(Boolean)value);
                else if (type == typeof(String))
                    property.SetValue(section, value + "x");
                else if (type.IsEnum)
                    property.SetValue(section, Enum.ToObject(type, (Convert.ToInt32(value) + 1) % Enum.GetValues(type).Length));
                else if (type.IsPrimitive)
                    property.SetValue(section, Convert.ChangeType(Convert.ToInt64(value) + 1, type));
                else
                    Change(value);
            }
        }

        internal static String Xml(Preferences preferences)
        {
            // Both sides of every comparison pass through this method, so equal strings mean every
            // serialized value matches.
            var writer = new StringWriter();
            new XmlSerializer(typeof(Preferences)).Serialize(writer, preferences);
            return writer.ToString();
        }

        #endregion
    }
}
