/*
 * Sets the attached AudioSource volume to the default music volume on start.
 */
using UnityEngine;

public class MusicPlayer : MonoBehaviour {

	// Use this for initialization
	void Start () {
		AudioSource source = gameObject.GetComponent<AudioSource>();
		source.volume = Global.Consts.Audio.Volume.DefaultMusic.ToFloat();
	}
}
