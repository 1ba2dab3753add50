/*
 * Shared UI and sound types: a back-button listener, panel depth layers, resource kinds, and a
 * sound manager that groups master, BGM, SE and voice controllers. Controllers play sounds by id
 * and return an int handle. The per-handle methods (fade, stop, volume, pause and state queries)
 * take that handle, while the parameterless Stop and the Fadein/Fadeout overloads without one take
 * none.
 */
using System;
using UnityEngine;

namespace TALDAREN
{
    public interface AndroidBackButtonEventListener
    {
        bool OnAndroidBackButtonPressed();
    }

    public enum DepthPanel
    {
        Main = 0,
        Front = 1,
        Fade = 2,
        Debug = 3,
        WipeDialog = 4
    }

    public interface ITaldarenSoundController
    {
        float volume { get; set; }

        float baseVolume { get; set; }

        bool mute { get; set; }

        string name { get; set; }

        ITaldarenSoundManager parent { get; set; }

        int PlayNo(int id);

        int PlayNo(int id, float volume);

        int PlayNo_Loop(int id);

        int PlayNo_Loop(int id, float volume);

        void Fadein(int handle, float time, float volume);

        void Fadeout(int handle, float time, float volume);

        void Stop(int handle);

        void Volume(int handle, float volume);

        /// <summary>
        /// This overload reads the volume; its result is nullable, so a handle can yield no value.
        /// </summary>
        float? Volume(int handle);

        void Pause(int handle, bool isPaused);

        bool IsPlaying(int handle);

        bool IsPaused(int handle);

        void Stop();

        void Fadein(float time);

        void Fadeout(float time);

        /// <summary>
        /// Takes the controller's name and owning manager, which the settable name and parent
        /// properties also expose.
        /// </summary>
        void Initialize(string name, ITaldarenSoundManager parentClass);

        void Update();
    }

    public interface ITaldarenSoundManager
    {
        GameObject gameObject { get; }

        ITaldarenSoundController master { get; }

        ITaldarenSoundController bgm { get; }

        ITaldarenSoundController se { get; }

        ITaldarenSoundController voice { get; }

        bool isReady { get; set; }

        void RegisterOnDestroyCallback(Action action);
    }

    public enum ResourceType
    {
        None = 0,
        Gem = 1,
        Gold = 2,
        Mana = 3,
        DarkMana = 4,
        /// <summary>
        /// COUNT equals the number of members before it (None to DarkMana, 5), so it can size
        /// arrays indexed by ResourceType.
        /// </summary>
        COUNT = 5
    }
}
