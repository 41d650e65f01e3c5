/*
 * Serializable record pairing a lookup name with an audio clip asset.
 */
using System;
using UnityEngine;
using UnityEngine.Audio;

[Serializable]
public class AudioEntry
{
    public string audioName;
    public AudioClip audioClip;
}
