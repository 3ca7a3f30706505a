using System;
using System.ComponentModel;
using System.Reflection;

namespace RALLAZO
{
    public class ClassManagement
    {
        /// <summary>
        /// The member's Description text, or the member's name where it has none.
        /// </summary>
        public static string GetEnumDescription(Enum value)
        {
            FieldInfo field = value.GetType().GetField(value.ToString());
            DescriptionAttribute attribute = field?.GetCustomAttribute<DescriptionAttribute>();
            return attribute == null ? value.ToString() : attribute.Description;
        }

        /// <summary>
        /// A new T through the constructor that fits the arguments.
        /// </summary>
        public static T CreateInstance<T>(params object[] args)
        {
            return (T)Activator.CreateInstance(typeof(T), args);
        }

        /// <summary>
        /// Sets the named public property, converting the value to the property's type.
        /// </summary>
        public static void SetProperty(string property_name, object obj, object value)
        {
            PropertyInfo property = obj.GetType().GetProperty(property_name);
            Type type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
            property.SetValue(obj, value == null ? null : Convert.ChangeType(value, type));
        }
    }
}
