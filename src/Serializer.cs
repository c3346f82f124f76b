/*
 * Converts between strings of alternating keys and values joined by a separator, "|" unless one is
 * given, and key and value arrays or dictionaries. Deserialize splits the string and runs each
 * value, and for dictionaries each key, through a caller-supplied converter. Serialize writes
 * pairs back in the same layout, converting values only in the dictionary form.
 */
using System;
using System.Collections.Generic;
using System.Text;

public static class Serializer
{
	private const string DefaultSerializationSeparator = "|";

    private static readonly string[] NoParts = new string[0];

    public static void Deserialize(string strSerializedData, string strSeparator, out string[] keys, out string[] values)
    {
        Deserialize(strSerializedData, strSeparator, strValue => strValue, out keys, out values);
    }

    public static void Deserialize<TValue>(string strSerializedData, Converter<string, TValue> valueConverter, out string[] keys, out TValue[] values)
    {
        Deserialize(strSerializedData, DefaultSerializationSeparator, valueConverter, out keys, out values);
    }
	
    public static void Deserialize<TValue>(string strSerializedData, string strSeparator, Converter<string, TValue> valueConverter, out string[] keys, out TValue[] values)
    {
        // Null or empty input yields zero pairs; otherwise the split must give an even number of
        // parts laid out key, value, key, value, and no key or value may contain the separator,
        // since Serialize writes them unescaped.
        string[] serializedItems = !string.IsNullOrEmpty(strSerializedData) ? strSerializedData.Split(new string[] { strSeparator }, StringSplitOptions.None) : NoParts;
        int count = serializedItems.Length / 2;
        keys = new string[count];
        values = new TValue[count];

        int index = 0;
        for (int i = 0; i < serializedItems.Length; i += 2)
        {
            string strKey = serializedItems[i];
            string strValue = serializedItems[i + 1];
            // The converter sees every value string, including empty ones produced by adjacent
            // separators.
            TValue value = valueConverter(strValue);

            keys[index] = strKey;
            values[index] = value;
			index++;
        }
    }

    public static void Deserialize<TKey, TValue>( string strSerializedData, Converter<string, TKey> keyConverter,
                                                    Converter < string, TValue > valueConverter, out Dictionary<TKey, TValue> dictionary )
    {
        dictionary = new Dictionary<TKey, TValue>();

        string[] serializedItems = !string.IsNullOrEmpty( strSerializedData ) ? strSerializedData.Split( new string[] { DefaultSerializationSeparator }, StringSplitOptions.None ) : NoParts;
        for ( var i = 0; i < serializedItems.Length; i += 2 )
        {
            string strKey = serializedItems[i];
            string strValue = serializedItems[i + 1];
            TKey key = keyConverter( strKey );
            TValue value = valueConverter( strValue );

            // Dictionary.Add throws ArgumentException if two pairs convert to the same key.
            dictionary.Add( key, value );
        }
    }
    public static string Serialize<TKey, TValue>(Dictionary<TKey, TValue> dictionary, Converter<TValue, string> valueConverter)
    {
        var serializer = new StringBuilder();
        int k = 0;
        int count = dictionary.Count;
        int countMinusOneTimes = count - 1;

        // Pairs are written in the dictionary's enumeration order.
        foreach ( KeyValuePair<TKey, TValue> kvp in dictionary )
        {
            string strValue = valueConverter( kvp.Value );

            // Keys are appended through their ToString form with no key converter, unlike values.
            serializer.Append( kvp.Key );
            serializer.Append( DefaultSerializationSeparator );
            serializer.Append( strValue );
            // Separators go only between pairs, so {a:1, b:2} becomes "a|1|b|2" and an empty
            // dictionary yields an empty string.
            if ( k != countMinusOneTimes )
            {
                serializer.Append( DefaultSerializationSeparator );
            }
            k += 1;
        }

        return serializer.ToString();
    }

    public static string Serialize<TKey, TValue>( TKey[] keys, TValue[] values )
    {
        return Serialize( DefaultSerializationSeparator, keys, values );
    }

    public static string Serialize<TKey, TValue>( string strSeparator, TKey[] keys, TValue[] values )
    {
        var serializer = new StringBuilder();
        // The count comes from keys alone, so values must hold at least as many entries; values
        // are appended via ToString with no converter.
        int count = keys.Length;
        int countMinusOneTimes = count - 1;
        for ( int i = 0; i < count; i++ )
        {
            serializer.Append( keys[ i ] );
            serializer.Append( strSeparator );
            serializer.Append( values[ i ] );
            if ( i != countMinusOneTimes )
            {
                serializer.Append( strSeparator );
            }
        }
        return serializer.ToString();
    }
}
