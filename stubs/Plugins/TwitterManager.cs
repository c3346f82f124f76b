// Stand-in for Prime31's Twitter plugin: there is no Twitter here, so no login ever succeeds.
using System;
using UnityEngine;

public class TwitterManager : MonoBehaviour
{
	public static event Action<string> loginSucceededEvent;
	public static event Action<string> loginFailedEvent;
}
