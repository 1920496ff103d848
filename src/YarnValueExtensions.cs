/*
 * Converts Yarn values to and from a one-line text form: the type code as an integer, a comma,
 * then the value text. Write and Read are inverses of each other.
 */
using System;
using UnityEngine;
using Yarn;

public static class YarnValueExtensions
{
    public static Value Read(string input)
    {
        // Assumes a single-digit type code at index 0 and the comma at index 1. Everything from
        // index 2 onward is the value, so commas inside strings survive.
        Value.Type type = (Value.Type) Int32.Parse(input.Substring(0, 1));
        string value = input.Substring(2);
        switch (type)
        {
            case Value.Type.Number:
                return new Value(float.Parse(value));
            case Value.Type.String:
                return new Value(value);
            case Value.Type.Bool:
                return new Value(bool.Parse(value));
            case Value.Type.Null:
                return Value.NULL;
            default:
                throw new Exception("Read invalid Yarn.Value type during deserialization");
        }
    }

    public static string Write(this Value value)
    {
        string valueString;
        switch (value.type)
        {
            case Value.Type.Number:
                valueString = value.AsNumber.ToString();
                break;
            case Value.Type.String:
                valueString = value.AsString;
                break;
            case Value.Type.Bool:
                valueString = value.AsBool.ToString();
                break;
            case Value.Type.Null:
                // Null writes nothing after the comma, and Read ignores the text for Null.
                valueString = "";
                break;
            default:
                throw new Exception("Yarn.Value has invalid type for serialization");
        }

        return $"{(int)value.type},{valueString}";
    }
}
