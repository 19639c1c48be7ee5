/*
 * Static shortcuts that forward each call to the SoundManager found through SingleInstance. NSE
 * without a volume passes 1, and BGM passes isReset straight on, defaulting to true.
 */
using UnityEngine;

public class Sound
{
    //１回だけならずに鳴らす音
    public static void SE(string name, float volume)
    {
		SingleInstance<SoundManager>.Instance.SE(name, volume);
    }

    public static void SE(string name)
    {
		SingleInstance<SoundManager>.Instance.SE(name);
    }
    //ずっと鳴らしてもいい音
    public static void NSE(string name, bool loop = false)
    {
		SingleInstance<SoundManager>.Instance.NSE(name, 1, loop);
    }

    public static void NSE(string name, float volume, bool loop = false)
    {
		SingleInstance<SoundManager>.Instance.NSE(name, volume, loop);
    }

    //鳴ってる音を止める
    public static void NStop(string name)
    {
		SingleInstance<SoundManager>.Instance.Stop(name);
    }

    //BGM再生関数
    public static void BGM(string name, bool isReset = true)
    {
		SingleInstance<SoundManager>.Instance.BGM(name,isReset);
    }

    //BGMをとめる
    public static void BGMStop()
    {
		SingleInstance<SoundManager>.Instance.StopBGM();
    }
	
    public static void BGMPause()
    {
		SingleInstance<SoundManager>.Instance.PauseBGM();
    }
}
