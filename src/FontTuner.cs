/*
 * Declares a Stage subclass that adds no members or behaviour of its own.
 */
using UnityEngine;

public class FontTuner : Stage
{
}
