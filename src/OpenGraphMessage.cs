/*
 * Pairs an aggregation kind with a parameter dictionary for IOpenGraph.SendMessage; the dictionary
 * reference is stored as given, not copied.
 */
using System.Collections.Generic;

public class OpenGraphMessage
{
	// ASSOCIATIONS &
	// ATTRIBUTES
	public readonly EAggregation Aggregation;
	public readonly Dictionary<string, object> Parameters;

	// METHODS
	
	public OpenGraphMessage(EAggregation eAggregation, Dictionary<string, object> parameters)
	{
		Aggregation = eAggregation;
		Parameters = parameters;
	}

}
