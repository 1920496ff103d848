// Stand-in for Yarn Spinner's Yarn.Value (the Yarn Spinner library is not available here).
using System;
using System.Globalization;

namespace Yarn
{
    public class Value
    {
        // The save file writes the type's number, so this order must stay.
        public enum Type
        {
            Number,
            String,
            Bool,
            Variable,
            Null
        }

        public static readonly Value NULL = new Value(null);

        public Type type { get; private set; }

        float numberValue;
        string stringValue;
        bool boolValue;

        public Value(object value)
        {
            switch (value)
            {
                case null:
                    type = Type.Null;
                    break;
                case Value other:
                    type = other.type;
                    numberValue = other.numberValue;
                    stringValue = other.stringValue;
                    boolValue = other.boolValue;
                    break;
                case string text:
                    type = Type.String;
                    stringValue = text;
                    break;
                case bool flag:
                    type = Type.Bool;
                    boolValue = flag;
                    break;
                case float or double or int or long or short or byte or decimal or uint or ulong:
                    type = Type.Number;
                    numberValue = Convert.ToSingle(value, CultureInfo.InvariantCulture);
                    break;
                default:
                    throw new ArgumentException("Cannot make a Yarn value from a " + value.GetType().Name);
            }
        }

        public float AsNumber
        {
            get
            {
                switch (type)
                {
                    case Type.Number:
                        return numberValue;
                    case Type.String:
                        float parsed;
                        return float.TryParse(stringValue, NumberStyles.Float, CultureInfo.InvariantCulture, out parsed) ? parsed : 0f;
                    case Type.Bool:
                        return boolValue ? 1f : 0f;
                    case Type.Null:
                        return 0f;
                    default:
                        throw new InvalidOperationException("Cannot cast a " + type + " to a number");
                }
            }
        }

        public bool AsBool
        {
            get
            {
                switch (type)
                {
                    case Type.Number:
                        return !float.IsNaN(numberValue) && numberValue != 0f;
                    case Type.String:
                        return !string.IsNullOrEmpty(stringValue);
                    case Type.Bool:
                        return boolValue;
                    case Type.Null:
                        return false;
                    default:
                        throw new InvalidOperationException("Cannot cast a " + type + " to a bool");
                }
            }
        }

        public string AsString
        {
            get
            {
                switch (type)
                {
                    case Type.Number:
                        return float.IsNaN(numberValue) ? "NaN" : numberValue.ToString(CultureInfo.InvariantCulture);
                    case Type.String:
                        return stringValue;
                    case Type.Bool:
                        return boolValue.ToString();
                    case Type.Null:
                        return "null";
                    default:
                        throw new InvalidOperationException("Cannot cast a " + type + " to a string");
                }
            }
        }

        /// <summary>
        /// Yarn Spinner's Value.ToString gives a "[Value: type=…, AsNumber=…, AsBool=…,
        /// AsString=…]" summary; this stub gives only AsString, so a Bool prints as "True" or
        /// "False" and Null prints as "null".
        /// </summary>
        public override string ToString() => AsString;
    }
}
