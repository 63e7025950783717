using System;
using System.ComponentModel;
using System.Reflection;

namespace Q_LCD.Core.Utilities
{
    /// <summary>
    /// Enum values and their [Description] texts.
    /// </summary>
    public static class EnumHelp
    {
        /// <summary>
        /// The [Description] text of the value, or its name when it has none.
        /// </summary>
        public static string GetString(this System.Enum value)
        {
            var field = value.GetType().GetField(value.ToString());
            var attribute = field?.GetCustomAttribute<DescriptionAttribute>();
            return attribute?.Description ?? value.ToString();
        }

        /// <summary>
        /// The value whose [Description] text (or, failing that, name) is description.
        /// </summary>
        public static T GetValueFromDescription<T>(string description) where T : struct
        {
            foreach (var field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                var attribute = field.GetCustomAttribute<DescriptionAttribute>();
                if (attribute?.Description == description || field.Name == description)
                {
                    return (T)field.GetValue(null);
                }
            }
            throw new ArgumentException(string.Format("No {0} has the description \"{1}\".", typeof(T).Name, description), nameof(description));
        }
    }
}
