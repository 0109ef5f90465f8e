/*
 * Converts DeviceTypeEnum values to and from their names, integers and Description texts. Parsing
 * a string never throws and falls back to a default, while lookup by integer throws for undefined
 * values. GetAllEnumValues builds a description-to-number map by calling GetDescription for each
 * member Enum.GetValues returns.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;

namespace AlroRo.DeviceSDK
{
    public static class DeviceTypeEnumHelper
    {
        public static DeviceTypeEnum GetEnumFromString(string enumString, DeviceTypeEnum defaultValue = DeviceTypeEnum.ZS)
        {
            // Null, empty or whitespace-only input returns defaultValue without attempting a
            // parse.
            if (string.IsNullOrWhiteSpace(enumString))
                return defaultValue;

            // Case is ignored, so "zs" yields ZS. Enum.TryParse also accepts numeric text, so "3"
            // parses to (DeviceTypeEnum)3 even when no member has that value.
            if (Enum.TryParse<DeviceTypeEnum>(enumString, ignoreCase: true, out DeviceTypeEnum result))
            {
                return result;
            }

            return defaultValue;
        }

        public static string GetDescription(DeviceTypeEnum value)
        {
            FieldInfo field = value.GetType().GetField(value.ToString());
            // A value cast from an undefined integer has no matching field, so it yields an empty
            // string rather than a name.
            if (field == null) return string.Empty;

            DescriptionAttribute attribute = field.GetCustomAttribute<DescriptionAttribute>();
            // A member without a Description attribute falls back to its own name.
            return attribute?.Description ?? value.ToString();
        }

        public static int GetEnumValue(DeviceTypeEnum value)
        {
            return (int)value;
        }

        public static DeviceTypeEnum GetEnumByValue(int value)
        {
            // Unlike GetEnumFromString, an undefined number is rejected here instead of being cast
            // through.
            if (Enum.IsDefined(typeof(DeviceTypeEnum), value))
            {
                return (DeviceTypeEnum)value;
            }
            throw new ArgumentOutOfRangeException(nameof(value), "无效的枚举值");
        }

        public static Dictionary<string, int> GetAllEnumValues()
        {
            var dict = new Dictionary<string, int>();
            foreach (DeviceTypeEnum value in Enum.GetValues(typeof(DeviceTypeEnum)))
            {
                // Descriptions become the keys, so two members with the same description text, or
                // aliases sharing one value, make Add throw ArgumentException.
                dict.Add(GetDescription(value), (int)value);
            }
            return dict;
        }
    }
}
