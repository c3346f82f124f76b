/*
 * Extension methods that turn a Hashtable or a string-keyed dictionary into JSON text through
 * MiniJSON.jsonEncode, and decode JSON strings with MiniJSON.jsonDecode.
 */
using System.Collections.Generic;
using System.Collections;

namespace AmazonCommon
{
	public static class MiniJsonExtensions
	{
		public static string toJson( this Hashtable obj )
		{
			return MiniJSON.jsonEncode( obj );
		}
		
		
		public static string toJson( this Dictionary<string, string> obj )
		{
			return MiniJSON.jsonEncode( obj );
		}
		
		
		public static string toJson( this Dictionary<string, double> obj )
		{
			return MiniJSON.jsonEncode( obj );
		}
		
		
		/// <summary>
		/// The 'as' cast yields null when the decoded root is not an ArrayList, for example a JSON
		/// object, so callers must check for null.
		/// </summary>
		public static ArrayList arrayListFromJson( this string json )
		{
			return MiniJSON.jsonDecode( json ) as ArrayList;
		}
		
		
		public static Hashtable hashtableFromJson( this string json )
		{
			return MiniJSON.jsonDecode( json ) as Hashtable;
		}
	}
}
